/*
 * Drives the locally controlled player plane each frame: it aims the gun mounts, picks a missile
 * target, runs the cannon heat and cooling cycle, regenerates energy (and armor offline), shows or
 * hides missile and bomb models by reload state, and refreshes plane-character effects.
 * InitUnitAction must run before Update; it caches mount transforms from the hierarchy keeper,
 * starts the execute order that supplies the flight and speed controls, and creates the reusable
 * fire-data messages. Cannon, missile and bomb shots fire locally, send fire data through the
 * cloud message bridge, decrement the ammo count and fall back to the free weapon when it reaches
 * zero. Die and Revive reset timers, effects and targeting between lives.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.LanviRo;
using GameController;
using PlaneChar;
using Dravinix.Aot;
using Dravinix.ObscuredTypes;
using Utils = Dravinix.Utils;


/// <summary>
/// Player-side plane action; all weapon timing state below is per instance and is reset in Die so a
/// revived plane starts with full heat and reloaded launchers.
/// </summary>
public class PlayerPlaneAction : PlaneActionBase {
    Transform _gunTransform;
    Transform _gunFire;
    Transform _gunTransform2;
    Transform _gunFire2;

    /// <summary>
    /// Missile and bomb mount transforms, taken from the keeper's LeftMissiles/RightMissiles arrays
    /// at index 0 (missile) and index 1 (bomb); their active state doubles as the reloaded
    /// indicator.
    /// </summary>
    Transform _leftMissile;
    Transform _rightMissile;
    Transform _leftBomb;
    Transform _rightBomb;

    public Transform LeftBombParent => _leftBomb;
    public Transform RightBombParent => _rightBomb;

    /// <summary>
    /// Fallback weapon properties used by the SwitchToFree methods once the current weapon's Count
    /// reaches zero; they can be replaced later through the setters below.
    /// </summary>
    CannonProperty _freeCannonProperty;
    MissileProperty _freeMissileProperty;
    BombProperty _freeBombProperty;
    public CannonProperty FreeCannonProperty { set => _freeCannonProperty = value; }
    public MissileProperty FreeMissileProperty { set => _freeMissileProperty = value; }
    public BombProperty FreeBombProperty { set => _freeBombProperty = value; }

    /// <summary>
    /// Selects which barrel the next cannon shot comes from when a second gun exists; it flips
    /// after every shot.
    /// </summary>
    private bool _isCannonFireLeft = true;
    /// <summary>
    /// A start value of -1000 makes each launcher count as reloaded from the first frame, as long
    /// as ReloadTime is below the elapsed time plus 1000 seconds.
    /// </summary>
    private ObscuredFloat _leftMissileFireTime = -1000;
    private ObscuredFloat _rightMissileFireTime = -1000;

    /// <summary>
    /// 当前主角机是否被地面/海面防空炮击中
    /// </summary>
    public bool CurDamagedByGroundOrSea;

    TargetLockerManager _targetLockerManager;
    public TargetLockerManager TargetLockerManager => _targetLockerManager;
    public UnitManager MissileGlobalTarget { get; private set; }
    /// <summary>
    /// Squared missile lock distance, cached by RefreshTargetLockerManagerPara so target scans can
    /// compare against squared magnitudes without a square root.
    /// </summary>
    float _missileLockDisSqr;

    /// <summary>
    /// Only the z component is read: it is a flat 80 added to the bomb launch speed in
    /// GetBombSpeed.
    /// </summary>
    Vector3 BombSpeedExtAdd = new Vector3(0, 0, 80);

    PlayerControl5 playerControl;
    public SpeedControl speedControl;
    public ObscuredFloat NowEnergy;
    public ObscuredFloat TotalRecoverEnergy;
    public PlaneCharManager PlaneCharManager;

    private PlayerPlaneHierarchyKeeper _keeper;
    private CannonFireData _cannonFireData;
    private MissileFireData _missileFireData;
    private BombFireData _bombFireData;

    public ExecuteOrder ExeOrder { get; private set; }
    /// <summary>
    /// Bomb fire times use Time.realtimeSinceStartup, unlike the missile fire times, which use
    /// Time.time; the reload checks compare against the matching clock.
    /// </summary>
    private ObscuredFloat _leftBombFireTime = -1000;
    private ObscuredFloat _rightBombFireTime = -1000;

    /// <summary>
    /// The order matters: the guns are aimed before CannonFire spawns shots from them, and
    /// CannonFire runs before RecoverCannonLeftTime so heat only recovers on frames when the cannon
    /// is not firing.
    /// </summary>
    private void Update() {
        _gunTransform.forward = transform.forward;
        if (_gunTransform2) {
            _gunTransform2.forward = transform.forward;
        }

        AutoChangeTarget();

        CannonFire();
        RecoverCannonLeftTime();
        EnergyRecover();
        // Armor regeneration is offline only; online HP is left to the shared game state.
        if (BattleContext.IsOnlineGame() == false) {
            ArmorRecover();
        }

        ReloadMissile();
        ReloadBomb();

        // Plane-character effects exist only offline (see InitUnitAction); IntervalUpdate gates
        // the heavier refresh of unit action and character properties to its own interval, while
        // the enemy count scan runs every frame.
        if (PlaneCharManager != null) {
            CheckOthersForScope();
            if (PlaneCharManager.IntervalUpdate()) {
                UpdateUnitAction(null);
                LoadPlaneCharProperty(PlaneCharManager.GetActivatePlaneChars());
            }
        }
    }

    #region

    /// <summary>
    /// Hides a missile mount model while it is reloading and shows it again once the reload time
    /// has passed, so the model is the visible ammo indicator.
    /// </summary>
    void ReloadMissile() {
        _leftMissile.gameObject.SetActive(LeftMissileReloaded);
        _rightMissile.gameObject.SetActive(RightMissileReloaded);
    }

    /// <summary>
    /// Bomb mounts may be absent on some planes; with no BombProperty both reloaded checks are
    /// false, so the bomb models stay hidden.
    /// </summary>
    void ReloadBomb() {
        if (_leftBomb != null) {
            _leftBomb.gameObject.SetActive(LeftBombReloaded);
        }
        if (_rightBomb != null) {
            _rightBomb.gameObject.SetActive(RightBombReloaded);
        }
    }
    #endregion

    // 存取PlayerKeeper
    public PlayerPlaneHierarchyKeeper PlayerKeeper => _keeper;

    /// <summary>
    /// The steps depend on each other: the target locker manager must be fetched before
    /// UpdateMissileProperty, which pushes lock parameters into it, and the execute order must be
    /// awakened and started before playerControl and speedControl are read from it.
    /// </summary>
    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager) {
        base.InitUnitAction(parameters, unitManager);
        _keeper = Keeper as PlayerPlaneHierarchyKeeper;
        _targetLockerManager = _keeper.TargetLockerManager;

        // Free weapon properties come from the parameter dictionary, with null passed to Get as
        // the fallback.
        _freeCannonProperty = parameters.Get((byte)126, (CannonProperty)null);
        _freeMissileProperty = parameters.Get((byte)125, (MissileProperty)null);
        _freeBombProperty = parameters.Get((byte)225, (BombProperty)null);

        InitUnitProperty(PlaneProperty);
        UpdateMissileProperty(MissileProperty);

        if (BattleContext.IsOnlineGame() == false) {
            // Plane characters are only loaded offline; when none exist PlaneCharManager stays
            // null and every later plane-character step is skipped.
            var planeChars = ProfileMgr.PlaneCharacterProfile.GetPlaneCharsWithListObject(PlaneCode);
            if (planeChars != null) {
                PlaneCharManager = new PlaneCharManager(this, BattleContext.GameMode, planeChars);
                PlaneCharManager.AffectOnPlane();

                AffectPlaneChar();
            }
        }

        ExeOrder = _keeper.ExecuteOrder;
        _gunTransform = _keeper.CannonGun;
        _gunTransform2 = _keeper.CannonGun2;
        _leftMissile = _keeper.LeftMissiles[0];
        _rightMissile = _keeper.RightMissiles[0];

        _leftBomb = _keeper.LeftMissiles[1];
        _rightBomb = _keeper.RightMissiles[1];

        _gunFire = _keeper.GunFire;
        _gunFire2 = _keeper.GunFire2;

        // The cannon starts fully cooled: a full heat budget and no remaining cool-down.
        _cannonLeftTime = CannonProperty.HotTime;
        _cannonColdTime = 0;

        ExeOrder.AwakeExecuteOrder();
        ExeOrder.StartOfExecuteOrder();

        playerControl = ExeOrder.playerControl;
        speedControl = ExeOrder.speedControl;

        NowEnergy = PlaneProperty.MaxEnergy;
        HP = PlaneProperty.TotalHP;

        MonoSingletonAC<FightOperateController>.Inst.SetPlayer(Keeper.RootObj);

        // The fire-data objects are created once and reused for every shot message, so repeated
        // initialization keeps the existing instances; each carries this unit's HashCode.
        _cannonFireData ??= new CannonFireData() {
            HashCode = HashCode
        };
        _missileFireData ??= new MissileFireData() {
            HashCode = HashCode
        };
        _bombFireData ??= new BombFireData() {
            HashCode = HashCode
        };
    }

    /// <summary>
    /// Subscribes in Awake and unsubscribes in OnDestroy so a destroyed plane never receives the
    /// game start message.
    /// </summary>
    private void Awake() {
        Messenger.AddListener("GameStart", OnStartGame);
    }

    private void OnDestroy() {
        Messenger.RemoveListener("GameStart", OnStartGame);
    }

    /// <summary>
    /// At game start the offline plane characters are started and their properties applied, then
    /// the execute order is refreshed.
    /// </summary>
    void OnStartGame() {
        if (BattleContext.IsOnlineGame() == false && PlaneCharManager != null) {
            PlaneCharManager.Start();
            AffectPlaneChar();
            UpdateUnitAction(null);
        }
    }

    /// <summary>
    /// Skips the property load when no character is active.
    /// </summary>
    void AffectPlaneChar() {
        var planeChars = PlaneCharManager.GetActivatePlaneChars();
        if (planeChars.Count > 0) {
            LoadPlaneCharProperty(planeChars);
        }
    }

    /// <summary>
    /// Null parameters skip the base update but still refresh the execute order; Update relies on
    /// this when it passes null.
    /// </summary>
    public override void UpdateUnitAction(IDictionary<byte, object> parameters) {
        if (parameters != null) {
            base.UpdateUnitAction(parameters);
        }

        ExeOrder.UpdateExecuteOrder();
    }

    /// <summary>
    /// Called whenever the missile property changes so that both the cached squared lock distance
    /// and the locker's parameters follow the current missile.
    /// </summary>
    public void RefreshTargetLockerManagerPara() {
        _missileLockDisSqr = Mathf.Pow(MissileProperty.LockDistance, 2);
        if (_targetLockerManager != null) {
            _targetLockerManager.SetPara(this, MissileProperty);
        }
    }

    public override void UpdateMissileProperty(MissileProperty missileProperty) {
        base.UpdateMissileProperty(missileProperty);

        RefreshTargetLockerManagerPara();
    }

    /// <summary>
    /// Keeps ammo accounting right when the cannon property changes mid-burst. Example: the burst
    /// began with _lastCannonAmount 100 and the old Count is now 90, so 10 rounds were spent; a new
    /// property with Count 200 becomes 190. The burst is then released against the old property, so
    /// its cancel message reports 10 consumed, and after the swap it is pressed again with the new
    /// weapon under a new fire id.
    /// </summary>
    public override void UpdateCannonProperty(CannonProperty cannonProperty) {
        int count = CannonProperty.Count;
        bool wasHeld = _isCannonButtonHoldOn;

        if (wasHeld) {
            cannonProperty.Count = Mathf.Max(cannonProperty.Count - (_lastCannonAmount - count), 0);
            CannonPress(false);
        }

        base.UpdateCannonProperty(cannonProperty);

        if (wasHeld) {
            CannonPress(true);
        }

        // Records the new count as the baseline for the next consumption calculation.
        _lastCannonAmount = cannonProperty.Count;
    }

    public void RenewEnergy() {
        NowEnergy = PlaneProperty.MaxEnergy;
    }

    /// <summary>
    /// Switches stats, name and gun-fire model together; the free cannon property is assumed to be
    /// set here, unlike the free bomb, whose name is read with null-conditional access.
    /// </summary>
    public void SwitchToFreeCannon() {
        CannonProperty = _freeCannonProperty;
        Cannon = CannonProperty.WeaponName;
        _keeper.AssemblyGunFire(CannonProperty.WeaponName);
    }

    public void SwitchToFreeMissile() {
        MissileProperty = _freeMissileProperty;
        Missile = MissileProperty.WeaponName;
        _keeper.AssemblyMissile(MissileProperty.WeaponName, _keeper.UnitManager.IsMyself);
        RefreshTargetLockerManagerPara();
    }

    /// <summary>
    /// A null free bomb gives a null bomb name and makes both bomb reloaded checks false, which
    /// disables bombing.
    /// </summary>
    public void SwitchToFreeBomb() {
        BombProperty = _freeBombProperty;
        Bomb = BombProperty?.WeaponName;
        _keeper.AssemblyBomb(BombProperty?.WeaponName, _keeper.UnitManager.IsMyself);
    }

    public override bool IsSpeedUp() {
        return speedControl.isSpeedUp;
    }

    public override bool IsSpeedDown() {
        return speedControl.isSpeedDown;
    }

    public bool IsAerobatic() {
        return playerControl.IsAerobatic;
    }

    public bool IsAutoPiloting() { 
        return this.ExeOrder.playerAutoPilot.IsAutoPiloting;
    }

    #region
    /// <summary>
    /// True only while the trigger is held and heat remains; it drives the muzzle flash and decides
    /// whether heat recovers.
    /// </summary>
    [ShowInInspector("", AttributeColor.Gold, false)]
    public bool IsCannonFiring => 
        _isCannonButtonHoldOn && _cannonLeftTime > 0;

    /// <summary>
    /// Heat recovers at one second per second while not firing, capped at HotTime, and the
    /// cool-down shown in the UI drains toward zero. Nothing runs once heat hits zero; that state
    /// is handled by the timed CannonColingCompleted.
    /// </summary>
    public void RecoverCannonLeftTime() {
        if (!IsCannonFiring && _cannonLeftTime > 0) {
            _cannonLeftTime += Time.deltaTime;
            if (_cannonLeftTime > CannonProperty.HotTime) {
                _cannonLeftTime = CannonProperty.HotTime;
            }
            _cannonColdTime -= Time.deltaTime;
            if (_cannonColdTime <= 0) {
                _cannonColdTime = 0;
            }
        }
    }
    /// <summary>
    /// Time of the last spawned cannon round, used to space rounds by SparkInterval.
    /// </summary>
    private ObscuredFloat _lastCannonLanchTime;
    /// <summary>
    /// Cannon count when the current burst began; its difference from the live Count is the number
    /// of rounds the burst has consumed.
    /// </summary>
    private ObscuredInt _lastCannonAmount;

    /// <summary>
    /// Set while the timed overheat cool-down is pending, so the cool-down is scheduled only once.
    /// </summary>
    [ShowInInspector("", AttributeColor.Gold, false)]
    private bool _isCannonColing;
    /// <summary>
    /// Remaining heat budget in seconds of continuous fire; it falls while firing and at zero or
    /// below triggers the overheat cool-down.
    /// </summary>
    [ShowInInspector("", AttributeColor.Gold, false)]
    private ObscuredFloat _cannonLeftTime;
    /// <summary>
    /// Cool-down remaining after a burst, used only for the progress bar.
    /// </summary>
    [ShowInInspector("", AttributeColor.Gold, false)]
    private ObscuredFloat _cannonColdTime = 0;

    [ShowInInspector("", AttributeColor.Gold, false)]
    private bool _isCannonButtonHoldOn;

    int totalCannonConsumeCount;
    protected ObscuredInt LastFinishCannonFireId;

    /// <summary>
    /// While held and heat remains, heat drains by the frame time and at most one round is spawned
    /// per frame once SparkInterval has elapsed, alternating barrels when two guns exist. Each
    /// round is counted against the profile and battle statistics, and an empty magazine releases
    /// the trigger and switches to the free cannon.
    /// </summary>
    public void CannonFire() {
        if (_isCannonButtonHoldOn) {
            if (_cannonLeftTime > 0) {
                _cannonLeftTime -= Time.deltaTime;

                if (Time.time - _lastCannonLanchTime > CannonProperty.SparkInterval) {
                    _lastCannonLanchTime = Time.time;

                    if (_gunTransform2 != null) {
                        CannonFire_Base(UnitManager, CannonProperty, _isCannonFireLeft ? _gunTransform.position : _gunTransform2.position, _isCannonFireLeft ? _gunTransform.rotation : _gunTransform2.rotation, LastCannonFireId, true);
                        _isCannonFireLeft = !_isCannonFireLeft;
                    }
                    else {
                        CannonFire_Base(UnitManager, CannonProperty, _gunTransform.position, _gunTransform.rotation, LastCannonFireId, true);
                    }

                    CannonProperty.Count--;

                    ProfileMgr.WeaponProfile.ConsumeWeapon(WeaponType.Cannon, CannonProperty.WeaponName, 1);
                    Messenger<string>.Broadcast("PlayerFireCannon", CannonProperty.WeaponName);

                    if (Singleton<BattleEventsCollector>.Exist()) {
                        Singleton<BattleEventsCollector>.Inst.ConsumeWeapon(CannonProperty.WeaponName, 1);
                    }

                    if (CannonProperty.Count <= 0) {
                        CannonPress(false);
                        SwitchToFreeCannon();
                        ProfileMgr.WeaponProfile.SwitchWeapon(WeaponType.Cannon, WeaponPropertyCfgData.FreeCannon);
                    }
                }
            }
            else {
                // Overheated while held: the burst is closed on the server, the camera zoom ends
                // and the cool-down is scheduled for ColdTime seconds.
                if (_isCannonColing == false) {
                    SendCancelFireCannonMsg();
                    _isCannonColing = true;
                    ExeOrder.zoomCameraCombine.OnCannonFire(false);
                    Invoke(nameof(CannonColingCompleted), CannonProperty.ColdTime);
                }
            }
        }
        else {
            // Catches heat that reached zero on a frame where the trigger was released before the
            // held branch could start the cool-down.
            if (_cannonLeftTime <= 0) {
                if (_isCannonColing == false) {
                    _isCannonColing = true;
                    ExeOrder.zoomCameraCombine.OnCannonFire(false);
                    Invoke(nameof(CannonColingCompleted), CannonProperty.ColdTime);
                }
            }
        }

        // Muzzle flash objects follow the firing state every frame.
        SwithGunFire(IsCannonFiring);
    }

    /// <summary>
    /// Ends the overheat with full heat and no remaining cool-down; if the player is still holding
    /// the trigger, a new burst with a fresh fire id starts automatically.
    /// </summary>
    void CannonColingCompleted() {
        _isCannonColing = false;
        _cannonLeftTime = CannonProperty.HotTime;
        _cannonColdTime = 0;

        if (_isCannonButtonHoldOn) {
            CannonPress(true);
        }
    }
    #endregion

    /// <summary>
    /// The player-side reduction is applied before the base class handles the damage.
    /// </summary>
    public override void ApplyDamage(byte attackActorNr,float damage, DamageSource damageSource) {
        damage = ModifyDamage(damage, damageSource);
        base.ApplyDamage(attackActorNr,damage, damageSource);
    }

    public override float GetSpeed() {
        return speedControl.GetSpeed();
    }

    /// <summary>
    /// Energy as a fraction of the maximum, clamped to 0..1.
    /// </summary>
    public override float GetEnergyProgress() {
        return Mathf.Clamp01((float)NowEnergy / PlaneProperty.MaxEnergy);
    }

    /// <summary>
    /// Reduction rates are added up and applied as a fraction of the original damage, floored at
    /// zero. Example: missile reduction 0.1 plus aerobatic reduction 0.2 gives 0.3, so 100 damage
    /// becomes 70; a total of 1 or more gives 0, and a total of 0 or less leaves the damage
    /// unchanged.
    /// </summary>
    private float ModifyDamage(float originDamage, DamageSource damageSource) {
        var damage = originDamage;
        var reduceRate = 0f;
        if (damageSource == DamageSource.Missile) {
            reduceRate += PlaneProperty.MissileDmgReduce;
        }
        else if (damageSource == DamageSource.Cannon) {
            reduceRate += PlaneProperty.CannonDmgReduce;
        }

        if (playerControl != null && playerControl.IsAerobatic) {
            reduceRate += PlaneProperty.Aero_DmgRdc;
        }

        if (IsSpecialAttrActive(PlaneAttrType.Att15)) {
            reduceRate += PlaneProperty.HighEnergy_DmgRdc;
        }

        if (IsSpecialAttrActive(PlaneAttrType.Att17)) {
            reduceRate += PlaneProperty.LowArmor_DmgRdc;
        }

        if (reduceRate > 0) {
            reduceRate = originDamage * reduceRate;
            damage = Mathf.Max(damage - reduceRate, 0);
        }

        return damage;
    }


    /// <summary>
    /// Ignored while dead. A press is refused while heat is exhausted; otherwise it starts a burst
    /// under a new fire id, remembers the starting ammo and sends the press message with zero
    /// consumption. A release only acts if a burst is active.
    /// </summary>
    public void CannonPress(bool isPressed) {
        if (IsAlive == false) {
            return;
        }

        if (isPressed) {
            if (_cannonLeftTime <= 0) {
                return;
            }

            ExeOrder.zoomCameraCombine.OnCannonFire(true);
            _lastCannonAmount = CannonProperty.Count;
            _isCannonButtonHoldOn = true;

            LastCannonFireId++;

            _cannonFireData.WeaponId = CannonProperty.WeaponId;
            _cannonFireData.IsCannonPressed = 1;
            _cannonFireData.ClientTime = Time.realtimeSinceStartup;
            _cannonFireData.CannonLeftTime = (float)_cannonLeftTime;
            _cannonFireData.FireId = LastCannonFireId;
            _cannonFireData.ConsumeCount = 0;

            Game.CloudContainer.MsgBridge.CannonFire(_cannonFireData);
        }
        else {
            if (_isCannonButtonHoldOn) {
                SendCancelFireCannonMsg();
                ExeOrder.zoomCameraCombine.OnCannonFire(false);
                _isCannonButtonHoldOn = false;
            }
        }
    }

    /// <summary>
    /// Sends at most one release per fire id: LastFinishCannonFireId catches up with
    /// LastCannonFireId here, so a second call for the same burst sends nothing.
    /// </summary>
    void SendCancelFireCannonMsg() {
        if (LastFinishCannonFireId < LastCannonFireId) {
            _cannonFireData.WeaponId = CannonProperty.WeaponId;
            _cannonFireData.IsCannonPressed = 0;
            _cannonFireData.ClientTime = Time.realtimeSinceStartup;
            _cannonFireData.CannonLeftTime = (float)_cannonLeftTime;
            _cannonFireData.FireId = LastCannonFireId;
            // Rounds consumed are start count minus current count, clamped at zero, which covers a
            // count that rose during the burst.
            _cannonFireData.ConsumeCount = (short)(_lastCannonAmount - CannonProperty.Count);
            if (_cannonFireData.ConsumeCount < 0) {
                _cannonFireData.ConsumeCount = 0;
            }

            Game.CloudContainer.MsgBridge.CannonFire(_cannonFireData);

            LastFinishCannonFireId = LastCannonFireId;

            // Cool-down scales with heat used. Example: HotTime 4, heat left 1, ColdTime 2 gives
            // (4-1)/4*2 = 1.5 seconds; an overheated burst yields at least ColdTime, so progress
            // reads full until the cool-down completes.
            _cannonColdTime = (CannonProperty.HotTime - (float)_cannonLeftTime) / CannonProperty.HotTime * CannonProperty.ColdTime;

            totalCannonConsumeCount += _lastCannonAmount - CannonProperty.Count;
        }


    }

    /// <summary>
    /// Fires at the first locked target if the locker has one; otherwise the missile is launched
    /// with no target.
    /// </summary>
    public void MissileFire() {
        if (IsAlive == false) {
            return;
        }

        var targets = _targetLockerManager.GetTargets();

        if (targets.Count > 0) {
            var target = targets[0].UnitManager;
            InternalFireMissile(_leftMissile, _rightMissile, target);
        }
        else {
            InternalFireMissile(_leftMissile, _rightMissile, null);
        }
    }

    /// <summary>
    /// Launch speed is |cos(pitch) * flight speed| + 80 along the nose; for example, speed 200 at
    /// 60 degrees pitch gives 100 + 80 = 180. The direction is the nose tilted 15 degrees about the
    /// plane's right axis. When firing, the direction is additionally skewed inside a cone of up to
    /// 100/Precision degrees (Precision 50 gives 2 degrees) while the magnitude is kept.
    /// </summary>
    public Vector3 GetBombSpeed(bool isFire = false, float fixedRandomAngle = 999) {
        float speed = GetSpeed();

        float eularAngle = transform.localEulerAngles.x * Mathf.PI / 180.0f;
        Vector3 bombSpeed = transform.forward.normalized * (Mathf.Abs(Mathf.Cos(eularAngle) * speed) + BombSpeedExtAdd.z);

        Vector3 bombSpeed2 = Quaternion.AngleAxis(15, transform.right) * transform.forward;

        if (isFire) {
            float bombSpeedScale = 0.5f;
            float correctedRandomScale = 100f / BombProperty.Precision;
            float fireOrintationAngle = correctedRandomScale;
            float localOrientationAngle = fixedRandomAngle;
            // The default 999 (any value of at least PI) selects a random cone angle and roll; a
            // smaller value fixes the roll to that angle in radians and uses the full cone angle.
            if (fixedRandomAngle >= Mathf.PI) {
                fireOrintationAngle = UnityEngine.Random.Range(0f, correctedRandomScale);
                localOrientationAngle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            }

            Quaternion fireRot = Quaternion.LookRotation(bombSpeed2);
            // A point 0.5 ahead with a lateral offset of 0.5 * tan(angle) lies exactly that angle
            // off the axis, so normalizing it gives the skewed direction.
            float skewDistance = bombSpeedScale * Mathf.Tan(fireOrintationAngle * Mathf.Deg2Rad);
            float skewdistanceX = skewDistance * Mathf.Cos(localOrientationAngle);
            float skewdistanceY = skewDistance * Mathf.Sin(localOrientationAngle);
            Vector3 localRandomOffset = new Vector3(skewdistanceX, skewdistanceY, bombSpeedScale);
            bombSpeed = (transform.position + fireRot * localRandomOffset - transform.position).normalized * (bombSpeed.magnitude);
        }
        else {
            bombSpeed = bombSpeed2 * (bombSpeed.magnitude);
        }

        return bombSpeed;
    }

    /// <summary>
    /// Local euler x wraps into 0..360, so the check admits pitches below 60 or above 340; the
    /// model's up vector must also be within 45 degrees of world up.
    /// </summary>
    public bool CanLunchBomb() {
        return (_keeper.Model.localEulerAngles.x < 60 || _keeper.Model.localEulerAngles.x > 340)
            && Mathf.Abs(Vector3.Angle(_keeper.Model.transform.up, Vector3.up)) < 45;
    }

    public bool CanShowBombArea() {
        return true;
    }

    /// <summary>
    /// Needs at least one loaded bomb mount; the left mount is used first (IsLeft 1), otherwise the
    /// right (IsLeft 2). The bomb is spawned locally, and its position, rotation and velocity go to
    /// the server under a new fire id.
    /// </summary>
    public void BombFire() {
        if ((LeftBombReloaded == false && RightBombReloaded == false)) {
            return;
        }

        var bombSpeed = GetBombSpeed(true);

        LastBombFireId++;
        this._bombFireData.WeaponId = BombProperty.WeaponId;
        this._bombFireData.ClientTime = Time.realtimeSinceStartup;
        this._bombFireData.FireId = LastBombFireId;

        if (LeftBombReloaded) {
            this._bombFireData.IsLeft = 1;
            BombFire_Base(LastBombFireId, this, BombProperty, _leftBomb.position, transform.rotation, bombSpeed, true);
            _leftBombFireTime = Time.realtimeSinceStartup;
            this._bombFireData.Position = _leftBomb.position;
        }
        else {
            this._bombFireData.IsLeft = 2;
            BombFire_Base(LastBombFireId, this, BombProperty, _rightBomb.position, transform.rotation, bombSpeed, true);
            _rightBombFireTime = Time.realtimeSinceStartup;
            this._bombFireData.Position = _rightBomb.position;
        }

        this._bombFireData.EulerAngles = this.transform.rotation.eulerAngles;
        this._bombFireData.Speed = bombSpeed;
        Game.CloudContainer.MsgBridge.BombFire(_bombFireData);

        BombProperty.Count--;

        ProfileMgr.WeaponProfile.ConsumeWeapon(WeaponType.Bomb, BombProperty.WeaponName, 1);

        if (Singleton<BattleEventsCollector>.Exist()) {
            Singleton<BattleEventsCollector>.Inst.ConsumeWeapon(BombProperty.WeaponName, 1);
        }

        // Bomb launches are announced under the same message name used for missiles.
        Messenger<string>.Broadcast("PlayerFireMissile", BombProperty.WeaponName);

        if (BombProperty.Count <= 0) {
            SwitchToFreeBomb();
            ProfileMgr.WeaponProfile.SwitchWeapon(WeaponType.Bomb, WeaponPropertyCfgData.FreeBomb);
        }
    }

    #region

    /// <summary>
    /// Reloaded once more than ReloadTime seconds of game time have passed since this launcher last
    /// fired.
    /// </summary>
    [ShowInInspector("", AttributeColor.Gold, false)]
    private bool LeftMissileReloaded =>
        Time.time - _leftMissileFireTime > MissileProperty.ReloadTime;

    [ShowInInspector("", AttributeColor.Gold, false)]
    private bool RightMissileReloaded =>
        Time.time - _rightMissileFireTime > MissileProperty.ReloadTime;

    public bool IsMissileReady => LeftMissileReloaded || RightMissileReloaded;

    /// <summary>
    /// With a null BombProperty the lifted comparison against a null float is false, so no bomb
    /// ever counts as reloaded.
    /// </summary>
    public bool LeftBombReloaded =>
        Time.realtimeSinceStartup - _leftBombFireTime > BombProperty?.ReloadTime;

    public bool RightBombReloaded =>
        Time.realtimeSinceStartup - _rightBombFireTime > BombProperty?.ReloadTime;

    public bool IsBombReady => LeftBombReloaded || RightBombReloaded;
    #endregion

    /// <summary>
    /// While firing, shows the share of the heat budget used; otherwise the remaining cool-down as
    /// a share of ColdTime, both clamped to 0..1.
    /// </summary>
    public float GetCannonProgress() {
        if (IsCannonFiring) {
            return Mathf.Clamp01(
                (CannonProperty.HotTime - (float)_cannonLeftTime) /
                CannonProperty.HotTime);
        }

        return Mathf.Clamp01((float)_cannonColdTime / CannonProperty.ColdTime);
    }

    /// <summary>
    /// Uses the left launcher whenever it is reloaded, otherwise the right one, so only one missile
    /// leaves per call. IsLeft is 1 for left and 0 for right, and TargetHashCode is 0 when there is
    /// no target. The missile takes on the current speed and turn rate of the plane.
    /// </summary>
    private void InternalFireMissile(Transform leftMissile, Transform rightMissile, UnitManager missileTarget) {
        if (LeftMissileReloaded || RightMissileReloaded) {
            LastMissileFireId++;
            this._missileFireData.WeaponId = MissileProperty.WeaponId;
            this._missileFireData.ClientTime = Time.realtimeSinceStartup;
            this._missileFireData.FireId = LastMissileFireId;
            this._missileFireData.TargetHashCode = missileTarget != null ? missileTarget.HashCode : (byte) 0;

            if (LeftMissileReloaded) {
                this._missileFireData.IsLeft = 1;

                MissileFire_Base(LastMissileFireId, UnitManager, MissileProperty, playerControl.speedControl.playerSpeed, playerControl.flyControl.currentRotateSpeed, leftMissile.position, transform.rotation, missileTarget, true);
                _leftMissileFireTime = Time.time;

                Messenger<ShakeType, string, bool>.Broadcast("MissileFireShakeCameraBegin", ShakeType.MissileFire, PlaneCode, true);
            }
            else {
                this._missileFireData.IsLeft = 0;

                MissileFire_Base(LastMissileFireId, UnitManager, MissileProperty, playerControl.speedControl.playerSpeed, playerControl.flyControl.currentRotateSpeed, rightMissile.position, transform.rotation, missileTarget, true);
                _rightMissileFireTime = Time.time;

                Messenger<ShakeType, string, bool>.Broadcast("MissileFireShakeCameraBegin", ShakeType.MissileFire, PlaneCode, false);
            }

            Game.CloudContainer.MsgBridge.MissileFire(_missileFireData);

            MissileProperty.Count--;

            ProfileMgr.WeaponProfile.ConsumeWeapon(WeaponType.Missile, MissileProperty.WeaponName, 1);

            if (Singleton<BattleEventsCollector>.Exist()) {
                Singleton<BattleEventsCollector>.Inst.ConsumeWeapon(MissileProperty.WeaponName, 1);
            }

            Messenger<string>.Broadcast("PlayerFireMissile", MissileProperty.WeaponName);

            if (MissileProperty.Count <= 0) {
                SwitchToFreeMissile();
                ProfileMgr.WeaponProfile.SwitchWeapon(WeaponType.Missile, WeaponPropertyCfgData.FreeMissile);
            }
        }
    }

    /// <summary>
    /// Only toggles objects whose state differs, avoiding redundant SetActive calls every frame.
    /// </summary>
    void SwithGunFire(bool enable) {
        if (_gunFire.gameObject.activeSelf != enable) {
            _gunFire.gameObject.SetActive(enable);
        }

        if (_gunFire2 != null && _gunFire2.gameObject.activeSelf != enable) {
            _gunFire2.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Keeps the current target while it is alive, within lock range and on screen; otherwise it
    /// takes the eligible unit nearest the screen center in pixels. The kept target is replaced
    /// only if it lies more than 300 pixels from center and at least three times as far as the best
    /// candidate. Example: kept at 450 px, candidate at 120 px gives 3.75, so it switches; kept at
    /// 250 px, it stays.
    /// </summary>
    private void ChangeGlobalTargetLikeLocker() {
        UnitManager bestTarget = null;
        float lockDisSqrRunTime = _missileLockDisSqr;

        if (BattleContext.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG) {
            var campFlagController = MonoSingleton<Photon.BattlefieldMgr>.Inst.GameController as InfiniteBattleCampFlagController;
            if (campFlagController.HavLockRngAdd() && campFlagController.IsCampAAMissileAlive(InfiniteBattleCamp)) {
                // In camp-flag battles the lock range is extended by a configured fraction while
                // the bonus applies and the camp's anti-air missile is alive, then squared to
                // match the comparisons below.
                lockDisSqrRunTime = Mathf.Pow(MissileProperty.LockDistance * (1+CfgDataCollection.GetMiscCfgData().InfiniteBattleBattleBufLockDistanceAdd)  ,2);
            }
        }

        if (MissileGlobalTarget != null && MissileGlobalTarget.Action.IsAlive) {
            var playerPos = MissileGlobalTarget.Keeper.Model.position;
            if (Vector3.SqrMagnitude(playerPos - _keeper.Model.position) <= lockDisSqrRunTime &&
                Utils.IsObjInCameraView(playerPos, CameraManager.Inst.CurrentCamera)) {
                bestTarget = MissileGlobalTarget;
            }
        }

        var cam = CameraManager.Inst.CurrentCamera;
        var center = cam.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0));

        var otherUnits = BattlefieldUnitsMgr.Inst.GetOtherUnits();
        float bestSqrDis = float.MaxValue;
        UnitManager nextGlobalTarget = null;

        foreach (var unitManager in otherUnits) {
            if (unitManager == null) {
                continue;
            }
            if (BattlefieldUnitsMgr.IsPlayerCareTarget(this.UnitManager, unitManager)) {
                var unitPos = unitManager.Keeper.Model.position;
                if (Vector3.SqrMagnitude(unitPos - _keeper.Model.position) <= lockDisSqrRunTime &&
                    Utils.IsObjInCameraView(unitPos, CameraManager.Inst.CurrentCamera)) {
                    // Despite its name, bestSqrDis holds a plain pixel distance on screen.
                    var dis = Vector2.Distance(cam.WorldToScreenPoint(unitPos), center);
                    if (dis < bestSqrDis) {
                        bestSqrDis = dis;
                        nextGlobalTarget = unitManager;
                    }
                }
            }
        }

        if (bestTarget == null) {
            bestTarget = nextGlobalTarget;
        }
        else {
            float disOfLessCenter = Vector2.Distance(cam.WorldToScreenPoint(bestTarget.Keeper.Model.position), center);
            if (disOfLessCenter > 300) {
                // A candidate at exactly the center switches at once; with no candidate,
                // bestSqrDis stays at float.MaxValue, the ratio is near zero and the kept target
                // remains.
                if (bestSqrDis <= 0 || disOfLessCenter / bestSqrDis >= 3f) {
                    bestTarget = nextGlobalTarget;
                }
            }
        }

        MissileGlobalTarget = bestTarget;
    }

    /// <summary>
    /// The cost is reduced by MotionConsumeReduce as a fraction, and energy must strictly exceed
    /// it; on success it is deducted. Example: cost 30 with 0.2 reduction needs more than 24
    /// energy.
    /// </summary>
    public bool CanDoSpecialMove(float needEnergy) {
        needEnergy -= needEnergy * PlaneProperty.MotionConsumeReduce;

        if (NowEnergy > needEnergy) {
            NowEnergy -= needEnergy;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same test as CanDoSpecialMove without deducting energy.
    /// </summary>
    public bool IsEnoughEnergyForSpecialMove(float needEnergy) {
        needEnergy -= needEnergy * PlaneProperty.MotionConsumeReduce;
        return NowEnergy > needEnergy;
    }

    private void AutoChangeTarget() {
        ChangeGlobalTargetLikeLocker();
    }

    /// <summary>
    /// No regeneration during aerobatics or speed-up. The base rate is scaled by one plus the
    /// summed attribute bonuses and capped at the maximum. Example: 10 per second with a 0.5 bonus
    /// over a 0.02 second frame adds 0.3. TotalRecoverEnergy accumulates only the amount actually
    /// gained.
    /// </summary>
    void EnergyRecover() {
        if (playerControl.IsAerobatic || speedControl.isSpeedUp) {
            return;
        }

        if (NowEnergy < PlaneProperty.MaxEnergy) {
            float recoverPerSec = PlaneProperty.EnergyAddPerSec;
            float attrRecoverRate = 0;

            if (IsSpecialAttrActive(PlaneAttrType.Att13)) {
                attrRecoverRate += PlaneProperty.HighArmor_EnergyRec;
            }

            if (IsSpecialAttrActive(PlaneAttrType.Att10)) {
                attrRecoverRate += PlaneProperty.LowEnergy_EnergyRec;
            }

            var newValue = recoverPerSec * (1 + attrRecoverRate) * Time.deltaTime;

            if (NowEnergy + newValue > PlaneProperty.MaxEnergy) {
                newValue = PlaneProperty.MaxEnergy - NowEnergy;
                NowEnergy = PlaneProperty.MaxEnergy;
            }
            else
                NowEnergy += newValue;

            TotalRecoverEnergy += newValue;
        }
    }

    /// <summary>
    /// Regenerates HP per second only when a positive rate is configured, clamped at TotalHP.
    /// </summary>
    void ArmorRecover() {
        if (PlaneProperty.ArmorRecoverPerSec > 0 && HP < PlaneProperty.TotalHP)
        {
            HP += PlaneProperty.ArmorRecoverPerSec * Time.deltaTime;
            if ((float) HP > PlaneProperty.TotalHP)
                HP = PlaneProperty.TotalHP;
        }
    }

    /// <summary>
    /// Plane characters are revived and reapplied before the base revive; energy is refilled, the
    /// previous missile target dropped, and the execute order restarted.
    /// </summary>
    public override void Revive() {
        if (BattleContext.IsOnlineGame() == false && PlaneCharManager != null) {
            PlaneCharManager.OnRevive();
            AffectPlaneChar();
        }

        base.Revive();

        NowEnergy = PlaneProperty.MaxEnergy;

        MissileGlobalTarget = null;

        ExeOrder.StartOfExecuteOrder();
    }

    /// <summary>
    /// Clears cannon heat, trigger and reload timers so the next life starts ready, resets speed
    /// state, and stops lingering effect particles and the debuff sound.
    /// </summary>
    public override void Die() {
        base.Die();

        _cannonLeftTime = CannonProperty.HotTime;
        _cannonColdTime = 0;
        _isCannonColing = false;
        _isCannonButtonHoldOn = false;

        _leftMissileFireTime = -1000;
        _rightMissileFireTime = -1000;
        _leftBombFireTime = -1000;
        _rightBombFireTime = -1000;

        if (speedControl != null) {
            speedControl.ResetSpeedStatus();
        }

        StopAllParticleUnit();
    }

    #region
    /// <summary>
    /// Enemy counts by horizontal distance band, rebuilt every frame by CheckOthersForScope.
    /// </summary>
    public int EnemyCntDis600 { get; private set; } = 0;
    public int EnemyCntDis60021600 { get; private set; } = 0;
    public int EnemyCntDis100021600 { get; private set; } = 0;
    public int EnemyCntDisIn1600 { get; private set; } = 0;
    public int EnemyCntDis022000 { get; private set; } = 0;

    /// <summary>
    /// In the two infinite-battle modes, teams are compared by InfiniteBattleCamp; otherwise by
    /// Camp.
    /// </summary>
    private bool IsTeammate(UnitManager unitManager) {
        if (BattleContext.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG ||
            BattleContext.GameMode == GameMode.InfiniteRevivalMode) {
            return InfiniteBattleCamp == unitManager.InfiniteBattleCamp;
        }

        return this.Camp == unitManager.Camp;
    }

    /// <summary>
    /// Counts active, non-team players, planes, camps and UFOs by horizontal distance (height is
    /// ignored) against squared thresholds. The bands overlap, and their bounds are strict, so a
    /// unit at exactly 600 falls in neither the under-600 band nor the 600-1600 band.
    /// </summary>
    public void CheckOthersForScope() {
        EnemyCntDis600 = 0;
        EnemyCntDis60021600 = 0;
        EnemyCntDis100021600 = 0;
        EnemyCntDis022000 = 0;
        EnemyCntDisIn1600 = 0;

        foreach (var otherUnit in MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits()) {
            var uType = otherUnit.SpecificType;
            bool unitAlive = otherUnit.gameObject.activeInHierarchy;

            if (unitAlive)
                if (uType == SpecificType.Player || uType == SpecificType.Plane || uType == SpecificType.Camp ||
                    uType == SpecificType.UFO) {
                    var delta = otherUnit.transform.position - transform.position;
                    delta.y = 0;
                    float deltaDisSqr = delta.sqrMagnitude;

                    if (!IsTeammate(otherUnit)) {
                        if (deltaDisSqr < 600 * 600) {
                            this.EnemyCntDis600++;
                        }

                        if (deltaDisSqr < 2000 * 2000) {
                            this.EnemyCntDis022000++;
                        }
                    
                        if (deltaDisSqr > 600 * 600 && deltaDisSqr < 1600 * 1600) {
                            this.EnemyCntDis60021600++;
                        }

                        if (deltaDisSqr > 1000 * 1000 && deltaDisSqr < 1600 * 1600) {
                            this.EnemyCntDis100021600++;
                        }

                        if (deltaDisSqr < 1600 * 1600) {
                            this.EnemyCntDisIn1600++;
                        }
                    }
                }
        }
    }

    /// <summary>
    /// True if any entry of the missile-lock dictionary holds this plane's HashCode as its value.
    /// </summary>
    public bool LockedByOtherMissile() {
        foreach (var kv in BattleContext.MissileLockedPlayerDict) {
            if (kv.Value == HashCode) {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region

    /// <summary>
    /// Sound handle for the laser debuff loop; 0 is used once the loop has ended.
    /// </summary>
    private int _laserDeBuffSoundId = 0;

    private void StopAllParticleUnit() {
        UnitsAudioHelper.StopClip(_laserDeBuffSoundId);

        electroGunBuffUnit?.StopAndRecycle();
        electroGunBuffUnit = null;

        laserDeBuffUnit?.StopAndRecycle();
        laserDeBuffUnit = null;

        hurtByCloudBombUnit?.StopAndRecycle();
        hurtByCloudBombUnit = null;
    }

    private WorldParticleUnit electroGunBuffUnit;

    /// <summary>
    /// Releasing the cannon closes any active burst; the previous effect is recycled before a new
    /// one is played and parented to the plane, so it follows it.
    /// </summary>
    public void OnAttackedByElectroGun() {
        CannonPress(false);

        electroGunBuffUnit?.StopAndRecycle();
        electroGunBuffUnit = WorldParticleUnitMgr.Play("击中后武器瘫痪期间", transform.position);
        electroGunBuffUnit?.transform.SetParent(transform);
    }

    private WorldParticleUnit laserDeBuffUnit;

    /// <summary>
    /// The previous sound is stopped before starting the new one, so repeated hits never stack
    /// loops; the speed debuff starts after the effects.
    /// </summary>
    public void  OnAttackedByLaser() {
        UnitsAudioHelper.StopClip(_laserDeBuffSoundId);
        _laserDeBuffSoundId = UnitsAudioHelper.PlayClip("PlaneLowSpeedBuff", transform);

        laserDeBuffUnit?.StopAndRecycle();
        laserDeBuffUnit = WorldParticleUnitMgr.Play("击中后敏捷降低期间", transform.position);
        laserDeBuffUnit?.transform.SetParent(transform);

        speedControl?.OnLaserDeBuffStart();
    }

    /// <summary>
    /// Ends the laser debuff: stops its sound, restores speed handling and recycles the effect.
    /// </summary>
    public void OnLaserDeBuffEnd() {
        UnitsAudioHelper.StopClip(_laserDeBuffSoundId);
        _laserDeBuffSoundId = 0;

        speedControl?.OnLaserDeBuffEnd();
        
        laserDeBuffUnit?.StopAndRecycle();
        laserDeBuffUnit = null;
    }

    private WorldParticleUnit hurtByCloudBombUnit;

    /// <summary>
    /// true starts the effect, replacing any running instance; false stops and clears it.
    /// </summary>
    public void OnHurtByCloudBomb(bool active) {
        if (active) {
            hurtByCloudBombUnit?.StopAndRecycle();
            hurtByCloudBombUnit = WorldParticleUnitMgr.Play("在云爆弹烟内持续受伤", transform.position);
            hurtByCloudBombUnit?.transform.SetParent(transform);
        }
        else {
            hurtByCloudBombUnit?.StopAndRecycle();
            hurtByCloudBombUnit = null;
        }
    }
    #endregion
}
