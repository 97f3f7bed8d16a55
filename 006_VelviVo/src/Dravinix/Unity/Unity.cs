// Namespace named by "using Dravinix.Unity;" in one page; nothing in it is used.
namespace Dravinix.Unity
{
}
