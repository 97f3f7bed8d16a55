/*
 * Receives Photon battlefield events, keeps the client's list of networked units, and keeps game
 * time in step with the server. OnEvent lets through only codes in BattlefieldEvent and passes
 * them to onEvent. onEvent hands each payload to a handler by code and then forwards every
 * accepted event to the mode-specific GameController. Construct loads the terrain scene and
 * attaches that controller. Until it exists, UpdateBattlefieldInfo waits in a coroutine. Units are
 * created or re-initialised by hash code and registered in AllUnits, AllPlayers and OtherUnits.
 * Game time and ServerTimestamp are rebuilt from sync events, with the local tick count as a
 * fallback.
 */
using System;
using EF5 = Dravinix.Base.EF5;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using GameController;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using Dravinix.Base;
using Dravinix.Photon;
using Time = UnityEngine.Time;
using WeaponType = Dravinix.WeaponType;

namespace Photon
{
    public class BattlefieldMgr : MonoSingleton<BattlefieldMgr>
    {
        /// <summary>
        /// Every unit that is not the local player, filled by AddUnit. IsInWatching scans it for
        /// living teammates.
        /// </summary>
        public List<Unit> OtherUnits = new List<Unit>(3);

        /// <summary>
        /// Every networked unit created here, in creation order. GetUnit searches it by hash code.
        /// Nothing in this class removes entries.
        /// </summary>
        public List<Unit> AllUnits = new List<Unit>();

        /// <summary>
        /// The PlayerAgent subset of AllUnits, including the local player. GetPlayerAgent and
        /// GetAllSpectatorMembers search it.
        /// </summary>
        public readonly List<PlayerAgent> AllPlayers = new List<PlayerAgent>();

        [InspectorReadOnly(InspectorDiplayMode.ReadOnly)]
        public PlayerAgent Player;

        /// <summary>
        /// Set from each battlefield info update. While true, LeftTime adds the room's overtime to
        /// the remaining time.
        /// </summary>
        public bool InOvertime;

        /// <summary>
        /// OnEvent lets through only the codes in this list and returns false for all others. A
        /// code listed here but without a case in onEvent still reaches GameController.OnEventCall.
        /// A handled code missing from this list never reaches its handler.
        /// </summary>
        public static List<byte> BattlefieldEvent = new List<byte> {
            //战场相关
                        (byte)EventCode.UnitsJoinedBattlefield,// 玩家进入战场通知
                        (byte)EventCode.UnitJoinedBattlefield,// 玩家进入战场通知
                        (byte)EventCode.UpdateUnitDatas,
                        (byte)EventCode.UpdateChangedUnitDatas,
                        (byte)EventCode.UpdateUnitData,
                        (byte) EventCode.ResponseSyncTimeFromMaster,
                        (byte) EventCode.PlayerJoinBattlefield,
                        (byte) EventCode.PlayerLeaveBattlefield,
                        (byte) EventCode.SyncActiveHashCode,
                        (byte) EventCode.ResponseBattlefieldInfo,
                        (byte) EventCode.BroadcastDamageContent,
                        (byte)EventCode.CannonFire,
                        (byte)EventCode.MissileFire,
                        (byte)EventCode.BombFire,
                        (byte)EventCode.LaserFire,
                        (byte)EventCode.SetMissileTargetNull,
                        (byte)EventCode.SwitchWeapon,
                        (byte)EventCode.Response_onRecieved,
                        (byte)EventCode.SerializeData,
                        (byte)EventCode.StartAntiSpeedHack,
                        (byte)EventCode.Warn_AntiSpeedHack,
                        (byte)EventCode.FetchTimestamp,
                        (byte)EventCode.DebugEventResponse,
                        (byte)73,
                        (byte)75,
                        (byte)77,
                        (byte)76,
                        (byte)78,
                        (byte)79,
                        };

        /// <summary>
        /// Hash codes of players currently present. It is rebuilt by SyncActiveHashCode and edited
        /// one code at a time by join and leave events. IsInactive reads it.
        /// </summary>
        private List<byte> _activeHashCodes = new List<byte>();

        [ShowInInspectorAttribute("", AttributeColor.Blue)]
        private static int serverTimeOffset;

        [ShowInInspectorAttribute("", AttributeColor.Blue)]
        public int GameTimeFromServer { get; private set; }

        [ShowInInspectorAttribute("", AttributeColor.Blue, true)]
        private static bool UseMyServerTimestamp = false;

