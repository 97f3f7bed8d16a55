// Namespace named by "using Dravinix.Framework;" in one file; nothing in it is used.
namespace Dravinix.Framework
{
}
