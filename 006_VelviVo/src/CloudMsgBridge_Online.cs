/*
 * Sends every battle message over the network instead of acting on it. Each method raises a Photon
 * event whose code is the matching ActionMessageType cast to a byte, with the data object as the
 * payload. Nothing is applied locally here.
 */
using Photon;
using Photon.Realtime;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Cysharp.Threading.Tasks;

public class CloudMsgBridge_Online : ICloudMsgBridge
{
    public void MissileFire(MissileFireData fireData)
    {
        // Because of the byte cast, each ActionMessageType used here must fit in 0 to 255, and
        // changing its values changes the codes that are sent.
        PhotonClient.RaiseEvent((byte)ActionMessageType.MissileFire, fireData);
    }

    public void CannonFire(CannonFireData fireData)
    {
        PhotonClient.RaiseEvent((byte)ActionMessageType.CannonFire, fireData);
    }

    public void BombFire(BombFireData fireData)
    {
        PhotonClient.RaiseEvent((byte)ActionMessageType.BombFire, fireData);
    }

    public void LaserFire(LaserFireData fireData)
    {
        PhotonClient.RaiseEvent((byte)ActionMessageType.LaserFire, fireData);
    }

    public void CloudBombFire(CloudBombFireData fireData)
    {
        PhotonClient.RaiseEvent((byte)ActionMessageType.CloudBombFire, fireData);
    }

    public void ApplyDamage(DamageData data)
    {
        PhotonClient.RaiseEvent((byte)ActionMessageType.ApplyDamage, data);
    }

    public void SetMissileTargetNull(UnTrackData data)
    {
        PhotonClient.RaiseEvent((byte)ActionMessageType.SetMissileTargetNull, data);
    }

    public void SetHavTargetMissileOnDestroy(UnTrackData data)
    {
        PhotonClient.RaiseEvent((byte)ActionMessageType.SetHavTargetMissileOnDestroy, data);
    }

    public void ApplyAutoRepairData(AutoRepairData data)
    {
        PhotonClient.RaiseEvent((byte)ActionMessageType.AutoRepair, data);
    }
}
