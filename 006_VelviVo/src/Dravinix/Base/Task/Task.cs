// Namespace named by "using Dravinix.Base.Task;" in some profiles; nothing in it is used.
namespace Dravinix.Base.Task
{
}