        /// <summary>
        /// Minimum number of seconds between two PhotonNetwork.FetchServerTimestamp requests made
        /// by FetchTimestamp.
        /// </summary>
        public static float FetchTimeInterval = 10f;

        /// <summary>
        /// Starts at 0, so the first FetchTimestamp call fetches as soon as the game has been
        /// running longer than FetchTimeInterval.
        /// </summary>
        private float _lastFetchTime;

        [ShowInInspectorAttribute("", AttributeColor.Blue)]
        public bool IsInWatching
        {
            get
            {
                var gameRoomMgr = MonoSingletonAC<GameRoomMgr>.Inst;
                // Spectating applies only in these team modes while a battle is running, or in
                // infinite battle modes.
                if ( (gameRoomMgr.GameMode == EF5.GameMode.Pvp2v2 || gameRoomMgr.GameMode == EF5.GameMode.Pvp3v3 || gameRoomMgr.GameMode == EF5.GameMode.Territory )
                     && gameRoomMgr.IsInBattle) //观战中
                {
                    // A living player, or no player at all, falls through to the final false.
                    if (Player && Player.IsDie)
                    {
                        //ai基地的模式特殊情况
                        bool isTeammateAlive = false;
                        foreach (var unit in OtherUnits)
                        {
                            if (BattleContext.IsTeammate(unit, Player))
                            {
                                // A teammate counts if it is alive now or still has lives left to
                                // respawn with. The loop stops at the first such teammate.
                                if (unit.IsAlive || unit.LifeCount > 0)
                                {
                                    isTeammateAlive = true;
                                    break;
                                }
                            }
                        }
            
                        return isTeammateAlive;
                    }
                }
                else if (EF5.GameModeHelper.IsInfiniteBattleMode(gameRoomMgr.GameMode) && Player && Player.IsDie)
                {
                    // In infinite battle modes a dead local player always watches, whether or not
                    // teammates are alive.
                    return true;
                }

                return false;
            }
        }

        public static bool IsGameOver
        {
            // False when no GameRoomMgr exists, so it is safe to read before a room is set up.
            get { return MonoSingletonAC<GameRoomMgr>.Exist() && MonoSingletonAC<GameRoomMgr>.Inst.GameClosed; }
        }

        [ShowInInspectorAttribute("", AttributeColor.Blue)]
        public int GameTime
        {
            get
            {
                // Before the first set, game time reads 0 instead of counting from an unset base.
                if (_gameTimeInited)
                {
                    // Adds the real time since the last set to the server value. The elapsed
                    // seconds are cast to int before the * 1000, so the result moves in
                    // whole-second steps. For example, a server value of 5000 read 2.7 s later
                    // gives 5000 + 2 * 1000 = 7000.
                    return GameTimeFromServer + (int)(Time.realtimeSinceStartup - _timeResetTime) * 1000;
                }

                return 0;
            }
            set
            {
                GameTimeFromServer = value;
                // Records when the server value arrived, so the getter can measure elapsed time
                // from this moment.
                _timeResetTime = Time.realtimeSinceStartup;
                _gameTimeInited = true;
            }
        }

        [ShowInInspectorAttribute("", AttributeColor.Blue)]
        public int PhotonServerTimestamp
        {
            get { return PhotonNetwork.ServerTimestamp; }
        }

        [ShowInInspectorAttribute("", AttributeColor.Blue)]
        public static int ServerTimestamp {
            get
            {
                var timestamp = PhotonNetwork.ServerTimestamp;
                // Photon reports 0 before it has a timestamp. In that case, or after a large
                // mismatch was detected, the value comes from the local tick count plus the offset
                // computed in SyncTime.
                if (timestamp == 0 || UseMyServerTimestamp)
                {
                    return serverTimeOffset + (int)SupportClass.GetTickCount();
                }

                return timestamp;
            }
        }

        [ShowInInspectorAttribute("", AttributeColor.Blue)]
        public int LeftTime
        {
            get
            {
                // A MaxGameTime of 0 or less means the match has no time limit, and the result is
                // -1.
                if (MonoSingletonAC<GameRoomMgr>.Inst.MaxGameTime > 0)
                {
                    // The remaining time is the limit minus elapsed game time, plus overtime when
                    // active, in the same units as GameTime. For example, a limit of 300000, a
                    // GameTime of 290000 and 60000 of overtime give 70000. Negative results are
                    // clamped to 0.
                    var time = MonoSingletonAC<GameRoomMgr>.Inst.MaxGameTime - GameTime
                        + (InOvertime ? MonoSingletonAC<GameRoomMgr>.Inst.OvertimeTime : 0);
                    return time <= 0 ? 0 : time;
                }

                return -1;
            }
        }

