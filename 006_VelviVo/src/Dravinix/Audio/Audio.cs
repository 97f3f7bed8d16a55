// Namespace named by "using Dravinix.Audio;" in some files; nothing in it is used.
namespace Dravinix.Audio
{
}
