// Namespace named by "using Dravinix.Tools;" in some pages; nothing in it is used.
namespace Dravinix.Tools
{
}
