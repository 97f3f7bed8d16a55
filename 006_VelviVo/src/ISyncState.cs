/*
 * ISyncState is a timed position and rotation snapshot keyed by a byte hash code; ISerializeModel
 * produces these snapshots and interpolates or extrapolates from them.
 */
using UnityEngine;

public interface ISyncState
{
    byte HashCode { get; }
    SyncStateFlag Flag { get; }
    Vector3 Position { get; }
    Vector3 EulerAngles { get; }
    double Time { get; set; }
    short Ping { get; set; }
}

public interface ISerializeModel<T> where T : ISyncState
{
    byte HashCode { get; }
    T GetSyncState();
    bool IsMirror { get; }
    bool IsAlive { get; }
    bool SyncReady { get; }
    void Interpolation(T lhs, T rhs, float t);
    void Extrapolation(T last);
}
