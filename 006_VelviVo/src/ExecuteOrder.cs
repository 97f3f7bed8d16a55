/*
 * Gathers a fighter's transforms and control components from its hierarchy keeper and drives them
 * in a fixed order. AwakeExecuteOrder must run first, since it fills every field the start and
 * update methods use. StartOfExecuteOrder then starts the components. Update advances speed before
 * player control each frame, unless the game is paused, the entry animation is playing or the
 * tutorial forbids it.
 */
using Dravinix;
using UnityEngine;

public class ExecuteOrder : MonoBehaviour
{
    public PlayerControl5 playerControl;
    public PlayerAerobaticControl specialMove;
    public SpeedControl speedControl;
    public PlayerAutoPilot playerAutoPilot;
    public PlayerPlaneAction playerPlaneAction;
    public ZoomCameraCombine zoomCameraCombine;
    public SpeedLineManager speedLineManager;

    public PlayerPlaneHierarchyKeeper Keeper;

    public Transform cameraOffsetTF;
    public Transform cameraAero;
    private Transform fightRotate;
    public Transform FightRotate { get { return fightRotate; } }
    private Transform aeroRotate;
    public Transform AeroRotate { get { return aeroRotate; } }

    private Transform  layerX;

    private Transform modelMaster;
    public Transform LayerX { get { return layerX; } }
    public Transform ModelMaster { get { return modelMaster; } }
    
    private Transform realModel;
    public Transform RealModel { get { return realModel; } }

    /// <summary>
    /// Transforms are cached before scripts; both read only from Keeper, so Keeper must be assigned
    /// before this call.
    /// </summary>
    public void AwakeExecuteOrder()
    {
        initTransform();
        initScript();
    }

    public void StartOfExecuteOrder()
    {
        // Start order: aerobatics, player control, speed, autopilot, then the camera combine,
        // which is handed this object.
        specialMove.StartOfSpecialMoveGUI();
        playerControl.StartOfPlayerControl();
        speedControl.StartOfSpeedControl();
        playerAutoPilot.StartOfPlayerAutoPilot();
        zoomCameraCombine.StartOfZoomCameraCombine(this);
    }

    /// <summary>
    /// 外部调用，在需要调用的地方reset transform
    /// </summary>
    public void ResetModelAnchor()
    {
        Keeper.ResetFighter();
    }

    public void UpdateExecuteOrder()
    {
        speedControl.UpdateOfSpeedControl();
    }

    private void initTransform()
    {
        cameraOffsetTF = Keeper.CameraOffset;
        fightRotate = Keeper.FighterRotate;
        aeroRotate = Keeper.AeroRotate;
        cameraAero = Keeper.CameraAero;
        layerX = Keeper.LayerX;
        realModel = Keeper.Model;
        // Found by name among LayerX's direct children; if none is called Master, ModelMaster
        // stays null.
        modelMaster = layerX.Find("Master");
    }

    private void initScript()
    {
        playerPlaneAction = Keeper.PlayerPlaneAction;
        playerControl = Keeper.PlayerControl;
        specialMove = Keeper.PlayerAerobaticControl;
        speedControl = Keeper.SpeedControl;
        zoomCameraCombine = Keeper.ZoomCameraCombine;
        playerAutoPilot = Keeper.PlayerAutoPilot;
        speedLineManager = Keeper.SpeedLineManager;
    }

    void Update()
    {
        // Each early return skips both the speed and the control update for that frame.
        if (TimeEx.IsPaused) return;

        if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying) return;

        if (MonoSingleton<TutorialController>.Exist() && MonoSingleton<TutorialController>.Inst.ForbidEnterMission())
            return;
        
        speedControl.OnUpdate();
        playerControl.UpdateOfPlayerControl();
    }
}
