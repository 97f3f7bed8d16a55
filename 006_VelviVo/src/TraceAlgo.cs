/*
 * Abstract steering strategy for a missile: Trace runs each frame, SetTargetNull drops the target,
 * and SyncTransform applies rigidbody sync.
 */
using UnityEngine;
using UnityEngine.Rendering;


public abstract class TraceAlgo
{
    /// <summary>
    /// 追踪算法
    /// </summary>
    /// <param name="flyTime">飞行累积时间</param>
    /// <param name="deltaTime">每帧时间</param>
    public abstract void Trace(float flyTime, float deltaTime);

    public abstract void SetTargetNull(bool needSendMsg = true);

    public abstract void SyncTransform(Rigidbody rigidbody);
}
