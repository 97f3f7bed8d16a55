// Namespace named by "using Dravinix.Internals;" in one file; nothing in it is used.
namespace Dravinix.Internals
{
}
