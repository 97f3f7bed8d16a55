// Namespace named by "using Dravinix.Lib.Experiment;" in the hangar; nothing in it is used (ShadowManager is Dravinix.ShadowManager).
namespace Dravinix.Lib.Experiment
{
}
