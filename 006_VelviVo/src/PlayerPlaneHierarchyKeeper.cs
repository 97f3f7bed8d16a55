/*
 * Runtime rig for the player's plane. SetUp copies identity and mount points from a
 * PlayerPlanePrefabHierarchyKeeper. It then equips missiles, bombs, gun-fire effects, the pod,
 * appearance pieces, rudders, the flying sound and materials. OnValidate finds the camera and
 * control transforms by fixed child names. Born sets those transforms back to zero and starts the
 * entry animation. Die switches cameras and may play an explosion before the base class hides or
 * destroys the root.
 */
using Dravinix;
using UnityEngine;

public class PlayerPlaneHierarchyKeeper : PlaneHierarchyKeeper
{
    public Transform EccentricWheel;
    public Transform Master;
    public Transform CannonGun;
    public Transform CannonGun2;
    
    public Transform Wheel; //轮子

    public Transform HeadPos; //半身像挂点

    public Camera MainCamera;
    public Camera TrailCamera;

    public Transform Pod;

    public SpeedLineManager SpeedLineManager;

    public Transform Fighter;

    public Transform FighterRotate;

    public Transform AeroRotate;

    public Transform LayerX;

    public Transform CameraOffset;

    public Transform CameraAero;

    public Transform PlayerTemp;

    public Transform CameraOffsetTemp;

    public TargetLockerManager TargetLockerManager;

    public PlayerControl5 PlayerControl;

    public ExecuteOrder ExecuteOrder;

    public SpeedControl SpeedControl;

    public ZoomCameraCombine ZoomCameraCombine;

    public PlayerAerobaticControl PlayerAerobaticControl;

    public PlayerAutoPilot PlayerAutoPilot;

    public RudderAnimation[] RudderAnimations;

    public Transform GunFire;

    public Transform GunFire2;

    public override Vector3 MainCameraPosition => MainCamera == null ? Vector3.zero : MainCamera.transform.position;

    public override Vector3 MainCameraEulerAngles => MainCamera == null
        ? Vector3.zero
        : MainCamera.transform.eulerAngles;

    public override float MainCameraFov => MainCamera == null ? 0 : MainCamera.fieldOfView;

    /// <summary>
    /// This is a cast, so it throws if UnitManager.Action is not a PlayerPlaneAction.
    /// </summary>
    public PlayerPlaneAction PlayerPlaneAction => (PlayerPlaneAction) UnitManager.Action;
    
    public void SetUp(string planeCode, string eggPlaneCode, string planeName, string prefabName, string cannon,
        string missile, string bomb, PlayerPlanePrefabHierarchyKeeper keeper)
    {
        PlaneCode = planeCode;
        EggPlaneCode = eggPlaneCode;
        PlaneName = planeName;
        PrefabName = prefabName;

        // Model must be set first, because AssemblyPod and the AppearanceControl calls below read
        // it.
        Model = keeper.transform;

        CannonGun = keeper.CannonGun;
        CannonGun2 = keeper.CannonGun2;
        Wheel = keeper.Wheel;
        Pod = keeper.Pod;

        ShowWheel(false);

        // The arrays are shared with the prefab keeper rather than copied. They must be in place
        // before AssemblyMissile and AssemblyBomb, which check them.
        LeftMissiles = keeper.LeftMissiles;
        RightMissiles = keeper.RightMissiles;

        TL = keeper.TL;
        TR = keeper.TR;

        // true marks these weapons as the local player's, so they cast shadows.
        AssemblyMissile(missile, true);
        AssemblyBomb(bomb, true);
        AssemblyGunFire(cannon);
        AssemblyPod();

        AppearanceControl.EquipEngineInBattlefield(PlaneCode, Model);

        AppearanceControl.EquipAirFlow(Root);
        
        AppearanceControl.EquipTrail(this);
        
        AppearanceControl.EquipClimboutAirflow(Model);
        
        AppearanceControl.SetPlayerPlaneSize(Model, PlaneCode);
        
        AppearanceControl.SetPlayerPlaneColliderSize(Model, EggPlaneCode);
        
        // Rudders are collected from the whole Root hierarchy. If the config has no angle for
        // prefabName, they are not set up and only an error is logged.
        RudderAnimations = RootObj.GetComponentsInChildren<RudderAnimation>();
        var rudderAngle = CfgDataCollection.GetPlaneRudderAngleDataMgr().GetRudderAngle(prefabName);
        if (rudderAngle != null)
        {
            foreach (var rudderAnimation in RudderAnimations)
            {
                rudderAnimation.SetUp(rudderAngle);
            }
        }
        else
        {
            Debug.LogError("PlaneRudderAngleDataMgr not contain : " + prefabName);
        }
        
        // Needs FlyAudioSource, which OnValidate takes from this object's AudioSource.
        FlyAudioSource.clip = UnitsAudioHelper.GetAudioClip("PlaneFlySound", false);
        
        // The plane's own loader is used if it has one; the prefab's loader is used only when none
        // was found.
        if (PlaneMaterialLoader == null) PlaneMaterialLoader = keeper.PlaneMaterialLoader;
        
        PlaneMaterialLoader.Load(planeName, true);
    }
    
