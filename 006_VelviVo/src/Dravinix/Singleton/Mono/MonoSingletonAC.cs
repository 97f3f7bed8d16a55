// The game's own name for Dravinix.MonoSingletonAC under Dravinix.Singleton.Mono (Dravinix.Logic calls it so): the same singleton.
namespace Dravinix.Singleton.Mono
{
    public abstract class MonoSingletonAC<T> : Dravinix.MonoSingletonAC<T> where T : Dravinix.MonoSingletonAC<T>
    {
    }
}
