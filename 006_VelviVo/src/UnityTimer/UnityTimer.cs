// Namespace named by "using UnityTimer;" in one page; nothing in it is used (the timer is Dravinix.UnityTimer.Timer).
namespace UnityTimer
{
}
