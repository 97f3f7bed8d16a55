/*
 * Runs a battle scene's lifecycle. Once the battlefield has loaded, Start attaches the mission
 * controller component that matches the room's game mode. CalcGameResult_Local collects battle
 * events and scores them with the local simulator, keeping the event dictionary so
 * DoPostGameResult can later send it to the server with a signature and an attempt count.
 * CalcGameResult_Online scores a payload passed in instead. Both result paths end in GameOver,
 * which records in SGData which screen to return to, stops timing, hides in-battle pages and
 * audio, and hands control to the finish page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Messegers;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.BattleResultCalc;
using Photon;
using VelviVo;
using GameController;
using Dravinix.MiniJSON;
using Debug = UnityEngine.Debug;
using Vector3 = UnityEngine.Vector3;

namespace Dravinix
{
    public class BattleManager : MonoSingleton<BattleManager>
    {
        /// <summary>
        /// Event dictionary from the last local result calculation; it stays null if only the
        /// online path ran, and then DoPostGameResult sends nothing. Each post writes its extra_
        /// keys into this same dictionary.
        /// </summary>
        private Dictionary<string, object> _battleStatus;
        /// <summary>
        /// Attempt counter for posting the result; it is not reset here, so it keeps rising with
        /// every Retry and is sent as extra_rgrc.
        /// </summary>
        private int _repostGameResultCount;

        /// <summary>
        /// When set, CalcGameResult_Online holds GameOverDataReady at false until
        /// OnlineGameOverComplete is called.
        /// </summary>
        public static bool WaitForGameOverComplete = false;
        /// <summary>
        /// Attempt count above which the failure dialog also offers Cancel.
        /// </summary>
        public static int MaxRepostCount = 3;

        public bool IsFinished { get; private set; } = false;
        public bool OverPageReady { get; set; } // 战斗结算界面播放开始准备状态
        /// <summary>
        /// Static check usable without an instance reference; it is false when no BattleManager
        /// exists.
        /// </summary>
        public static bool IsGameOver => MonoSingleton<BattleManager>.Exist() && MonoSingleton<BattleManager>.Inst.IsFinished;

        /// <summary>
        /// 存储当前使用的GameController
        /// </summary>
        public BaseMissionController GameController { get; set; }

        /// <summary>
        /// Paired with RemoveListener in OnDisable, so the handlers on the messenger and the static
        /// orientation event are detached whenever this component is disabled.
        /// </summary>
        private void OnEnable()
        {
            AddListener();
        }

        private void OnDisable()
        {
            RemoveListener();
        }

        /// <summary>
        /// Coroutine that waits one frame at a time until the battlefield has loaded, so a
        /// controller is never added to a half-loaded scene. The game mode is read before the wait,
        /// so a mode change during loading is not seen.
        /// </summary>
        private IEnumerator Start()
        {
            GameMode gameMode = GameRoomMgr.Inst.GameMode;

            HashCodeMgr.ResetButNotResetPlayerHashCode();

            while (!GameRoomMgr.Inst.FinishLoadBattlefield)
            {
                yield return null;
            }

            switch (gameMode)
            {
                case GameMode.Map_Duel:
                    gameObject.AddComponent<MapCtl_Duel>();
                    break;
                case GameMode.Map_Defence:
                    gameObject.AddComponent<MapCtl_Defence>();
                    if (SwitchControlGuider.Check())
                    {
                        gameObject.AddComponent<SwitchControlGuider>();
                    }
                    break;
                case GameMode.Map_Survival:
                    gameObject.AddComponent<MapCtl_Survival>();
                    break;
                case GameMode.Map_Blitz:
                    gameObject.AddComponent<MapCtl_Blitz>();
                    break;
                case GameMode.Map_Spy:
                    gameObject.AddComponent<MapCtl_Spy>();
                    break;
                case GameMode.Map_Sweep:
                    gameObject.AddComponent<MapCtl_Sweep>();
                    break;
                case GameMode.Map_Pilotless:
                    gameObject.AddComponent<MapCtl_Pilotless>();
                    break;
                case GameMode.Map_AirRaid:
                    gameObject.AddComponent<MapCtl_AirRaid>();
                    break;
                case GameMode.Map_Boss:
                    gameObject.AddComponent<MapCtl_Boss>();
                    break;
                case GameMode.Instructuion:
                    gameObject.AddComponent<TutorialController>();
                    break;
                case GameMode.DrGhost:
                    ProfileMgr.GM_DrGhostProfile.RecordAttack();
                    gameObject.AddComponent<GameCtl_DrGhost>();
                    break;
                // Unlisted modes get no controller and disable this component, which also runs
                // OnDisable. The lines below still run, because disabling a component does not
                // stop its running coroutine.
                default:
                    enabled = false;
                    break;
            }

            // Cached so other code can reach the active controller through BattleManager.
            this.GameController = gameObject.GetComponent<BaseMissionController>();
            IsFinished = false;
            FlightAcceleration.setNeutralVector();
            FightStatusDataMgr.StartBattle();
        }

        private void GameOver()
        {
            // Repeated calls do nothing once IsFinished is set; ManualFinish sets it too, and
            // after that GameOver skips all teardown.
            if (IsFinished)
                return;

            GameMode gameMode = GameRoomMgr.Inst.GameMode;
            // Example: an infinite-battle mode played in PVP act mode sets DirectEnterMapUI, while
            // a PVP-only mode sets BackFromPVPBattle.
            if ((GameModeHelper.IsOnlyPVPMode(gameMode) ||
                 GameModeHelper.IsInfiniteBattleMode(gameMode)) &&
                FightStatusDataMgr.ActMode == ActMode.PVP)
            {
                if (GameModeHelper.IsInfiniteBattleMode(gameMode))
                {
                    SGData.Put("DirectEnterMapUI", true, SGData.DataScope.Game);
                }
                else
                {
                    SGData.Put("BackFromPVPBattle", true, SGData.DataScope.Game);
                }
            }
            else if (gameMode == GameMode.ChampionsLeague_2V2 ||
                gameMode == GameMode.ChampionsLeague_3V3 ||
                gameMode == GameMode.ChampionsLeague_10V10)
            {
                SGData.Put(
                    "DirectEnterChampionsLeague",
                    (int)gameMode,
                    SGData.DataScope.Game); // 设置以指示从冠军杯战斗回到冠军杯界面。
            }
            else if (gameMode == GameMode.AirBaseWarRoom)
            {
                // Stage 3 of an air base war room returns to its leaderboard; any other stage goes
                // to the map UI.
                if (GameRoomMgr.Inst.Stage == 3)
                {
                    SGData.Put("DirectEnterMyAirbaseLeaderBoard", true, SGData.DataScope.Game);
                }
                else
                {
                    SGData.Put("DirectEnterMapUI", true, SGData.DataScope.Game);
                }
            }
            else
            {
                SGData.Put(
                    "DirectEnterMapUI",
                    true,
                    SGData.DataScope.Game); // 设置以指示从战斗回到地图界面。
            }

            if (FightTimeMgr.Exist())
            {
                FightTimeMgr.Inst.StopTiming();
            }

            // The broadcast comes before IsFinished is set, so listeners to GameOver still see
            // IsGameOver as false.
            Messenger.Broadcast("GameOver");
            IsFinished = true;

            PageMgr.Hide("HUDPage");
            PageMgr.Hide("PopPage_PausePage");
            PageMgr.Hide("PopPage_ControlPage");
            PageMgr.Hide("PopPage_CalibratePage");
            PageMgr.Hide("PopPage_ScorePage");
            PageMgr.Hide("ReconnectPage");
            PageMgr.Hide("DisconnectPage");
            PageMgr.Hide("KeyPositionPage");
            PageMgr.Hide("AirbaseKeyPositionPage");
            PageMgr.Hide("PopPage_InfiniteBattleScore");

            KillInfoMgr.Inst.HideAll();
            FadeControl.Inst.SetToTransparent();
            BattleManager.StopAllLoopAudio();

            // 关闭BGM
            BGMController.Inst.FadeOut();

            Messenger<bool>.Broadcast("TurnInGameAudio", false);

            // The finish page takes over last, after pages, loop audio, BGM and in-game audio have
            // been shut down.
            FightFinishPageController.Inst.GameOver();
        }

        public void ManualFinish()
        {
            this.IsFinished = true;
        }

        /// <summary>
        /// Scans every AudioSource the scene search finds and stops only the looping ones;
        /// non-looping sounds are left to finish.
        /// </summary>
        private static void StopAllLoopAudio()
        {
            var audios = FindObjectsOfType<AudioSource>();
            foreach (var audio in audios)
            {
                if (audio != null && audio.loop)
                {
                    audio.loop = false;
                    audio.Stop();
                }
            }
        }

        /// <summary>
        /// For Pilotless, AirRaid and Sweep, a unit counts as a flag target when UnitFlag is 1; for
        /// AIBattle, when it is a Flagship. A null unit or any other mode returns false.
        /// </summary>
        public static bool IsFlagTarget(UnitManager unitManager)
        {
            if (unitManager == null)
                return false;

            bool isFlag = false;

            GameMode gameMode = GameRoomMgr.Inst.GameMode;

            if (gameMode == GameMode.Map_Pilotless)
            {
                isFlag = unitManager.UnitFlag == 1;
            }
            else if (gameMode == GameMode.Map_AirRaid)
            {
                isFlag = unitManager.UnitFlag == 1;
            }
            else if (gameMode == GameMode.Map_Sweep)
            {
                isFlag = unitManager.UnitFlag == 1;
            }
            else if (gameMode == GameMode.AIBattle)
            {
                isFlag = unitManager.SpecificType == SpecificType.Flagship;
            }

            return isFlag;
        }

        private void AddListener()
        {
            Messenger<UnitManager>.AddListener("AIDestroyByMission", OnAIDestroyByMission);
            AppSettings.OnOrientationChanged += FlightAcceleration.setNeutralVector;
        }

        private void RemoveListener()
        {
            Messenger<UnitManager>.RemoveListener("AIDestroyByMission", OnAIDestroyByMission);
            AppSettings.OnOrientationChanged -= FlightAcceleration.setNeutralVector;
        }

        private void OnAIDestroyByMission(UnitManager unitManager)
        {
        }

        /// <summary>
        /// 是否游戏会话全部完成
        /// 如果目前正在server回传数据等，状态为false.
        /// </summary>
        public bool GameOverDataReady { get; private set; } = true;

        /// <summary>
        /// 计算游戏结果（离线模式）
        /// </summary>
        public void CalcGameResult_Local()
        {
            // The events are kept in _battleStatus so that a later DoPostGameResult sends the same
            // data.
            _battleStatus = Singleton<BattleEventsCollector>.Inst.CollectEvents();
            var jsonRawParam = Json.Serialize(_battleStatus);
            var result = BattleResultCalcSimulator.CalcResult(jsonRawParam);

            // The simulator's ResType is written back only when it is non-empty, so the posted
            // status carries the local outcome.
            if (!string.IsNullOrEmpty(result.ResType))
            {
                _battleStatus["ResType"] = result.ResType;
            }

            FightStatusDataMgr.AnalyseGameResult(result, jsonRawParam);
            GameOver();
        }

        /// <summary>
        /// Unlike the local path, this stores nothing in _battleStatus, so DoPostGameResult can
        /// only send what an earlier local calculation left.
        /// </summary>
        public void CalcGameResult_Online(string jsonRawParam)
        {
            // 大乱斗模式下， GameOverDataReady 被锁定为为未完成状态.
            if (WaitForGameOverComplete)
            {
                // Stays false until OnlineGameOverComplete runs.
                GameOverDataReady = false;
            }

            // 设置 战斗结算界面数据
            var result = BattleResultCalcSimulator.CalcResult(jsonRawParam);
            FightStatusDataMgr.AnalyseGameResult(result, jsonRawParam);

            // Stored in Game scope before GameOver, so the finish flow can read that a server
            // response is pending.
            SGData.Put(
                "WaitServerResponse",
                true,
                SGData.DataScope.Game);

            GameOver();
        }


        /// <summary>
        /// 在线游戏结束完成。
        /// </summary>
        public void OnlineGameOverComplete()
        {
            GameOverDataReady = true;
        }

        /// <summary>
        /// This is also the Retry callback of the failure dialogs, so each retry posts the same
        /// dictionary again with a higher attempt count.
        /// </summary>
        public void DoPostGameResult()
        {
            if (_battleStatus != null)
                RequestCalcBattleResult(_battleStatus);
        }

        public bool OfflineGameResultPostSuccess { get; private set; } = false;

        private void RequestCalcBattleResult(Dictionary<string, object> battleStatus)
        {
            // The count is raised before it is written, so the first post sends extra_rgrc 1.
            ++_repostGameResultCount;

            // A fresh nonce for each attempt goes into both the request and the hash input.
            string nonce = Guid.NewGuid().ToString("N");
            battleStatus["extra_rgrc"] = _repostGameResultCount;
            battleStatus["extra_ts"] = TimeManager.Inst.ServerTimestamp_MS;
            // 添加平台计划体验标记
            battleStatus["extra_planeTrial"] = GameRoomMgr.Inst.IsPlaneTrial;
            var json = Json.Serialize(battleStatus);

            // The signature is the lowercase MD5 of the JSON, nonce, user id and HostNameMd5
            // joined in that order. The JSON is serialized after the extra_ fields are added, so
            // the signed text matches the sent text.
            string sign =
                Dravinix.OneSDK.MD5
                    .GetMD5Hash(json + nonce + Singleton<UserProfile>.Inst.id + Singleton<UserProfile>.Inst.HostNameMd5)
                    .ToLower();
            var asyncRPCObj = AsyncJsonRPC.Request("CalcBattleResult", json, nonce, sign);
            asyncRPCObj.OnRequestCompleted(t =>
            {
                if (t.Success)
                {
                    OfflineGameResultPostSuccess = true;
                }
                else
                {
                    // 战斗结算错误弹窗
                    if (t.Code == -99993)
                    {
                        // For this error code the post counts as done and only an error dialog
                        // appears, with no retry.
                        OfflineGameResultPostSuccess = true;

                        DialogPage.Show(
                            "Error",
                            "BattleResultError",
                            null,
                            "Ok",
                            null);
                    }
                    else if (_repostGameResultCount > MaxRepostCount)
                    {
                        // Example: with MaxRepostCount at 3, the fourth and later failed attempts
                        // show this dialog, whose Cancel choice logs the user out.
                        DialogPage.Show(
                            "ConnectFailed",
                            "ConnectFailedMsg",
                            null,
                            "Retry",
                            DoPostGameResult,
                            "Cancel",
                            () => { Utils.Logout(); },
                            false,
                            false,
                            null,
                            "H_BTN_Red_S");
                    }
                    else
                    {
                        // Earlier failures offer only Retry.
                        DialogPage.Show(
                            "ConnectFailed",
                            "ConnectFailedMsg",
                            null,
                            "Retry",
                            DoPostGameResult,
                            false,
                            false,
                            null);
                    }
                }
            });
        }

        protected override void Construct()
        {
            // Renames the singleton's GameObject to the full type name, here
            // Dravinix.BattleManager.
            name = GetType().ToString();
        }

        protected override void Release()
        {
            // On teardown, pooled objects are handed back if a PoolManager still exists.
            if (PoolManager.Exist())
                PoolManager.Inst.UnspawnObjectPoolWhenLeaveBattlefield();
        }
    }
}