        /// <summary>
        /// The Time.realtimeSinceStartup value taken when GameTime was last set.
        /// </summary>
        private float _timeResetTime;
        /// <summary>
        /// False until GameTime is first set. While false, the GameTime getter returns 0.
        /// </summary>
        private bool _gameTimeInited;

        [NonSerialized]
        public GameController.BaseOnlineMissileController GameController;

        protected override async void Construct()
        {
            // Hooks PhotonPlugin's round reset, game over and rematch callbacks to this instance.
            // Release clears them again.
            PhotonPlugin.OnRoundReset = RoundReset;
            PhotonPlugin.OnGameOverComplete = GameOverComplete;
            PhotonPlugin.OnRematch = Rematch;

            _timeResetTime = Time.realtimeSinceStartup;
            if (MonoSingletonAC<GameRoomMgr>.Exist())
            {
                var sceneName = MonoSingletonAC<GameRoomMgr>.Inst.TerrainName.ToString();
                var scene = SceneManager.GetSceneByName(sceneName);
                // Loads the terrain scene additively only when it isn't loaded yet.
                // _isLoadingScene tells UpdateBattlefieldInfo to defer its work during the await
                // instead of dropping it.
                if (!scene.isLoaded)
                {
                    _isLoadingScene = true;
                    await Loader.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                }

                // The controller is attached only after the scene load finishes, because the
                // method awaits the load first. Events that arrive during the load find
                // GameController still null.
                switch (MonoSingletonAC<GameRoomMgr>.Inst.GameMode)
                {
                    case EF5.GameMode.PHOTON_VER_1V1:
                    case EF5.GameMode.PHOTON_VER_2V2:
                    case EF5.GameMode.PHOTON_VER_4V4:
                        GameController = gameObject.AddComponent<PvpController>();
                        break;
                    case EF5.GameMode.DeathMatch:
                    case EF5.GameMode.FelFire:
                    case EF5.GameMode.FriendlyInvitation:
                        GameController = gameObject.AddComponent<PvpController>();
                        break;
                    case EF5.GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG:
                        GameController = gameObject.AddComponent<InfiniteBattleCampFlagController>();
                        break;
                    case EF5.GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE:
                        GameController = gameObject.AddComponent<InfiniteBattleSingleScuffleController>();
                        break;
                    case EF5.GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE:
                        GameController = gameObject.AddComponent<InfiniteBattleFleetStrikeController>();
                        break;
                    case EF5.GameMode.Territory:
                        GameController = gameObject.AddComponent<TerritoryController>();
                        break;
                    case EF5.GameMode.ColSato:
                        GameController = gameObject.AddComponent<GameCtl_ColSato>();
                        break;
                    case EF5.GameMode.LtGenVictor:
                        GameController = gameObject.AddComponent<GameCtl_LtGenVictor>();
                        break;
                    case EF5.GameMode.CLG_SC:
                        GameController = gameObject.AddComponent<GameCtl_ScoreChallenge>();
                        break;
                    case EF5.GameMode.Airbase:
                        GameController = gameObject.AddComponent<GameCtl_Airbase>();
                        break;
                    default:
                        break;
                }
            }
            
            // Cleared here even when no load was awaited, so later battlefield info with no
            // controller is no longer deferred.
            _isLoadingScene = false;
        }
        

        private bool _isLoadingScene;

        protected override void Release()
        {
            PhotonPlugin.OnRoundReset = null;
            PhotonPlugin.OnGameOverComplete = null;
            PhotonPlugin.OnRematch = null;
        }

        /// <summary>
        /// Returns true when the code belongs to the battlefield, which tells the caller the event
        /// was taken here.
        /// </summary>
        public bool OnEvent(byte eventCode, object data, int senderId)
        {
            if (!BattlefieldEvent.Contains(eventCode))
            {
                return false;
            }

            onEvent(eventCode, data, senderId);
            return true;
        }

