/*
 * Abstract MonoBehaviour base for engine flame effects. It defines the SpeedStatus states and the
 * color, speed-state and owner calls that each flame implements.
 */
using UnityEngine;

public abstract class IEngineFlame : MonoBehaviour
{
    public enum SpeedStatus
    {
        Normal,
        SpeedUp,
        SpeedDown,
        SpeedStop,
        None
    }
    public abstract void ResetColor(Color col, Vector2 minAndMaxAlpha);
    public abstract void SetEmitterLocalVelocity(SpeedStatus newStatus);
    public abstract void SetPlaneOwner(bool isCurrenPlayerPlane);
}