    private void ShowWheel(bool shown)
    {
        if (Wheel != null) Wheel.gameObject.SetActive(shown);
    }

    protected override Vector3 GetMissileScale(string missileName)
    {
        var planeDisplayScale = CfgDataCollection.GetPlaneCodeMgr().GetPlaneDisplayScale(PlaneCode);

        // The configured missile scale is divided by the plane's display scale: a missile scale of
        // (2,2,2) with a plane scale of 4 gives (0.5,0.5,0.5).
        var missileDisplayScale = CfgDataCollection.GetPlaneCodeMgr().GetPlaneMissileScale(missileName) / planeDisplayScale;
        
        return missileDisplayScale;
    }

    public void AssemblyGunFire(string cannonName)
    {
        CannonName = cannonName;
        
        // Once GunFire exists, later calls only record the cannon name, and the second effect is
        // not checked or created either.
        if(GunFire != null) return;

        var gunFire = Object.Instantiate(Loader.GameEctPrefabLoader("GunFireA"));
        GunFire = gunFire.transform;
        GunFire.SetParent(CannonGun);
        GunFire.localPosition = Vector3.zero;
        GunFire.localRotation = Quaternion.identity;

        if (CannonGun2 != null)
        {
            if(GunFire2 != null) return;
            
            var gunFire2 = Object.Instantiate(Loader.GameEctPrefabLoader("GunFireA"));
            GunFire2 = gunFire2.transform;
            GunFire2.SetParent(CannonGun2);
            GunFire2.localPosition = Vector3.zero;
            GunFire2.localRotation = Quaternion.identity;
        }
    }

    public void AssemblyPod()
    {
        if(Pod == null) return;

        // The pod depends on the plane's active engine equipment. With no record, or no prefab
        // name for that level and effect, nothing is added.
        var record = ProfileMgr.EquipProfile.GetActiveEquipment(PlaneCode, EquipmentType.Engine);
        
        if(string.IsNullOrEmpty(record)) return;

        var detail = EquipmentRecordIndexDetail.DissectToDetail(record);
        
        var podName = UIDataUtils.GetCranePrefabName(detail.level, detail.effectIdx);
        
        if(string.IsNullOrEmpty(podName)) return;

        var pod = Object.Instantiate(Loader.PodPrefabLoader(podName), Pod);

        // Inverts the x scale of Model, under which the pod mount sits: a Model scale of 2 gives a
        // pod scale of 0.5. Only x is read.
        var scale = 1f / Model.localScale.x;
        
        pod.transform.localPosition = CfgDataCollection.GetPlaneCodeMgr().GetPlanePodPosition(podName);
        pod.transform.localEulerAngles = Vector3.zero;
        pod.transform.localScale = new Vector3(scale, scale, scale);
    }

