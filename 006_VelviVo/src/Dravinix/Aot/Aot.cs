// Namespace named by "using Dravinix.Aot;" in some files; nothing in it is used.
namespace Dravinix.Aot
{
}
