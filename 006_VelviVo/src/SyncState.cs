/*
 * Mutable record of one unit's synced transform, camera and flight values, keyed by a one-byte
 * HashCode. The receiver fills Time and Ping in Deserialize. Rotation and CameraRotation are
 * rebuilt from the stored Euler angles.
 */
using UnityEngine;

// TransformState数据

public class SyncState : ISyncState
{
    public byte HashCode { get; set; }

    public SyncStateFlag Flag { get; set; }
    public Vector3 Position { get; set; }

    public Vector3 EulerAngles { get; set; }

    public Vector3 Forward { get; set; }
    public int CurSpeed { get; set; }
    public float CurEnergy { get; set; }

    public Vector3 CameraPosition { get; set; }

    public Vector3 CameraEulerAngles { get; set; }

    public float CameraFieldOfView { get; set; }
    /// <summary>
    /// Unlike the other members, DieCount is a public field rather than a property, and ToString
    /// omits it.
    /// </summary>
    public byte DieCount;

    public double Time { get; set; }
    public short Ping { get; set; }

    /// <summary>
    /// Recomputed on each read.
    /// </summary>
    public Quaternion Rotation => Quaternion.Euler(EulerAngles);

    public Quaternion CameraRotation => Quaternion.Euler(CameraEulerAngles);

    public override string ToString()
    {
        return string.Format("HashCode :{0}, Flag : {3} Position : {2}, Angle : {1} , Forward : {6} , Speed : {4} , Energy : {5}",
                             HashCode,
                             Position.ToString("F2"),
                             EulerAngles.ToString("F2"), Flag, CurSpeed, CurEnergy, Forward.ToString("F2"));
    }
}