    protected override void OnValidate()
    {
        // The base call runs first so that Root is set before the Find calls below use it.
        base.OnValidate();
        
        TargetLockerManager = GetComponent<TargetLockerManager>();
        PlayerControl = GetComponent<PlayerControl5>();
        ExecuteOrder = GetComponent<ExecuteOrder>();
        SpeedControl = GetComponent<SpeedControl>();
        PlayerAerobaticControl = GetComponent<PlayerAerobaticControl>();
        ZoomCameraCombine = GetComponentInChildren<ZoomCameraCombine>();

        MainCamera = GetComponentInChildren<Camera>();
        
        // The hierarchy must contain these names; if a parent such as Fighter is missing, the
        // nested Find calls throw.
        CameraOffset = Root.Find("CameraOffset");
        CameraAero = CameraOffset.Find("CameraAero");
        CameraOffsetTemp = Root.Find("CameraOffsetTemp");
        PlayerTemp = Root.Find("PlayerTemp");
        Fighter = Root.Find("Fighter");
        FighterRotate = Fighter.Find("FighterRotate");
        AeroRotate = FighterRotate.Find("AeroRotate");
        LayerX = AeroRotate.Find("LayerX");

        SpeedLineManager = GetComponentInChildren<SpeedLineManager>();
        PlayerAutoPilot = GetComponent<PlayerAutoPilot>();
    }

    /// <summary>
    /// Puts every moving part of the rig back to zero local position and identity rotation, so a
    /// revived plane starts from the same pose as a new one.
    /// </summary>
    public override void Born(bool revive)
    {
        base.Born(revive);

        Fighter.localPosition = Vector3.zero;
        Fighter.localRotation = Quaternion.identity;

        FighterRotate.localPosition = Vector3.zero;
        FighterRotate.localRotation = Quaternion.identity;

        AeroRotate.localPosition = Vector3.zero;
        AeroRotate.localRotation = Quaternion.identity;

        CameraAero.localPosition = Vector3.zero;
        CameraAero.localRotation = Quaternion.identity;

        PlayerTemp.localPosition = Vector3.zero;
        PlayerTemp.localRotation = Quaternion.identity;

        CameraOffsetTemp.localPosition = Vector3.zero;
        CameraOffsetTemp.localRotation = Quaternion.identity;

        // CameraOffset is placed back under Root before it is zeroed, so the reset is relative to
        // Root whatever its parent was.
        CameraOffset.parent = Root;
        CameraOffset.localPosition = Vector3.zero;
        CameraOffset.localRotation = Quaternion.identity;

        Model.localRotation = Quaternion.identity;

        LayerX.localPosition = Vector3.zero;
        LayerX.localRotation = Quaternion.identity;
        
        // Auto-pilot is ended both here and in Die.
        if (PlayerAutoPilot.IsAutoPiloting)
        {
            PlayerAutoPilot.EndAutoPiloting();
        }
        
        // The entry animation runs as a coroutine on this component and receives the revive flag.
        StartCoroutine(EnterAnimMgr.Inst.PlayPlayerBeginAnim(revive));
    }

    public override void Die()
    {
        // Camera handling comes before base.Die, which stops the sound and hides or destroys the
        // root.
        var activeCamera = CameraManager.Inst.CurrentCamera;
        // The big explosion is shown only when the plane's own camera is active, aimed along that
        // camera's forward direction.
        if (activeCamera == MainCamera)
        {
            var dir = activeCamera.transform.forward;
            ExplosionManager.Inst.BigExplosionPlayer(Model.position, dir);
            CameraManager.Inst.ChangeToTempCamera(true);
        }
        else
        {
            CameraManager.Inst.ChangeToTempCamera(false);
        }
        
        if (PlayerAutoPilot.IsAutoPiloting)
        {
            PlayerAutoPilot.EndAutoPiloting();
        }
        
        base.Die();
    }

    /// <summary>
    /// Resets only Fighter, which is the first step of the reset in Born.
    /// </summary>
    public void ResetFighter()
    {
        Fighter.localPosition = Vector3.zero;
        Fighter.localRotation = Quaternion.identity;
    }
}
