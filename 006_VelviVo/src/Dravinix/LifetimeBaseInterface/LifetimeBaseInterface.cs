// Namespace named by "using Dravinix.LifetimeBaseInterface;" in one file; nothing in it is used.
namespace Dravinix.LifetimeBaseInterface
{
}