        /// <summary>
        /// Each payload is cast straight to the type its code expects, so a payload of another type
        /// throws InvalidCastException before the controller sees it.
        /// </summary>
        private void onEvent(byte eventCode, object data, int senderId)
        {
            switch (eventCode)
            {
                case (byte)EventCode.UnitsJoinedBattlefield:
                    UnitsJoinedBattlefield((IDictionary<byte, object>[])data);
                    break;
                case (byte)EventCode.UnitJoinedBattlefield:
                    UnitJoinedBattlefield((IDictionary<byte, object>)data);
                    break;
                case (byte)EventCode.UpdateUnitDatas:
                    UpdateUnitDatas((IDictionary<byte, object>[])data);
                    break;
                case (byte)EventCode.UpdateChangedUnitDatas:
                    UpdateChangedUnitDatas((ChangedUnitData[])data);
                    break;
                case (byte)EventCode.UpdateUnitData:
                    UpdateUnitData((IDictionary<byte, object>)data);
                    break;
                case (byte)EventCode.ResponseSyncTimeFromMaster:
                    SyncTime((TimeData)data);
                    break;
                case (byte)EventCode.PlayerJoinBattlefield:
                    PlayerJoinBattlefiled((byte)data);
                    break;
                case (byte)EventCode.PlayerLeaveBattlefield:
                    PlayerLeaveBattlefiled((byte)data);
                    break;
                case (byte)EventCode.SyncActiveHashCode:
                    SyncActiveHashCode((byte[])data);
                    break;
                case (byte)EventCode.ResponseBattlefieldInfo:
                    UpdateBattlefieldInfo((Dictionary<byte, object>)data);
                    break;
                case (byte)EventCode.BroadcastDamageContent:
                    UpdateDamageContent((BroadcastDamageData)data);
                    break;
                case (byte)EventCode.CannonFire:
                    CannonFire((CannonFireData)data);
                    break;
                case (byte)EventCode.MissileFire:
                    MissileFire((MissileFireData)data);
                    break;
                case (byte)EventCode.BombFire:
                    BombFire((BombFireData)data);
                    break;
                case (byte)EventCode.LaserFire:
                    LaserFire((LaserFireData)data);
                    break;
                case (byte)EventCode.SetMissileTargetNull:
                    SetMissileTargetNull((UnTrackData)data);
                    break;
                case (byte)EventCode.Response_onRecieved:
                    OnResponse((byte)data);
                    break;
                case (byte)EventCode.SwitchWeapon:
                    SwitchWeapon((WeaponType)data);
                    break;
                case (byte)EventCode.SerializeData:
                    SerializeData(data);
                    break;
                case (byte)EventCode.StartAntiSpeedHack:
                    MonoSingletonAC<SpeedHackChecker>.Inst.StartCheck((SpeedHackDataV2)data);
                    break;
                case (byte)EventCode.Warn_AntiSpeedHack:
                    MonoSingletonAC<SpeedHackChecker>.Inst.CheatWarn();
                    break;
                case (byte)EventCode.FetchTimestamp:
                    FetchTimestamp((TimeData)data);
                    break;
                case (byte)EventCode.DebugEventResponse:
                    DebugEventResponse((Dictionary<byte, object>)data);
                    break;
            }

            // Every event that passes OnEvent is also forwarded to the mode controller, after the
            // built-in handling.
            if (GameController != null)
            {
                GameController.OnEventCall(eventCode, data, senderId);
            }
        }

        private void SyncTime(TimeData timeData)
        {
            // Time1 becomes the base game time. Time2 is the master's server timestamp, used both
            // for the mismatch check and for the local fallback offset.
            GameTime = timeData.Time1;
            CheckServerTimestamp(timeData.Time2);
            //ping值的影响，timeData.Time2有延迟
            serverTimeOffset = timeData.Time2 + (PhotonNetwork.GetPing() >> 1) - (int) SupportClass.GetTickCount();
        }

        private void CheckServerTimestamp(int serverTime)
        {
            // If Photon's timestamp and the one reported by the server differ by more than 5000,
            // the local estimate is used from then on.
            if (Mathf.Abs(PhotonNetwork.ServerTimestamp - serverTime) > 5000)
            {
                UseMyServerTimestamp = true;
            }
        }

        public void UpdateBattlefieldInfo(Dictionary<byte, object> dict)
        {
            // A missing overtime key counts as 0, which means not in overtime.
            InOvertime = dict.Get((byte) UnitAttribute.InOvertime, 0) == 1;
            
            // Cancels any earlier deferred update, so only the newest info is applied once the
            // controller appears.
            StopDelayUpdateBattlefieldInfo();
            
            if (GameController)
            {
                GameController.UpdateBattlefieldInfo(dict);
            }
            else if (_isLoadingScene && gameObject.activeInHierarchy)
            {
                _delayUpdateBattlefieldInfoCoroutine = StartCoroutine(DelayUpdateBattlefieldInfo(dict));
            }
        }

