/*
 * Abstract base whose subclasses must implement all three AI state hooks.
 */
using UnityEngine;

public abstract class FireState : State
{
    public abstract void AIEnter(AIEntity aiObj);

    public abstract bool AIExcute(ref AIEntity aiObj);

    public abstract void AIExit(AIEntity aiObj);
}
