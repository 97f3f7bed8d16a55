/*
 * An AI state interface with enter, exit and a by-reference execute that returns bool.
 */
using DG.Tweening;
using Dravinix.LanviRo;
using Vector3 = UnityEngine.Vector3;

// 飞机 ai 状态机
public interface State
{
    void AIEnter(AIEntity aiObj);
    bool AIExcute(ref AIEntity aiObj);
    void AIExit(AIEntity aiObj);
}
