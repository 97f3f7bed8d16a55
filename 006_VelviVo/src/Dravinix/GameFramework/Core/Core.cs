// Namespace named by "using GameFramework.Core;" in one realtime group file; nothing in it is used.
namespace Dravinix.GameFramework.Core
{
}
