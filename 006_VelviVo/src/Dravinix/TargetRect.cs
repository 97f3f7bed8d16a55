/*
 * Drives a screen-space target frame that follows one battlefield unit. InitTarget picks which
 * frame variant, name, score, rank and health widgets to show from the unit's type, camp and the
 * game mode. UpdateTargetRect is then called each frame to project the unit's model onto the UI
 * and refresh health, rank and network icons. A hidden frame is parked at InvisiablePos instead of
 * being deactivated. Health is drawn either as one bar tinted along BloodColors or as several
 * split bars sharing TotalHp. Locking, Locked and UnLock drive the LockRectMove found in the
 * chosen frame, so InitTarget must run before them and before any update.
 */
using Dravinix.Base.EF5;
using Photon;
using DG.Tweening;
namespace Dravinix
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class TargetRect : MonoBehaviour
    {
        /// <summary>
        /// Far below any screen area; frames are hidden by moving them here while their GameObject
        /// stays active, so the next update can simply place them again.
        /// </summary>
        public static Vector3 InvisiablePos = new Vector3(0, -200000, 0);

        /// <summary>
        /// Camp values cached in InitTarget; SetBloodStyle passes both to IsTeammate each time a
        /// bar is drawn, to choose between the gradient and OpponentColor.
        /// </summary>
        private Camp _camp;
        private int _infiniteBattleCamp;
        /// <summary>
        /// Lock animation inside the frame variant chosen by InitTarget. It is null when that
        /// variant has none, as for most friendly units, and then Locking, Locked and UnLock do
        /// nothing.
        /// </summary>
        [SerializeField][InspectorReadOnly] public LockRectMove _lockRectMove;
        /// <summary>
        /// Model transform of the unit's keeper; when null, UpdateTargetRect parks the frame and
        /// returns false.
        /// </summary>
        private Transform _targetTransform;
        /// <summary>
        /// When false, UpdateTargetRect parks the frame and skips network updates; InitTarget
        /// resets it to true.
        /// </summary>
        private bool _visiable = true;

        public Image NetworkState;
        public Image AliasBgImg;
        public Text AliasText;
        public Text RankNumText;
        public Image MeKillerImg;
        public Text LeftPlaneTxt;

        public GameObject BoldLayout;
        public Image BloodBar;
        public Image BloodBarBKG;
		
        public Text ShieldStateTxt;
        public Image ShieldStateBar;
        public Image ShieldStateBKG;

        public GameObject ScoreObj;
        public Image ScoreSprite;
        public Text ScoreText;

        public GameObject RankIconObj;

        /// <summary>
        /// Frame variants. For each unit type and side, InitTarget turns on one of them and turns
        /// the others off.
        /// </summary>
        public GameObject RectBattery;
        public GameObject RectBoss;
        public GameObject RectFriend;
        public GameObject RectNormal;
        public GameObject TriangleTarget;
        public GameObject RectBoatEnemy;
        public GameObject RectBoatFriend;
        public GameObject RectBoatWeaponEnemy;
        public GameObject RectBoatWeaponFriend;

        private UnitManager _unitManager;
        /// <summary>
        /// Tinted with the enemy camp colour in camp-flag mode by SetInfiniteBattleInfo.
        /// </summary>
        public Image[] TagIconImgs;
        public Image[] TagIcon_batteryImgs;

        /// <summary>
        /// Health gradient from empty to full. SetBlood spreads progress 0..1 evenly across these
        /// entries, so three colours give red at 0, yellow at 0.5 and green at 1.
        /// </summary>
        public Color[] BloodColors = new Color[] { Color.red, Color.yellow, Color.green };
        public Color OpponentColor = new Color(1, 100 * UIDataUtils.CX, 0, 1);
        /// <summary>
        /// Local positions for BoldLayout. InitTarget applies the default to every unit and moves
        /// the layout lower only for AIBoss.
        /// </summary>
        private static readonly Vector3 BloodBarPosDefault = new Vector3(0f, -55f, 0f);
        private static readonly Vector3 BloodBarPosBoss = new Vector3(0f, -73f, 0f);
        private static readonly Vector3 AliasTextPosDefault = new Vector3(0f, 68f, 0f);
        /// <summary>
        /// Camera distance at which UpdateTargetRectInFleetStrikeMode switches between a ship's own
        /// frame and the frames of units attached to it.
        /// </summary>
        static float boatSwitchDistance = 4000;

        public GameObject RepairObj;
        /// <summary>
        /// Name background colours used in fleet strike, chosen by whether the unit's camp is on
        /// the player's team.
        /// </summary>
        public Color TeammateBgAliasColor;
        public Color OppoBgAliasColor;

        [Header("分离血条")]
        public GameObject SplitBloodParent;
        public Image[] SplitBloodBar; //分离的血条
        /// <summary>
        /// Full hit points read in InitTarget; SetBlood divides them among the SplitBloodBar
        /// entries.
        /// </summary>
        private float TotalHp;
        /// <summary>
        /// Cached in InitTarget; selects the fleet-strike branches for frames, scores, bars and
        /// per-frame placement.
        /// </summary>
        private bool _isFleetStrikeMode;
        /// <summary>
        /// 父单位, 比如挂载在母舰对空上的机枪导弹
        /// </summary>
        private UnitManager _parentUnitManager;
        /// <summary>
        /// 目标信息偏移
        /// </summary>        
        private Vector3 _targetKeeperModelVector3Offset;

        /// <summary>
        /// 网络状态组件
        /// </summary>
        private PlayerAgent _playerAgent;
        /// <summary>
        /// Latched when the player agent reports extrapolation and held for at least
        /// PeakFlagDuration seconds of _peakDuration before being sampled again, so a short spike
        /// keeps the slow icon up.
        /// </summary>
        private bool _hasPeak;
        private float _peakDuration;
        /// <summary>
        /// Network icon sprites, loaded on first use by UpdateNetworkState and reused afterwards.
        /// </summary>
        private Sprite _disconnectSprite;
        private Sprite _slowSprite;
        private Sprite _normalSprite;
        /// <summary>
        /// Layout on the name background. It is disabled while InitTarget rewrites the name widgets
        /// and enabled again at the end.
        /// </summary>
        private ButtonLayoutGroup nameLayOut;

        /// <summary>
        /// 初始化瞄准框
        /// </summary>
        /// <param name="unitManager"></param>
        public void InitTarget(UnitManager unitManager)
        {
            // Read once per init; UpdateTargetRect relies on this cached value rather than
            // checking the mode each frame.
            _isFleetStrikeMode = GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode);
            nameLayOut=AliasBgImg.GetComponent<ButtonLayoutGroup>();
            if (nameLayOut!=null)
            {
                nameLayOut.enabled=false;
            }
            _unitManager = unitManager;
            //因为unitManager可能不是这个实体的父节点, 将子节点层层向上查找, 在游戏运行期间就没有移动过变量了
            if (_unitManager.ParentHashCode > 0)
            {
                // The parent is looked up once here and kept for GetScoreValue and the
                // fleet-strike bar choice.
                _parentUnitManager = BattleContext.GetUnitManager(_unitManager.ParentHashCode);
            }
            else
            {
                _parentUnitManager = null;
            }
            this.transform.localScale = Vector3.one;
            // A null Keeper leaves the target transform null, and the zero-offset branch below
            // handles the offset.
            _targetTransform = unitManager.Keeper?.Model;
            // AirBase facility keepers supply their own offset, which UpdateTargetRect adds to the
            // model position before projecting; all other units use the model position as it is.
            if (unitManager.Keeper != null)
            {
                if (unitManager.Keeper is AirBaseFacilityHierarchyKeeper airBaseFacilityHierarchyKeeper)
                {
                    _targetKeeperModelVector3Offset = airBaseFacilityHierarchyKeeper.TargetRectOffset;
                }
                else
                {
                    _targetKeeperModelVector3Offset = Vector3.zero;
                }
            }
            else
            {
                _targetKeeperModelVector3Offset = Vector3.zero;
            }
            // Camps must be cached before the teammate test below and before
            // SetInfiniteBattleInfo, which reads _infiniteBattleCamp and _unitManager from fields
            // rather than from its parameters.
            _camp = unitManager.Camp;
            _infiniteBattleCamp = unitManager.InfiniteBattleCamp;
            _visiable = true;
            SpecificType unitType = unitManager.SpecificType;
            // This alias is provisional. The branch after the frame choice overwrites it for most
            // unit types and keeps it only for jets, bosses and unknown units outside the mode
            // cases listed there.
            SetAlias(unitManager.Action.UnitAlias);

            SetInfiniteBattleInfo(_infiniteBattleCamp, (byte)unitManager.Action.LifeCount, unitType);
            // Resets the shield, battery and repair widgets and the default bar position, so every
            // branch below starts from them.
            ShieldStateBKG.gameObject.SetActive(false);
            RectBattery.SetActive(false);
            BoldLayout.transform.localPosition = BloodBarPosDefault;
            RepairObj.SetActive(false);
            
            // rect ends up as the frame variant whose child LockRectMove animates locking.
            // Branches that leave it null give the unit no lock animation.
            GameObject rect = null;
            _lockRectMove = null;
            
            // Side is decided once here; later teammate checks in SetBloodStyle repeat the test
            // with the cached camps.
            bool isTeammate = MonoSingleton<BattlefieldUnitsMgr>.Inst.IsTeammate(_camp, _infiniteBattleCamp);
            // Enemy bosses get the boss frame and rank icon; a boss on the local team gets the
            // friendly frame and no lock rect.
            if (unitType == SpecificType.AIBoss)
            {
                RectBoatEnemy.SetActive(false);
                RectBoatFriend.SetActive(false);
                RectBoatWeaponEnemy.SetActive(false);
                RectBoatWeaponFriend.SetActive(false);

                if (isTeammate)
                {
                    RankIconObj.SetActive(false);
                    RectBoss.SetActive(false);
                    RectNormal.SetActive(false);
                    RectFriend.SetActive(true);
                }
                else
                {
                    RankIconObj.SetActive(true);
                    RectBoss.SetActive(true);
                    RectNormal.SetActive(false);
                    RectFriend.SetActive(false);
                    rect = RectBoss; // 表示根据_lockRectMove的改变而改变的矩形框
                }

                BoldLayout.transform.localPosition = BloodBarPosBoss;
            }
            else if (unitType == SpecificType.SubmitAircraftStrong || unitType == SpecificType.SubmitAircraftNormal)
            {
                RectBoatEnemy.SetActive(false);
                RectBoatFriend.SetActive(false);
                // In fleet strike, an enemy submit aircraft shows the weapon frame, but its lock
                // child is hidden and rect stays null, so it never animates a lock.
                if (_isFleetStrikeMode)
                {
                    RectBattery.SetActive(false);
                    if (isTeammate)
                    {
                        RectBoatWeaponFriend.SetActive(true);
                        RectBoatWeaponEnemy.SetActive(false);
                    }
                    else
                    {
                        RectBoatWeaponEnemy.SetActive(true);
                        RectBoatWeaponFriend.SetActive(false);
                        LockRectMove lockRectMove = RectBoatWeaponEnemy.GetComponentInChildren<LockRectMove>();
                        if (lockRectMove)
                        {
                            lockRectMove.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    RectBoatWeaponFriend.SetActive(false);
                    RectBoatWeaponEnemy.SetActive(false);
                    RectBattery.SetActive(true);
                    rect = RectBattery; // 表示根据_lockRectMove的改变而改变的矩形框
                }
                
                RankIconObj.SetActive(false);
                RectBoss.SetActive(false);
                RectNormal.SetActive(false);
                RectFriend.SetActive(false);
            }
            else if (unitType == SpecificType.NavalTowerBaseAD)
            {
                RectBoatEnemy.SetActive(false);
                RectBoatFriend.SetActive(false);
                RectBoatWeaponFriend.SetActive(false);
                RectBoatWeaponEnemy.SetActive(false);
                RectBattery.SetActive(true);
                rect = RectBattery; // 表示根据_lockRectMove的改变而改变的矩形框
                RankIconObj.SetActive(false);
                RectBoss.SetActive(false);
                RectNormal.SetActive(false);
                RectFriend.SetActive(false);
            }
            else if (BattleContext.IsShip(unitType))
            {
                RectBoatFriend.SetActive(isTeammate);
                RectBoatEnemy.SetActive(!isTeammate);
                RectBoatWeaponEnemy.SetActive(false);
                RectBoatWeaponFriend.SetActive(false);

                RankIconObj.SetActive(false);
                RectBattery.SetActive(false);
                RectBoss.SetActive(false);
                RectNormal.SetActive(false);
                RectFriend.SetActive(false);
            }
            else if (unitType == SpecificType.AsmMissile)
            {
                RectBoatEnemy.SetActive(false);
                RectBoatFriend.SetActive(false);
                RectBoatWeaponEnemy.SetActive(!isTeammate);
                RectBoatWeaponFriend.SetActive(isTeammate);
                if (!isTeammate)
                {
                    rect = RectBoatWeaponEnemy;
                }

                RankIconObj.SetActive(false);
                RectBattery.SetActive(false);
                RectBoss.SetActive(false);
                RectNormal.SetActive(false);
                RectFriend.SetActive(false);
            }
            else if (unitType == SpecificType.AirbaseFacility)
            {
                var airbaseFacilityAgent = MonoSingleton<BattlefieldMgr>.Inst.GetUnit(unitManager.HashCode) as AirBaseFacilityAgent;
                if (airbaseFacilityAgent != null)
                {
                    if (CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility((int)airbaseFacilityAgent.FacilityType))
                    {
                        //防御设施 枪械
                        rect = RectBoatWeaponEnemy;
                        RectBoatWeaponEnemy.SetActive(true);
                        RectBattery.SetActive(false);
                    }
                    else
                    {
                        RectBoatWeaponEnemy.SetActive(false);
                        RectBattery.SetActive(true);
                        rect = (int)airbaseFacilityAgent.FacilityType == 10101 ? RectBattery : null;
                    }
                }
                else
                {
                    rect = RectBoatWeaponEnemy;
                    RectBoatWeaponEnemy.SetActive(true);
                    RectBattery.SetActive(false);
                }
                RectBoatEnemy.SetActive(false);
                RectBoatFriend.SetActive(false);
                RectBoatWeaponFriend.SetActive(false);
                RankIconObj.SetActive(false);
                RectBoss.SetActive(false);
                RectNormal.SetActive(false);
                RectFriend.SetActive(false);
            }
            else
            {
                RectBoatEnemy.SetActive(false);
                RectBoatFriend.SetActive(false);
                RectBoatWeaponEnemy.SetActive(false);
                RectBoatWeaponFriend.SetActive(false);
                RankIconObj.SetActive(false);

                if (!isTeammate)
                {
                    RectBoss.SetActive(false);
                    RectNormal.SetActive(true);
                    RectFriend.SetActive(false);
                    
                    rect = RectNormal; // 表示根据_lockRectMove的改变而改变的矩形框
                }
                else
                {
                    RectBoss.SetActive(false);
                    RectNormal.SetActive(false);
                    RectFriend.SetActive(true);
                }
            }

            if (rect != null)
            {
                // The true argument also finds inactive children. This matters because the lock
                // object may already be hidden, as in the fleet-strike submit-aircraft case or
                // after UnLock.
                rect.SetActive(true);
                _lockRectMove = rect.GetComponentInChildren<LockRectMove>(true);
            }

            GameMode mode = MonoSingletonAC<GameRoomMgr>.Inst.GameMode;

            // The icon starts hidden. A PlayerAgent is looked up only in online games, and the
            // cast yields null for non-player units, which makes UpdateNetworkState keep the icon
            // hidden for them.
            NetworkState.gameObject.SetActive(false);
            if (!BattleContext.IsOnlineGame())
            {
                NetworkState.gameObject.SetActive(false);
            }
            else
            {
                _playerAgent = MonoSingleton<BattlefieldMgr>.Inst.GetUnit(unitManager.HashCode) as PlayerAgent;
            }

            if (unitType == SpecificType.AircraftJet || unitType == SpecificType.AIBoss || unitType == SpecificType.Unknown)
            {
                // Only these two modes rename aircraft; in camp-flag mode only NPC-flagged units
                // get the wingman label.
                switch (mode)
                {
                    case GameMode.SingleMission: SetAlias(global::LanguageManager.GetValue("EnemyPlane")); break;
                    case GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG:
                        if (unitManager.UnitFlag == (int)InfiniteBattleAircraftFlag.NPC) SetAlias(global::LanguageManager.GetValue("Wingman"));
                        break; //战斗僚机
                }
            }
            else if (unitType == SpecificType.Missile)//武器归属飞机的名称
            {
                SetAlias(global::LanguageManager.GetValue("Pilotless"));
            }
            else
            {
                // Remaining types: airbase facilities get a name by facility category, and
                // everything else has its name cleared.
                var airbaseFacilityAgent = MonoSingleton<BattlefieldMgr>.Inst.GetUnit(unitManager.HashCode) as AirBaseFacilityAgent;
                if (airbaseFacilityAgent != null)
                {
                    SetAlias(airbaseFacilityAgent);
                }
                else
                {
                    SetAlias(string.Empty);
                }
            }

            AliasText.transform.localPosition = AliasTextPosDefault;

            // Camp-flag mode always shows a score badge, 1 point for NPCs and 2 for players. Fleet
            // strike shows the configured value from GetScoreValue and hides the badge when that
            // value is 0.
            if (mode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
            {
                ScoreObj.SetActive(true);
                ScoreSprite.sprite = Loader.SpriteLoader(unitManager.UnitFlag == (int)InfiniteBattleAircraftFlag.NPC ? "Icon_NPC" : "Icon_Player");
                ScoreSprite.SetNativeSize();
                ScoreText.text = unitManager.UnitFlag == (int)InfiniteBattleAircraftFlag.NPC ? "1" : "2";
            }
            else if (_isFleetStrikeMode)
            {
                int scoreValue = GetScoreValue(_unitManager);
                if (scoreValue > 0)
                {
                    ScoreObj.SetActive(true);
                    ScoreSprite.sprite = Loader.SpriteLoader("Icon_Ships");
                    ScoreSprite.SetNativeSize();
                    ScoreText.text = scoreValue.ToString();
                }
                else
                {
                    ScoreObj.SetActive(false);
                }
            }
            else
            {
                ScoreObj.SetActive(false);
            }
            // Extra marker for units that BattleManager flags as targets.
            bool isTarget = BattleManager.IsFlagTarget(unitManager);
            TriangleTarget.SetActive(isTarget);
            // Bar visibility is decided after the frame, and SetBlood at the end fills only bars
            // whose parents are active.
            if (unitType == SpecificType.Unknown && unitManager.UnitType == UnitType.AIPlane)
            {
                BloodBarBKG.gameObject.SetActive(true);
                SplitBloodParent.SetActive(false);
            }
            else if (unitType == SpecificType.AirbaseFacility)
            {
                var airBaseFacilityAction = unitManager.Action as AirBaseFacilityAction;
                if (airBaseFacilityAction != null)
                {
                    this.BloodBarBKG.gameObject.SetActive(GetAirBaseFacilityActionBloodState(airBaseFacilityAction));
                }
                else if (unitManager.Action is AAMissileAction || unitManager.Action is AAGunAction)
                {
                    this.BloodBarBKG.gameObject.SetActive(true);//防空炮和导弹默认显示血条
                }
                else
                {
                    this.BloodBarBKG.gameObject.SetActive(false);
                }
                SplitBloodParent.SetActive(false);
            }
            else if (_isFleetStrikeMode)
            {
                // In fleet strike, ships and submit aircraft have no bar. A ship-launched missile
                // shows the single bar, but shows the split bars instead when its parent is a
                // strong carrier, and shows neither when it has no parent.
                if (BattleContext.IsShip(unitType) || unitType == SpecificType.SubmitAircraftNormal || unitType == SpecificType.SubmitAircraftStrong)
                {
                    BloodBarBKG.gameObject.SetActive(false);
                    SplitBloodParent.SetActive(false);
                }
                else if (_unitManager.SpecificType == SpecificType.AsmMissile)
                {
                    BloodBarBKG.gameObject.SetActive(_parentUnitManager && _parentUnitManager.SpecificType != SpecificType.AircraftCarrierStrong);
                    SplitBloodParent.SetActive(_parentUnitManager && _parentUnitManager.SpecificType == SpecificType.AircraftCarrierStrong);
                }
                else
                {
                    BloodBarBKG.gameObject.SetActive(true);
                    SplitBloodParent.SetActive(false);
                }
            }
            else
            {
                BloodBarBKG.gameObject.SetActive(true);
                SplitBloodParent.SetActive(false);
            }

            // TotalHp must be set before SetBlood so the split bars can use it; UnLock then hides
            // any lock animation the frame choice left active.
            this.TotalHp = unitManager.Action.UnitProperty.TotalHP;
            SetBlood(unitManager.Action.GetHpProgress());
            UnLock();
            if (nameLayOut!=null)
            {
                nameLayOut.enabled=true;
            }
        }

        /// <summary>
        /// Runs only under the airbase game controller. A unit with its own shield action shows
        /// charge progress: NextShieldLeftTime 3 with Offset 10 fills 0.7 of the bar beside a
        /// countdown, and the bar is full once ShieldIng is set. Any other unit shows a full bar
        /// and the remaining time while the current shield covers it, and stays hidden when
        /// ShieldState is false.
        /// </summary>
        private void UpdateShieldState()
        {
            GameController.GameCtl_Airbase airbaseController = MonoSingleton<BattlefieldMgr>.Inst.GameController as GameController.GameCtl_Airbase;
            if (airbaseController == null)
            {
                return;
            }
            AirBaseShieldAction selfShieldAction = _unitManager.Action as AirBaseShieldAction;
            if (selfShieldAction != null)
            {
                if (selfShieldAction != null)
                {
                    this.ShieldStateBKG.gameObject.SetActive(true);
                    if (ShieldStateBKG.gameObject.activeSelf)
                    {
                        this.ShieldStateBar.fillAmount = selfShieldAction.ShieldIng ? 1.0f : 1.0f - (float)selfShieldAction.NextShieldLeftTime / (float)selfShieldAction.Offset;
                        this.ShieldStateTxt.text = selfShieldAction.ShieldIng
                            ? LanguageManager.GetValue("StoreEnergyCompleted")
                            : $"{LanguageManager.GetValue("EnergyStoringInProgress")}...{selfShieldAction.NextShieldLeftTime}";
                    }
                }
            }
            else
            {
                // The null-conditional with ?? false treats a missing current shield as not
                // covering this unit.
                if (airbaseController.CurShieldAction?.IsImpactTarget(_unitManager.HashCode) ?? false)
                {
                    this.ShieldStateBKG.gameObject.SetActive(airbaseController.ShieldState);
                    this.ShieldStateBar.fillAmount = 1.0f;
                    this.ShieldStateTxt.text = $"{LanguageManager.GetValue("ShieldInEffect")}...{airbaseController.CurShieldAction.CurShieldLeftTime}";
                }
                else
                {
                    this.ShieldStateBKG.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Offensive, hero and guide facilities always show a bar. The defensive and utility
        /// categories in the middle group show it only once damaged, that is with progress below 1.
        /// Supplementary, other, none and unlisted categories never show it.
        /// </summary>
        private bool GetAirBaseFacilityActionBloodState(AirBaseFacilityAction airBaseFacilityAction)
        {
            switch (AirbaseFacilityTypeUtils.GetFacilityCommonType(airBaseFacilityAction.FacilityType))
            {
                case AirbaseFacilityCommonType.TypeNone:
                    return false;
                case AirbaseFacilityCommonType.TypeFrontHero:
                case AirbaseFacilityCommonType.TypeFixedWing:
                case AirbaseFacilityCommonType.TypeOffenseDirectional:
                case AirbaseFacilityCommonType.TypeOffenseScopeAttack:
                case AirbaseFacilityCommonType.TypeOffenseTauntAoe:
                case AirbaseFacilityCommonType.TypeOffenseDirectionalScatter:
                case AirbaseFacilityCommonType.TypeOffenseMeteoritesAoe:
                case AirbaseFacilityCommonType.TypeOffenseLaser:
                case AirbaseFacilityCommonType.TypeOffensePersonalized:
                case AirbaseFacilityCommonType.TypeOffenseSwing:
                case AirbaseFacilityCommonType.TypeUnion:
                case AirbaseFacilityCommonType.TypeLockedFailure:
                case AirbaseFacilityCommonType.TypeGuide:
                    return true;
                case AirbaseFacilityCommonType.TypeDefenseBattleGun:
                case AirbaseFacilityCommonType.TypeDefenseTurret:
                case AirbaseFacilityCommonType.TypeDefenseLightning:
                case AirbaseFacilityCommonType.TypeDefenseFlame:
                case AirbaseFacilityCommonType.TypeOffenseEngineering:
                case AirbaseFacilityCommonType.TypeExile:
                case AirbaseFacilityCommonType.TypeArrestRopeSkill:
                    return airBaseFacilityAction.GetHpProgress() < 1.0f;
                case AirbaseFacilityCommonType.TypeSupplementary:
                case AirbaseFacilityCommonType.TypeOther:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Defence and support categories, plus TypeNone, get no label. Every other category shows
        /// its localized facility name, requested with 0 as the second argument.
        /// </summary>
        private void SetAlias(AirBaseFacilityAgent airBaseFacilityAgent)
        {
            switch (AirbaseFacilityTypeUtils.GetFacilityCommonType(airBaseFacilityAgent.FacilityType))
            {
                case AirbaseFacilityCommonType.TypeNone:
                    SetAlias(string.Empty);
                    break;
                case AirbaseFacilityCommonType.TypeDefenseBattleGun:
                case AirbaseFacilityCommonType.TypeDefenseTurret:
                case AirbaseFacilityCommonType.TypeDefenseLightning:
                case AirbaseFacilityCommonType.TypeDefenseFlame:
                case AirbaseFacilityCommonType.TypeOffenseEngineering:
                case AirbaseFacilityCommonType.TypeSupplementary:
                case AirbaseFacilityCommonType.TypeExile:
                case AirbaseFacilityCommonType.TypeArrestRopeSkill:
                case AirbaseFacilityCommonType.TypeOther:
                    SetAlias(string.Empty);
                    break;
                default:
                    SetAlias(LocalizeUtils.GetAirbaseFacilityName(airBaseFacilityAgent.FacilityType, 0));
                    break;
            }
        }

        /// <summary>
        /// Fleet-strike point value. A strong carrier gives AircraftScore, halved with integer
        /// division when its ship island reports IsHalfHp, so 25 becomes 12. A normal carrier gives
        /// DestroyerScore. A ship missile with a parent gives the value for its parent's class,
        /// halved by the missile's own IsHalfHp when the parent is a strong carrier. Anything else
        /// gives 0, which hides the badge.
        /// </summary>
        private int GetScoreValue(UnitManager unitManager)
        {
            if (unitManager.SpecificType == SpecificType.AircraftCarrierStrong)
            {
                int value = CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData().AircraftScore;
                // The half-HP test uses the unit returned by GetShipIsland, not the carrier
                // itself; if none is found, the full value is returned.
                UnitManager carrierManager = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetShipIsland(unitManager.HashCode);
                if (carrierManager && carrierManager.Action.IsHalfHp()) value /= 2;
                return value;
            }
            if (unitManager.SpecificType == SpecificType.AircraftCarrierNormal)
            {
                return CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData().DestroyerScore;
            }
            if (unitManager.SpecificType == SpecificType.AsmMissile && _parentUnitManager)
            {
                if (_parentUnitManager.SpecificType == SpecificType.AircraftCarrierStrong)
                {
                    int value = CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData().AircraftScore;
                    if (unitManager.Action.IsHalfHp()) value /= 2;
                    return value;
                }
                return CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData().DestroyerScore;
            }
            return 0;
        }
        
        /// <summary>
        /// 更新网络状态
        /// </summary>
        public void UpdateNetworkState()
        {
            if (_playerAgent!=null)
            {
                var hudPage = MonoSingletonAC<BattlefieldMsgNotifier>.Inst?.HUDPage;
                var networkState = hudPage?.NetworkState;
                // A missing notifier or HUD page yields null, which GetValueOrDefault turns into
                // 0, so the per-target icons stay in use.
                if (networkState.GetValueOrDefault() > 0)
                {
                    NetworkState.gameObject.SetActive(false);
                }
                else if (_playerAgent.IsInactive)
                {
                    NetworkState.gameObject.SetActive(true);
                    if (_disconnectSprite == null)
                    {
                        _disconnectSprite = Loader.SpriteLoader("Wiff_Disconnect");
                    }

                    NetworkState.sprite = _disconnectSprite;
                }
                else
                {
                    // Latch: once extrapolation is seen, the timer restarts, and IsExtrapolation
                    // is read again only after PeakFlagDuration is exceeded. The timer isn't reset
                    // on that re-read, so continued extrapolation is then checked every frame.
                    if (!_hasPeak)
                    {
                        _hasPeak = _playerAgent.IsExtrapolation;
                        if (_hasPeak)
                        {
                            _peakDuration = 0;
                        }
                    }
                    else
                    {
                        _peakDuration += Time.deltaTime;
                        if (_peakDuration > NetworkDisplayParams.PeakFlagDuration)
                        {
                            _hasPeak = _playerAgent.IsExtrapolation;
                        }
                    }
                    // Ping is checked even without a latched peak, so high latency alone shows the
                    // slow icon.
                    if (_hasPeak || global::Photon.Pun.PhotonNetwork.GetPing() > NetworkDisplayParams.WorsePing)
                    {
                        NetworkState.gameObject.SetActive(true);
                        if (_slowSprite == null)
                        {
                            _slowSprite = Loader.SpriteLoader("Wiff_Slow");
                        }

                        NetworkState.sprite = _slowSprite;
                    }
                    else
                    {
                        NetworkState.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                NetworkState.gameObject.SetActive(false);
            }
        }

        //是舰船且处在舰队合围模式
        void UpdateTargetRectInFleetStrikeMode(Vector3 screenPos)
            {
            // Units attached to a parent are shown only while the parent ship is within
            // boatSwitchDistance of the camera. A ship itself is shown only beyond that distance,
            // and any other unit stays visible. Strong carrier scores are refreshed here because
            // GetScoreValue halves them as HP drops.
            bool visibleTarget = true;
            if (_unitManager.ParentHashCode > 0)
            {
                UnitManager parentUnitManager = BattleContext.GetUnitManager(_unitManager.ParentHashCode);
                if (parentUnitManager != null)
                {
                    visibleTarget = Vector3.Distance(parentUnitManager.transform.position, MonoSingleton<CameraManager>.Inst.CurrentCamera.transform.position) < boatSwitchDistance;
                    if (visibleTarget && parentUnitManager.SpecificType == SpecificType.AircraftCarrierStrong)
                    {
                        // For attached units, the badge shows the parent carrier's score, not the
                        // unit's own.
                        ScoreText.text = GetScoreValue(parentUnitManager).ToString();
                    }
                }
            }
            else if (BattleContext.IsShip(_unitManager.SpecificType))
            {
                // Uses _targetTransform, which UpdateTargetRect has already checked for null
                // before calling here.
                visibleTarget = Vector3.Distance(_targetTransform.position, MonoSingleton<CameraManager>.Inst.CurrentCamera.transform.position) > boatSwitchDistance;
                if (visibleTarget && _unitManager.SpecificType == SpecificType.AircraftCarrierStrong)
                {
                    ScoreText.text = GetScoreValue(_unitManager).ToString();
                }
            }
            if (visibleTarget)
            {
                this.transform.localPosition = MonoSingleton<ScreenHelper>.Inst.ScreenToUISpace(screenPos);
                SetBlood(_unitManager.Action.GetHpProgress());
            }
            else
            {
                this.transform.position = InvisiablePos;
            }
        }

        /// <summary>
        /// Per-frame placement. Returns false only when the model, the unit or its life is gone,
        /// after parking the frame. Every other outcome, including hidden or off-camera frames,
        /// returns true.
        /// </summary>
        public bool UpdateTargetRect()
        {
            if ((_targetTransform == null) || (_unitManager == null) || (!_unitManager.Action.IsAlive))
            {
                this.transform.position = InvisiablePos;
                return false;
            }
            if (_visiable)
            {
                if ((MonoSingleton<CameraManager>.Inst.CurrentCamera != null) 
                    && (_targetTransform != null) 
                    && (_unitManager != null)
                    && (_unitManager.Action.IsAlive)
                )
                {
                    if ((MonoSingleton<CameraManager>.Inst.CurrentCamera))
                    {
                        // Projects the model position plus the keeper offset. z is the depth in
                        // front of the camera, so z of 0 or less means the point is behind the
                        // camera, and the frame is parked rather than placed from that projection.
                        Vector3 screenPos = MonoSingleton<CameraManager>.Inst.CurrentCamera.WorldToScreenPoint(_targetTransform.position + _targetKeeperModelVector3Offset);
                        if (screenPos.z > 0)
                        {
                            if (_isFleetStrikeMode)
                            {
                                UpdateTargetRectInFleetStrikeMode(screenPos);
                            }
                            else
                            {
                                // Outside fleet strike, the frame is placed and its health
                                // refreshed on every visible frame.
                                this.transform.localPosition = MonoSingleton<ScreenHelper>.Inst.ScreenToUISpace(screenPos);
                                SetBlood(_unitManager.Action.GetHpProgress());
                                // In single scuffle, the rank text and the killer mark are
                                // refreshed every frame, but only where SetInfiniteBattleInfo
                                // activated them.
                                if (MonoSingleton<BattlefieldMgr>.Inst.GameController is GameController.InfiniteBattleSingleScuffleController controller)
                                {
                                    if (RankNumText.gameObject.activeSelf)
                                    {
                                        RankNumText.text = "#" + controller.GetPlayerRank(_unitManager.HashCode);
                                    }
                                    if (MeKillerImg.gameObject.activeSelf)
                                    {
                                        MeKillerImg.enabled = _unitManager.HashCode == controller.MeKillerHashCode;
                                    }
                                }
                            }
                            //如果是空战实验室 飞机上的要显示, 动态改变血条的显示和隐藏
                            if ((BattleContext.GameMode == GameMode.AirbaseFacilityTestMode))
                            {
                                var airBaseFacilityAction = _unitManager.Action as AirBaseFacilityAction;
                                if (airBaseFacilityAction != null)
                                {
                                    this.BloodBarBKG.gameObject.SetActive(GetAirBaseFacilityActionBloodState(airBaseFacilityAction));
                                }
                                UpdateShieldState();
                            }
                        }
                        else
                        {
                            this.transform.position = InvisiablePos;
                        }
                    }
                    else
                    {
                        this.transform.position = InvisiablePos;
                    }
                }
                // Network icon updates run whenever _visiable is set, even when the camera check
                // above parked the frame.
                UpdateNetworkState();
            }
            else
            {
                this.transform.position = InvisiablePos;
            }
            return true;
        }

        /// <summary>
        /// Maps progress onto the BloodColors gradient. With three colours, 0.75 gives value 1.5
        /// and v 1, a half-way blend of yellow and green. 1.0 gives v 2, which has no next colour,
        /// so green is used. Values above 1 fall to the last colour, and negative ones keep the
        /// first.
        /// </summary>
        private void SetBlood(float progress)
        {
            float value = progress;
            value *= (BloodColors.Length - 1);
            int v = Mathf.FloorToInt(value);
            Color color = BloodColors[0];
            if ((v >= 0))
            {
                if ((v + 1 < BloodColors.Length))
                {
                    var f_value = value - v;
                    color = Color.Lerp(BloodColors[v], BloodColors[v + 1], f_value);
                }
                else
                {
                    if (v < BloodColors.Length)
                    {
                        color = BloodColors[v];
                    }
                    else
                    {
                        color = BloodColors[BloodColors.Length - 1];
                    }
                }
            }

            //进度条
            if (BloodBarBKG.gameObject.activeSelf)
            {
                SetBloodStyle(progress, BloodBar, color);
            }

            if (SplitBloodParent.activeSelf)
            {
                //分离的血条赋值
                int splitCount = SplitBloodBar.Length;
                // Each split bar covers an equal share of TotalHp and fills by the HP left inside
                // it. With TotalHp 300, three bars and progress 0.5, 150 HP remain, so bar 0 is
                // full, bar 1 is half full and bar 2 is empty.
                if (splitCount > 0)
                {
                    float total = TotalHp * progress; //总血量
                    float itemHp = TotalHp / splitCount;
                    for (int i = 0; i < SplitBloodBar.Length; i++)
                    {
                        float beginHp = i * itemHp; //当前血条开始的血量
                        float barProgress = Mathf.Clamp01((total - beginHp) / itemHp);
                        SetBloodStyle(barProgress, SplitBloodBar[i], color);
                    }
                }
            }
        }

        /// <summary>
        /// Width follows the right anchor, which is set to the clamped progress. Opponents always
        /// use OpponentColor and ignore the gradient; teammates take the gradient colour but keep
        /// the alpha already on the image.
        /// </summary>
        void SetBloodStyle(float progress, Image bar, Color c)
        {
            progress = Mathf.Clamp01(progress);
            bar.rectTransform.anchorMax = new Vector2(progress, 1);
            if (!MonoSingleton<BattlefieldUnitsMgr>.Inst.IsTeammate(_camp, _infiniteBattleCamp))
                bar.color = OpponentColor;
            else
            {
                c.a = bar.color.a;
                bar.color = c;
            }
        }

        /// <summary>
        /// 设置名字
        /// </summary>
        /// <param name="alias"></param>
        void SetAlias(string alias)
        {
            AliasText.text = alias;
        }

        /// <summary>
        /// Sets up life count, rank and the name background. Fleet strike hides life and rank and
        /// shows a team-coloured name background only for jets and unknown units. Modes other than
        /// camp and free scuffle, and submit aircraft, hide all three. In scuffle modes the life
        /// count is shown, rank is shown only in free scuffle, and the active controller fills the
        /// texts and colours.
        /// </summary>
        void SetInfiniteBattleInfo(int infiniteBattleCamp, byte lifeCount, SpecificType specificType)
        {
            GameMode gameMode = MonoSingletonAC<GameRoomMgr>.Inst.GameMode;
            // The killer mark is shown only in free scuffle; UpdateTargetRect then enables its
            // image each frame for the matching unit only.
            MeKillerImg.gameObject.SetActive(gameMode == GameMode.FreeScuffle);
            if (GameModeHelper.IsFleetStrikeMode(gameMode))
            {
                LeftPlaneTxt.gameObject.SetActive(false);
                RankNumText.gameObject.SetActive(false);
                AliasBgImg.enabled = specificType == SpecificType.Unknown || specificType == SpecificType.AircraftJet;
                if (AliasBgImg.enabled)
                {
                    if (BattleContext.IsPlayerTeammateInInfiniteBattle(infiniteBattleCamp))
                    {
                        AliasBgImg.color = TeammateBgAliasColor;
                    }
                    else
                    {
                        AliasBgImg.color = OppoBgAliasColor;
                    }
                }
                return;
            }

            // Submit aircraft are excluded even inside the scuffle modes.
            if (!(gameMode == GameMode.CampScuffle || gameMode == GameMode.FreeScuffle) || specificType == SpecificType.SubmitAircraftStrong || specificType == SpecificType.SubmitAircraftNormal)
            {
                LeftPlaneTxt.gameObject.SetActive(false);
                RankNumText.gameObject.SetActive(false);
                AliasBgImg.enabled = false;
                return;
            }

            if (!LeftPlaneTxt.gameObject.activeSelf)
            {
                LeftPlaneTxt.gameObject.SetActive(true);
            }

            if (!RankNumText.gameObject.activeSelf && gameMode == GameMode.FreeScuffle)
            {
                RankNumText.gameObject.SetActive(true);
            }

            // Colours come from the controller after GetClientCamp maps _infiniteBattleCamp. The
            // name background takes that camp's colour, and every tag icon takes the enemy camp's
            // colour.
            if (MonoSingleton<BattlefieldMgr>.Inst.GameController is GameController.InfiniteBattleCampFlagController campFlagController)
            {
                AliasBgImg.enabled = true;
                LeftPlaneTxt.text = "x" + lifeCount;
                RankNumText.text = "";
                int clientCamp = campFlagController.GetClientCamp(_infiniteBattleCamp);
                AliasBgImg.color = campFlagController.GetNameBgColor(clientCamp);
                Color32 enemyCampColor = campFlagController.GetEnemyCampColor(clientCamp);
                foreach (var tagBat in TagIconImgs)
                {
                    tagBat.color = enemyCampColor;
                }
            }
            else if (MonoSingleton<BattlefieldMgr>.Inst.GameController is GameController.InfiniteBattleSingleScuffleController singleScuffleController)
            {
                // Single scuffle shows the rank as '#' plus the controller's rank and hides the
                // name background.
                RankNumText.text = "#" + singleScuffleController.GetPlayerRank(_unitManager.HashCode);
                LeftPlaneTxt.text = "x" + lifeCount;
                AliasBgImg.enabled = false;
            }
        }
        /// <summary>
        /// 目标矩形紧缩
        /// </summary>
        public void Locking(float distance, float time)
        {
            // Shows the lock object and starts its movement with the given distance and duration;
            // does nothing when there is no lock rect.
            if (_lockRectMove!=null)
            {
                _lockRectMove.gameObject.SetActive(true);
                _lockRectMove.StartMove(distance, time);  
            }
        }

        /// <summary>
        /// 取消目标矩形紧缩动效
        /// </summary>
        public void UnLock()
        {
            if (_lockRectMove!=null)
            {
                _lockRectMove.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 锁定完成
        /// </summary>
        public void Locked()
        {
            // Keeps the lock object shown and plays the lock sound, and does so only when the
            // frame has a lock rect.
            if (_lockRectMove!=null)
            {
                _lockRectMove.gameObject.SetActive(true);
                UnitsAudioHelper.PlayUIClip("MissileLocked", false);
            }
        }

        /// <summary>
        /// 显示自动修复状态
        /// </summary>
        public void SetAutoRepair(AutoRepairState state)
        {
            this.RepairObj.SetActive(state == AutoRepairState.Working);
        }
        [InspectorButton]
        public void PlayHPSubAni()
        {
            // Pulses the bar background to 1.2 times its size over 0.5 s, then back to normal over
            // another 0.5 s, using DOTween.
            BloodBarBKG.transform.DOScale(Vector3.one * 1.2f, 0.5f).OnComplete(() =>
            {
                BloodBarBKG.transform.DOScale(Vector3.one, 0.5f);
            });
        }
    }
}
