/*
 * Plane-specific sync center that sends and receives SyncState batches on event code 24. It
 * rejects received states whose position is out of bounds or exactly zero. A debug button logs
 * each registered model's hash, alive and mirror flags, and current state.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// 当前场景的飞机信息
/// 飞机：发送自己信息、转发他人信息
/// 电脑：转发自己、发送他人信息
///
/// 发送事件
/// </summary>
public class PlaneSerializeCenter : SerializeCenter<SyncState, PlaneSerializeCenter>
{
    // 边界值，防止异常值发送及使用
    public static Vector3 MaxPositionValue = new Vector3(50000, 10000, 50000);

    public static Vector3 MaxDeltaPositionValue = new Vector3(1000, 1000, 1000);

    private byte _customEventCode;

    protected override void Awake()
    {
        base.Awake();
        gameObject.name = GetType().ToString();
    }

    protected override byte EventCode => 24;

    protected override bool IsValid(SyncState transformState)
    {
        // 异常数据判定

        var position = transformState.Position;
        // Each axis is checked separately against its absolute limit, so a y of 10001 fails while
        // x and z up to 50000 pass.
        if (Mathf.Abs(position.x) > MaxPositionValue.x
            || Mathf.Abs(position.y) > MaxPositionValue.y
            || Mathf.Abs(position.z) > MaxPositionValue.z)
        {
            return false;
        }

        // A position of exactly zero is dropped as well.
        if (position == Vector3.zero)
        {
            return false;
        }

        return true;
    }

    [InspectorButton("")]
    public void DebugSerializeModels()
    {
        foreach (var serializeModel in SerializeModels)
        {
            Debug.Log(serializeModel.HashCode + " " + serializeModel.IsAlive + " " + serializeModel.IsMirror + " " + serializeModel.GetSyncState());
        }
    }
}
