// Namespace named by "using Dravinix.BaseUtility;" in some pages; nothing in it is used.
namespace Dravinix.BaseUtility
{
}
