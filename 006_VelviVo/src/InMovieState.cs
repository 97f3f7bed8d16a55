/*
 * Reports true while EnterAnimMgr is playing and false otherwise; entering and exiting do nothing.
 */
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Photon;

public class InMovieState : AIGlobalState
{
    public override void AIEnter(AIEntity entity)
    {

    }
    public override bool AIExcute(ref AIEntity entity)
    {
        if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public override void AIExit(AIEntity entity)
    {

    }
}