        private Coroutine _delayUpdateBattlefieldInfoCoroutine;

        private void StopDelayUpdateBattlefieldInfo()
        {
            if (_delayUpdateBattlefieldInfoCoroutine != null)
            {
                StopCoroutine(_delayUpdateBattlefieldInfoCoroutine);
                _delayUpdateBattlefieldInfoCoroutine = null;
            }
        }

        private IEnumerator DelayUpdateBattlefieldInfo(Dictionary<byte, object> dict)
        {
            // Waits frame by frame until Construct has attached the controller.
            yield return new WaitUntil(
                () => GameController != null);

            // Cleared before applying, so a later StopDelayUpdateBattlefieldInfo does not try to
            // stop a finished coroutine.
            _delayUpdateBattlefieldInfoCoroutine = null;
            GameController.UpdateBattlefieldInfo(dict);
        }

        /// <summary>
        /// The batch join registers every unit first. Only then does it notify the room manager and
        /// broadcast BattleStarted, so listeners see the full unit set.
        /// </summary>
        public void UnitsJoinedBattlefield(IDictionary<byte, object>[] datas)
        {
            foreach (IDictionary<byte, object> dict in datas)
            {
                OnJoinedBattlefield(dict);
            }

            MonoSingletonAC<GameRoomMgr>.Inst.OnJoinedBattlefield();
            Messenger.Broadcast("BattleStarted");
        }

        /// <summary>
        /// The single-unit join notifies the room but does not broadcast BattleStarted.
        /// </summary>
        private void UnitJoinedBattlefield(IDictionary<byte, object> data)
        {
            OnJoinedBattlefield(data);
            MonoSingletonAC<GameRoomMgr>.Inst.OnJoinedBattlefield();
        }

        private void OnJoinedBattlefield(IDictionary<byte, object> dict)
        {
            // In offline mode no networked agents are created from join data.
            if (PhotonNetwork.OfflineMode)
            {
                return;
            }

            // A missing hash code defaults to 0. GetUnit treats 0 as no unit, so such data always
            // leads to a new agent.
            byte myself = dict.Get((byte)UnitAttribute.HashCode, (byte)0);
            PlayerAgent playerAgent =

                AddToBattleFiled(myself, dict) as PlayerAgent;

            // Non-player units, and players that are not the local one, are only registered.
            if (playerAgent != null && playerAgent.IsMyself)
            {
                Player = playerAgent;
                Messenger.Broadcast("MyselfPlayerAgentInit");
            }
        }

        private void PlayerJoinBattlefiled(byte hashCode)
        {
            // Adds the code only if absent, so repeated join events leave a single entry.
            if (!_activeHashCodes.Contains(hashCode))
            {
                _activeHashCodes.Add(hashCode);
            }
        }

        /// <summary>
        /// List.Remove drops at most one occurrence, and removing an absent code is a no-op.
        /// </summary>
        private void PlayerLeaveBattlefiled(byte hashCode)
        {
            _activeHashCodes.Remove(hashCode);
        }

        private void SyncActiveHashCode(byte[] bytes)
        {
            // Replaces the whole active set with the server's list, discarding local join and
            // leave edits.
            _activeHashCodes = bytes.ToList();
        }

        public bool IsInactive(byte hashCode)
        {
            // Any code not in the active set counts as inactive, including every code before the
            // first sync or join event.
            return !_activeHashCodes.Contains(hashCode);
        }

        private Unit AddToBattleFiled(byte hashCode, IDictionary<byte, object> data)
        {
            Unit unit = GetUnit(hashCode);

            // A new unit is created and initialised in CreateNetAgent, given its data, and only
            // then registered. An existing unit with the same hash code is re-initialised in
            // place, so a rejoin doesn't create a duplicate.
            if (unit == null)
            {
                unit = CreateNetAgent(hashCode, data);

                unit.UpdateUnitData(data);

                AddUnit(unit);
            }
            else
            {
                unit.Init(hashCode, data);

                unit.UpdateUnitData(data);
            }

            return unit;
        }

        public void UpdateUnitDatas(IDictionary<byte, object>[] datas)
        {
            foreach (IDictionary<byte, object> dict in datas)
            {
                UpdateUnitData(dict);
            }
        }

        private void UpdateChangedUnitDatas(IEnumerable<ChangedUnitData> datas)
        {
            foreach (ChangedUnitData data in datas)
            {
                UpdateUnitData(data.Parameters);
            }
        }

