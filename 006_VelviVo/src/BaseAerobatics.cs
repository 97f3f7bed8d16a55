/*
 * Abstract base for aerobatic routines. Init takes the transforms and controllers from an
 * ExecuteOrder and the timing scale from config. Subclasses use the shared flags plus helpers for
 * trail messages, angle folding and step time scaling, and must call base.Init before using these
 * fields.
 */
using Dravinix;
using UnityEngine;

public abstract class BaseAerobatics {
    //飞机基本的信息
    protected float aeroTimePro = 1f;

    protected Transform thisTransform;
    protected Transform modelTF;
    protected Transform aeroRotate;
    protected Transform layerX;
    protected Transform currentCamera;
    protected Transform cameraOffsetTF;
    protected Transform cameraAero;
    protected PlayerControl5 playerControl;
    protected FlyControl flyControl;
    protected ZoomCameraCombine zoomCameraCombine;

    protected ExecuteOrder executeOrder;
    protected PlayerAerobaticControl aerobaticControl;

    /// <summary>
    /// Set by subclasses: stateRest once control is handed back, isSendEndMsg once the trail-ending
    /// message is sent.
    /// </summary>
    protected bool stateRest = false;
    protected bool isSendEndMsg = false;

    protected float basicHorizRollTime;

    protected abstract bool canDoNextAerobatic();

    public virtual void Init(ExecuteOrder executeOrderPara) {
        this.stateRest = false;
        this.isSendEndMsg = false;

        this.executeOrder = executeOrderPara;

        aerobaticControl = executeOrder.specialMove;

        thisTransform = executeOrder.transform;
        modelTF = executeOrder.FightRotate;
        aeroRotate = executeOrder.AeroRotate;
        cameraOffsetTF = executeOrder.cameraOffsetTF;
        cameraAero = executeOrder.cameraAero;
        layerX = executeOrder.LayerX;

        playerControl = executeOrder.playerControl;
        flyControl = playerControl.flyControl;
        zoomCameraCombine = executeOrder.zoomCameraCombine;

        basicHorizRollTime = CfgDataCollection.GetEtcParamCfgData().horizStep1Time
            + CfgDataCollection.GetEtcParamCfgData().horizStep2Time
            + CfgDataCollection.GetEtcParamCfgData().horizStep3Time;

        var aeroSmokeTimeControl = (float) executeOrder.playerPlaneAction.PlaneProperty.DodgeMotionSpd;

        float aeroMotionTime = 1f / aeroSmokeTimeControl;

        // A configured total of 3.3 and DodgeMotionSpd 0.5 give 2/3.3, about 0.61.
        aeroTimePro = aeroMotionTime / basicHorizRollTime;
    }


    /// <summary>
    /// The default does nothing; subclasses override it.
    /// </summary>
    public virtual void ResetEnd(bool normalEnd) {
    }


    protected void SendMsgEndingForTrail(AerobaticType type, float endingLeftTime) {
        Messenger<AerobaticType, float>.Broadcast(EffectMessageString.EndingAeroHorizRoll, type, endingLeftTime);
    }

    protected void SendMsgEndForTrail() {
        Messenger.Broadcast(EffectMessageString.EndAero);
    }

    /// <summary>
    /// Folds an angle into -180 to 180 and snaps anything within 0.05 of zero to 0: 350 gives -10,
    /// -200 gives 160, and 0.03 gives 0.
    /// </summary>
    protected float CorrectRot(float rot) {
        float corrRot = 0;

        if (rot >= 0) {
            if (rot <= 0.05f) {
                corrRot = 0;
            } else {
                corrRot = rot <= 180.0f ? rot : rot - 360.0f;
            }
        } else {
            if (rot >= -0.05f) {
                corrRot = 0;
            } else {
                corrRot = rot > -180.0f ? rot : rot + 360.0f;
            }
        }

        return corrRot;
    }

    /// <summary>
    /// Scales a configured time to this plane's motion time.
    /// </summary>
    protected float CalTime(float initTime) {
        return initTime * aeroTimePro;
    }
}
