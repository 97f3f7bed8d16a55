/*
 * Runs the territory battle view, a team match tied to a configured territory. MissionStart shows
 * the opening messages, reads the territory's config for its level, stores the territory id as
 * RegionId and starts a coroutine that records the local plane against this week's bid.
 * UpdateBattlefieldInfo turns red and blue scores into a "mine:theirs" status text and keeps the
 * latest damage tables, and the getters read these with null and missing-key checks.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using Photon;
using Dravinix;
using Dravinix.Base.EF5;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using Random = UnityEngine.Random;

namespace GameController
{
    public class TerritoryController : BaseOnlineMissileController
    {
        public string ScoreText = "0:0";
        private int territoryLevel;
        
        /// <summary>
        /// Null until a report carries the matching key; a later report without that key leaves the
        /// old table in place.
        /// </summary>
        private Dictionary<int, float> _playerDamageDict;
        private Dictionary<int, float> _playerBeDamageDict;
        
        public override void OnEventCall(byte eventCode, object content, int senderId)
        {
            base.OnEventCall(eventCode, content, senderId);

            if (eventCode == (byte)SmallGameObjectEvent.EVENT_PVP_OUTOFTIME_START)
            {
                // Shows the overtime notice; no other event code gets handling here beyond what
                // the base class does.
                MonoSingletonAC<BattlefieldMsgNotifier>.Inst.ShowGameInfoUseGameModeRes(LanguageManager.GetValue("PVPOverTime"), LanguageManager.GetValue("PVPOverTimeInfo"));
            }
        }


        protected override void MissionStart()
        {
            base.MissionStart();

            UIMsgAtStart();

            int territoryId = MonoSingletonAC<GameRoomMgr>.Inst.TerritoryId;
            var territoryCfgItem = CfgDataCollection.GetRealTerritoryCfgData().GetTerritoryCfgItem(territoryId);
            // The config lookup must return an item for the room's territory id, because its level
            // is read without a check.
            territoryLevel = territoryCfgItem.level;
            RegionId = territoryId;

            // Started after the fields above are set; the coroutine finishes over later frames,
            // not within this call.
            StartCoroutine(RecordUsePlane());
        }

        IEnumerator RecordUsePlane()
        {
            // Waits at least one frame end, then polls once per frame until the current player
            // exists, which can take any number of frames.
            yield return Yielders.EndOfFrame;
            while (BattleContext.CurrentPlayer == null)
            {
                yield return Yielders.EndOfFrame;
            }

            var playerPlane = BattleContext.CurrentPlayer.Action as PlayerPlaneAction;
            // Only a player plane action gets recorded; any other action type records nothing.
            if (playerPlane != null)
            {
                int territoryBidSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
                ProfileMgr.GameEtcProfile.AddUseTerritoryBattlePlane(territoryBidSeq, playerPlane.PlaneCode);
            }
        }

        void UIMsgAtStart()
        {
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.InitFightStatus("Icon_Score", ScoreText);
            // The title comes from the room's ActMode: an active act mode's name replaces the game
            // mode name, while the info text always uses the game mode.
            string gameModeName = MonoSingletonAC<GameRoomMgr>.Inst.ActMode == ActMode.NONE
                ? LocalizeUtils.GetGameModeName(MonoSingletonAC<GameRoomMgr>.Inst.GameMode)
                : LocalizeUtils.GetActModeName(MonoSingletonAC<GameRoomMgr>.Inst.ActMode);
            string gameModeInfo = LocalizeUtils.GetGameModeInfo(MonoSingletonAC<GameRoomMgr>.Inst.GameMode);
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DelayShowGameMode(gameModeName, gameModeInfo);
        }
        
        protected override void Awake()
        {
            base.Awake();
            Messenger<byte, byte>.AddListener(LogicGameEvent.UnitDie, UnitDie);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger<byte, byte>.RemoveListener(LogicGameEvent.UnitDie, UnitDie);
        }

        static void UnitDie(byte hashCode, byte lifeCount)
        {
            // Only the local player's death while watching clears the last room and returns to the
            // HUD page.
            if (MonoSingleton<BattlefieldMgr>.Inst.Player != null && hashCode == MonoSingleton<BattlefieldMgr>.Inst.Player.HashCode && MonoSingleton<BattlefieldMgr>.Inst.IsInWatching)
            {
                PhotonHelper.ClearLastPhotonRoom();
                VelviVo.PageMgr.ShowBasePage("HUDPage");
            }
        }

        public int RedScore;
        public int BlueScore;
        public int RegionId;
        
        public override void UpdateBattlefieldInfo(Dictionary<byte, object> info)
        {
            RedScore = info.GetInt(PhotonEventKey.PlayerInfoKey.RedScore);
            BlueScore = info.GetInt(PhotonEventKey.PlayerInfoKey.BlueScore);

            // Own camp first: with Red 2 and Blue 5, a blue player sees "5:2" and anyone else sees
            // "2:5".
            if (MonoSingletonAC<GameRoomMgr>.Inst.MyCamp == Dravinix.Camp.Blue)
            {
                ScoreText = BlueScore + ":" + RedScore;
            }
            else
            {
                ScoreText = RedScore + ":" + BlueScore;
            }

            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateFightStatus(ScoreText);
            if (info.ContainsKey((byte)SmallGameObjectReportKey.Damage))
            {
                _playerDamageDict = info[(byte) SmallGameObjectReportKey.Damage] as Dictionary<int, float>;
            }

            if (info.ContainsKey((byte)SmallGameObjectReportKey.AttackOtherDamage))
            {
                _playerBeDamageDict = info[(byte) SmallGameObjectReportKey.AttackOtherDamage] as Dictionary<int, float>;
            }
        }

        public int GetPlayerDamage(byte hashcode)
        {
            // A null table and an unknown hash code both give 0; damage is floored, so 7.6 reads
            // as 7.
            return Mathf.FloorToInt(_playerDamageDict != null && _playerDamageDict.ContainsKey(hashcode) ? _playerDamageDict[hashcode] : 0);
        }

        public int GetPlayerBeDamage(byte hashcode)
        {
            return Mathf.FloorToInt(_playerBeDamageDict != null && _playerBeDamageDict.ContainsKey(hashcode) ? _playerBeDamageDict[hashcode] : 0);
        }
    }
}