        private void UpdateUnitData(IDictionary<byte, object> data)
        {
            // Updates for unknown hash codes, including a missing code that defaults to 0, only
            // log a warning.
            byte hashCode = data.Get((byte)UnitAttribute.HashCode, (byte)0);
            var unit = GetUnit(hashCode);

            if (unit != null)
            {
                unit.UpdateUnitData(data);

                // After the unit's own data is updated, the same dictionary is passed to the unit
                // manager's action. That action replays the remote input.
                UnitManager unitManager =
                    MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(hashCode);
                if (unitManager != null)
                {
                    //输入镜像在这里执行，
                    unitManager.Action.UpdateUnitAction(data);
                }
            }
            else
            {
                Debug.LogWarning("unit is null : " + hashCode);
            }
        }

        /// <summary>
        /// Fire events are routed by the firing unit's hash code to its action. They are ignored
        /// when the unit has no manager or its action does not implement the matching mirror
        /// interface. The missile, bomb and laser handlers below follow the same pattern.
        /// </summary>
        private void CannonFire(CannonFireData cannonFireData)
        {
            byte hashCode = cannonFireData.HashCode;
            UnitManager unitManager = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(hashCode);
            if (unitManager != null)
            {
                if (unitManager.Action is ICannonMirrorAction action)
                {
                    action.CannonFire(cannonFireData);
                }
            }
        }

        private void MissileFire(MissileFireData missileFireData)
        {
            byte hashCode = missileFireData.HashCode;
            UnitManager unitManager = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(hashCode);
            if (unitManager != null)
            {
                if (unitManager.Action is IMissileMirrorAction action)
                {
                    action.MissileFire(missileFireData);
                }
            }
        }

        private void BombFire(BombFireData bombFireData)
        {
            byte hashCode = bombFireData.HashCode;
            UnitManager unitManager = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(hashCode);
            if (unitManager != null)
            {
                if (unitManager.Action is IBombMirrorAction action)
                {
                    action.BombFire(bombFireData);
                }
            }
        }
        
        private void LaserFire(LaserFireData laserFireData)
        {
            byte hashCode = laserFireData.HashCode;
            UnitManager unitManager = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(hashCode);
            if (unitManager != null)
            {
                if (unitManager.Action is ILaserMirrorAction action)
                {
                    action.LaserFire(laserFireData);
                }
            }
        }
        
