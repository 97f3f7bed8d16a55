// Namespace named by "using Dravinix.Common.Database;" in one file; nothing in it is used.
namespace Dravinix.Common.Database
{
}
