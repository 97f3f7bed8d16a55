/*
 * Base class for plane units that holds the plane's codes, its weapon mount points and the weapon
 * models built on them. Slot 0 of LeftMissiles and RightMissiles is the missile mount and slot 1
 * is the bomb mount. AssemblyMissile and AssemblyBomb look up the prefab name in the plane-code
 * config, load the prefab once and place a copy on each side. LeftMissileBombModes and
 * RightMissileBombModes keep those copies by the same slot. Born starts the flying sound, and Die
 * stops it before hiding or destroying the root; subclasses supply the camera values and the
 * missile scale.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Dravinix;
using Dravinix.Base.EF5;

public abstract class PlaneHierarchyKeeper : UnitHierarchyKeeper
{
    public string PlaneCode;
    public string EggPlaneCode;
    public string PlaneName;
    public string PrefabName;
    public string MissileName;
    public string BombName;
    public string CannonName;

    public Transform TL;
    public Transform TR;

    [FormerlySerializedAs("AudioSource")]
    public AudioSource FlyAudioSource;
    /// <summary>
    /// These return default zero values here; subclasses that own a camera override them.
    /// </summary>
    public virtual Vector3 MainCameraPosition { get; }
    public virtual Vector3 MainCameraEulerAngles { get; }
    public virtual float MainCameraFov { get; }

    /// <summary>
    /// Set only through SetMirrorCameraPosition.
    /// </summary>
    public Vector3 MirrorMainCameraPosition { get; private set; }
    public Quaternion MirrorMainCameraRotation { get; private set; }
    public float MirrorMainCameraFov { get; private set; }

    public PlaneMaterialLoader PlaneMaterialLoader;

    public void SetMirrorCameraPosition(Vector3 position, Quaternion rotation, float fov)
    {
        MirrorMainCameraPosition = position;
        MirrorMainCameraRotation = rotation;
        MirrorMainCameraFov = fov;
    }

    public Transform[] LeftMissiles = new Transform[2];
    public Transform[] RightMissiles = new Transform[2];

    /// <summary>
    /// The arrays themselves cannot be replaced, but their elements are swapped as weapons are
    /// rebuilt.
    /// </summary>
    public readonly GameObject[] LeftMissileBombModes = new GameObject[2];
    public readonly GameObject[] RightMissileBombModes = new GameObject[2];

    public override void Born(bool revive)
    {
        if (FlyAudioSource != null && LocalSettings.SoundOn) FlyAudioSource.Play();
    }

    public override void Die()
    {
        if (FlyAudioSource != null) FlyAudioSource.Stop();

        DestroyOrHideGameObject();
    }

    public void AssemblyMissile(string missileName, bool isMySelf)
    {
        if(string.IsNullOrEmpty(missileName)) return;

        // The Unity bool test also treats destroyed transforms as missing. Both sides need a
        // missile mount, or nothing changes, not even MissileName.
        if (LeftMissiles != null && LeftMissiles.Length > 0 && LeftMissiles[0] &&
            RightMissiles != null && RightMissiles.Length > 0 && RightMissiles[0])
        {
            MissileName = missileName;

            var missilePrefabName = CfgDataCollection.GetPlaneCodeMgr().GetMissilePrefabNameWithPlaneCode(PlaneCode, EggPlaneCode, MissileName);

            var missileDisplayScale = GetMissileScale(missileName);

            var missileModel = Loader.MissilePrefabLoader(missilePrefabName);
            
            // A model is rebuilt only when the slot is empty or holds a different weapon. Copies
            // are named after their weapon, so calling again with the same name keeps the existing
            // copy.
            if (LeftMissileBombModes[0] == null || LeftMissileBombModes[0].name != missileName)
            {
                UnityEngine.Object.Destroy(LeftMissileBombModes[0]);
                LeftMissileBombModes[0] = CreatMissileOrBombMode(MissileName, missileModel, LeftMissiles[0], missileDisplayScale, isMySelf);
            }

            if (RightMissileBombModes[0] == null || RightMissileBombModes[0].name != missileName)
            {
                UnityEngine.Object.Destroy(RightMissileBombModes[0]);
                RightMissileBombModes[0] = CreatMissileOrBombMode(MissileName, missileModel, RightMissiles[0], missileDisplayScale, isMySelf);
            }
        }
    }

    protected abstract Vector3 GetMissileScale(string missileName);
    
    public void AssemblyBomb(string bombName, bool isMySelf)
    {
        // In game modes that forbid bombs, the method returns before BombName is changed.
        if(string.IsNullOrEmpty(bombName) || !GameModeHelper.CanUseBomb(BattleContext.GameMode)) return;
        
        if (LeftMissiles[1] != null && RightMissiles[1] != null)
        {
            BombName = bombName;
            
            var bombModel = Loader.BombPrefabLoader(CfgDataCollection.GetPlaneCodeMgr().GetBombPrefabNameWithPlaneCode(PlaneCode, EggPlaneCode, BombName));
            
            if (LeftMissileBombModes[1] == null || LeftMissileBombModes[1].name != bombName)
            {
                UnityEngine.Object.Destroy(LeftMissileBombModes[1]);
                LeftMissileBombModes[1] = CreatMissileOrBombMode(BombName, bombModel, LeftMissiles[1], Vector3.one, isMySelf);
            }

            if (RightMissileBombModes[1] == null || RightMissileBombModes[1].name != bombName)
            {
                UnityEngine.Object.Destroy(RightMissileBombModes[1]);
                RightMissileBombModes[1] = CreatMissileOrBombMode(BombName, bombModel, RightMissiles[1], Vector3.one, isMySelf);
            }
        }
    }
    
    private static GameObject CreatMissileOrBombMode(string missileOrBombName, GameObject prefab, Transform parent, Vector3 localScale, bool isMySelf)
    {
        var go = Instantiate(prefab, parent);
        go.name = missileOrBombName;
        go.transform.localScale = localScale;

        // The chained assignment sets both the local position and the local Euler angles to zero.
        go.transform.localPosition = go.transform.localEulerAngles = Vector3.zero;

        // Only the local player's weapons cast shadows; the prefab root must carry a MeshRenderer.
        go.GetComponent<MeshRenderer>().shadowCastingMode = isMySelf
            ? UnityEngine.Rendering.ShadowCastingMode.On
            : UnityEngine.Rendering.ShadowCastingMode.Off;

        return go;
    }

    /// <summary>
    /// Fetches both references again from this object's hierarchy each time the editor validates,
    /// replacing any value set by hand.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();

        PlaneMaterialLoader = GetComponentInChildren<PlaneMaterialLoader>();
        FlyAudioSource = GetComponent<AudioSource>();
    }
}