        /// <summary>
        /// Matches a radar trace on both the attacker's hash code and the fire id, and clears only
        /// the first match. Nothing happens when no MissileRadar exists.
        /// </summary>
        public void SetMissileTargetNull(UnTrackData data)
        {
            if (MonoSingleton<MissileRadar>.Exist())
            {
                byte attackerHashCode = data.AttackerHashCode;
                short fireId = data.FireId;

                var traces = MonoSingleton<MissileRadar>.Inst.Traces;
                for (var i = 0; i < traces.Count; i++)
                {
                    var trace = traces[i];
                    if (trace.AttackerHashCode == attackerHashCode && trace.FireId == fireId)
                    {
                        trace.SetTaregtNullFromRemote();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A response from the server for this hash code drops the matching entry from the damage
        /// event cache, if that cache exists.
        /// </summary>
        public void OnResponse(byte hashCode)
        {
            if (MonoSingletonAC<DamageEventCache>.Exist())
            {
                MonoSingletonAC<DamageEventCache>.Inst.Remove(hashCode);
            }
        }

        /// <summary>
        /// Applies only to the local player's plane action. The plane switches to the free variant
        /// of the named weapon if it doesn't already hold it. The same weapon is then written to
        /// Player, which keeps the agent's data in step with the plane.
        /// </summary>
        public void SwitchWeapon(WeaponType weaponType)
        {
            if (MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerUnitManager != null)
            {
                PlayerPlaneAction playerPlaneAction =
                    MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerUnitManager.Action as PlayerPlaneAction;

                if (playerPlaneAction != null)
                {
                    if (weaponType == WeaponType.Cannon)
                    {
                        if (playerPlaneAction.Cannon != WeaponPropertyCfgData.FreeCannon)
                        {
                            playerPlaneAction.SwitchToFreeCannon();
                        }

                        if (Player != null)
                        {
                            Player.Cannon = WeaponPropertyCfgData.FreeCannon;
                        }
                    }
                    else if (weaponType == WeaponType.Missile)
                    {
                        if (playerPlaneAction.Missile != WeaponPropertyCfgData.FreeMissile)
                        {
                            playerPlaneAction.SwitchToFreeMissile();
                        }

                        if (Player != null)
                        {
                            Player.Missile = WeaponPropertyCfgData.FreeMissile;
                        }
                    }
                    else if (weaponType == WeaponType.Bomb)
                    {
                        if (playerPlaneAction.Missile != WeaponPropertyCfgData.FreeBomb)
                        {
                            playerPlaneAction.SwitchToFreeBomb();
                        }

                        if (Player != null)
                        {
                            Player.Missile = WeaponPropertyCfgData.FreeBomb;
                        }
                    }
                }
            }
        }

        private void SerializeData(object data)
        {
            // Payloads of any other type are ignored.
            if (data is TransformSyncData<SyncState> syncData)
            {
                SerializeCenter<SyncState, PlaneSerializeCenter>.Inst.Deserialize(syncData);
            }
        }

        public void UpdateDamageContent(BroadcastDamageData data)
        {
            Messenger<BroadcastDamageData>.Broadcast("UnitDecreaseHP", data);
        }

        private void FetchTimestamp(TimeData timeData)
        {
            // Time1 here is only compared against Photon's timestamp, which may switch
            // ServerTimestamp to the local estimate.
            CheckServerTimestamp(timeData.Time1);

            //10秒后失效，10秒后需要重新同步时间
            if (Time.realtimeSinceStartup - _lastFetchTime > FetchTimeInterval)
            {
                PhotonNetwork.FetchServerTimestamp();
                _lastFetchTime = Time.realtimeSinceStartup;
            }
        }

        public void RoundReset(Dictionary<byte, object>[] datas)
        {
            // Round reset tears down each unit's bridge before applying its new data, keeping the
            // same Unit objects. Unknown hash codes only log a warning.
            foreach (Dictionary<byte, object> dict in datas)
            {
                byte hashCode = dict.Get((byte) UnitAttribute.HashCode, (byte) 0);
                Unit unit = GetUnit(hashCode);

                if (unit != null)
                {
                    unit.DestroyBridge();
                    unit.UpdateUnitData(dict);
                }
                else
                {
                    Debug.LogWarning("unit is null : " + hashCode);
                }
            }
        }

        /// <summary>
        /// A unit is added to AllUnits, to AllPlayers if it is a PlayerAgent, and to OtherUnits
        /// unless it is the local player's own unit.
        /// </summary>
        private void AddUnit(Unit unit)
        {
            AllUnits.Add(unit);
            if (unit is PlayerAgent player)
            {
                AllPlayers.Add(player);
            }
            if (!unit.IsMyself)
            {
                OtherUnits.Add(unit);
            }
        }

        public Unit GetUnit(byte hashCode)
        {
            // Hash code 0 is reserved for no unit and never matches.
            if (hashCode == 0)
            {
                return null;
            }
            // A linear scan that returns the first unit with the code, so duplicate codes would
            // resolve to the earliest one added.
            foreach (var unit in AllUnits)
            {
                if (unit.HashCode == hashCode)
                    return unit;
            }

            return null;
        }

        /// <summary>
        /// Unlike GetUnit, this has no guard for 0 and searches only players.
        /// </summary>
        public PlayerAgent GetPlayerAgent(byte hashCode)
        {
            for (int i = 0; i < AllPlayers.Count; i++)
            {
                if (AllPlayers[i].HashCode == hashCode)
                {
                    return AllPlayers[i];
                }
            }

            return null;
        }

        #region 关闭战场

        /// <summary>
        /// Game result calculation and game over completion are handled by BattleManager.
        /// PhotonPlugin calls GameOverComplete through the callback registered in Construct.
        /// </summary>
        public void CloseBattlefield(string battleStatusJsonContent)
        {
            MonoSingleton<BattleManager>.Inst.CalcGameResult_Online(battleStatusJsonContent);
        }

        public void GameOverComplete()
        {
            MonoSingleton<BattleManager>.Inst.OnlineGameOverComplete();
        }

        #endregion


        private static Unit CreateNetAgent(byte hashCode, IDictionary<byte, object> data)
        {
            // Agents are grouped under NetAgentGroup and then under a child named after their
            // camp. Both GameObjects are created on first use. Units with Camp.None sit directly
            // under the group.
            var parent = GameObject.Find("NetAgentGroup");
            if (parent == null)
            {
                parent = new GameObject("NetAgentGroup");
            }

            var trans = parent.transform;

            var camp = data.Get((byte) UnitAttribute.Camp, Camp.None);
            if (camp != Camp.None)
            {
                var tmpTrans = trans.transform.Find(camp.ToString());
                if (tmpTrans == null)
                {
                    var go = new GameObject(camp.ToString());
                    tmpTrans = go.transform;
                    tmpTrans.SetParent(trans);
                }

                trans = tmpTrans;
            }

            var gameObject = new GameObject("NetAgent");
            gameObject.transform.SetParent(trans);
            // The unit type picks the agent component. NPC, boss and pilotless planes share
            // NPCPlaneAgent. Any other value throws ArgumentOutOfRangeException after the NetAgent
            // GameObject has already been created.
            var unitType = data.Get((byte)UnitAttribute.PhotonUnitType, default(PhotonUnitType));
            Unit unit;

            switch (unitType)
            {
                case PhotonUnitType.Player:
                    unit = gameObject.AddComponent<PlayerAgent>();
                    break;
                case PhotonUnitType.NPCPlane:
                case PhotonUnitType.BossPlane:
                case PhotonUnitType.Pilotless:
                    unit = gameObject.AddComponent<NPCPlaneAgent>();
                    break;
                case PhotonUnitType.AAGun:
                    unit = gameObject.AddComponent<AAGunAgent>();
                    break;
                case PhotonUnitType.AAMissile:
                    unit = gameObject.AddComponent<AAMissileAgent>();
                    break;
                case PhotonUnitType.AircraftCarrier:
                    unit = gameObject.AddComponent<AircraftCarrierAgent>();
                    break;
                case PhotonUnitType.ShipIsland:
                    unit = gameObject.AddComponent<ShipIslandAgent>();
                    break;
                case PhotonUnitType.Destroyer:
                    unit = gameObject.AddComponent<DestroyerAgent>();
                    break;
                case PhotonUnitType.AirBaseFacility:
                    unit = gameObject.AddComponent<AirBaseFacilityAgent>();
                    break;
                case PhotonUnitType.AirbaseDrone:
                    unit = gameObject.AddComponent<AirbaseDroneAgent>();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unitType), unitType, null);
            }

            if (unit != null)
            {
                unit.Init(hashCode, data);
            }

            return unit;
        }

        private void DebugEventResponse(Dictionary<byte, object> parameters)
        {
            // The message code is read with the indexer, so a missing key throws
            // KeyNotFoundException.
            DebugMessage message = (DebugMessage)parameters[(byte)Parameter.Message];

            switch (message)
            {
                case DebugMessage.EnterGame:
                    // On EnterGame the room's time limit and overtime are copied into GameRoomMgr.
                    // Missing keys give 0, which makes LeftTime report -1.
                    Dictionary<byte, object> roomData = parameters.Get((byte)Parameter.RoomData, (Dictionary<byte, object>)null);
                    
                    MonoSingletonAC<GameRoomMgr>.Inst.MaxGameTime =
                        roomData.Get((byte) RoomAttribute.MaxGameTime, 0);
                    MonoSingletonAC<GameRoomMgr>.Inst.OvertimeTime =
                        roomData.Get((byte) RoomAttribute.OvertimeTime, 0);
                    break;
                
                case DebugMessage.KillPlayer:
                    break;
                default:
                    break;
            }
        }

        private void Rematch(Dictionary<byte, object> data)
        {
            // Forwards rematch data to the game-over page found in the scene.
            VelviVo.PopPage_GameOverVersus result = FindObjectOfType<VelviVo.PopPage_GameOverVersus>();
            result.Rematch(data);
        }

        /// <summary>
        /// Returns active spectators, with players in the local player's camp first and all others
        /// after. For example, with spectators A (own camp), B (enemy) and C (own camp), the result
        /// is A, C, B. Player must be set, because its Camp is read.
        /// </summary>
        public List<PlayerAgent> GetAllSpectatorMembers()
        {
            List<PlayerAgent> result = new List<PlayerAgent>(6);
            List<PlayerAgent> result2 = new List<PlayerAgent>(3);
            foreach (var unit in AllPlayers)
            {
                // Spectators whose hash code is not in the active set are left out.
                if (unit.IsSpectator && !IsInactive(unit.HashCode))
                {
                    if (unit.Camp == Player.Camp)
                        result.Add(unit);
                    else
                        result2.Add(unit);
                }
            }

            result.AddRange(result2);

            return result;
        }
    }
}
