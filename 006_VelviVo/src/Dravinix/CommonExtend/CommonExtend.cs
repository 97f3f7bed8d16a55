// Namespace named by "using Dravinix.CommonExtend;" in one file; nothing in it is used.
namespace Dravinix.CommonExtend
{
}
