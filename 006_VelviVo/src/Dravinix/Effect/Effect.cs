// Namespace named by "using Dravinix.Effect;" in some files; nothing in it is used.
namespace Dravinix.Effect
{
}
