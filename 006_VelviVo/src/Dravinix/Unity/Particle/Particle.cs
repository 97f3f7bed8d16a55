// Namespace named by "using Dravinix.Unity.Particle;" in one page; nothing in it is used.
namespace Dravinix.Unity.Particle
{
}
