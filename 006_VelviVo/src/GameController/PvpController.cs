/*
 * Runs the red-versus-blue team match view. UpdateBattlefieldInfo turns each server report's team
 * scores into a "mine:theirs" text for the status bar and keeps the latest per-player damage
 * tables, which the two getters read. OnEventCall shows the overtime notice and, outside friendly
 * battles and act modes, the gold earned when the local player lands a killing blow. Awake and
 * OnDestroy pair the unit-death listener that returns to the HUD page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using Photon;
using Dravinix;
using Dravinix.Base.EF5;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using Debug = DebugEx.Debug;
using Random = UnityEngine.Random;

namespace GameController
{
	public class PvpController : BaseOnlineMissileController
	{
		public int RedScore;
		public int BlueScore;
		/// <summary>
		/// Starts at "0:0", which is what the status bar shows at mission start if no report has
		/// come in yet.
		/// </summary>
		public string ScoreText = "0:0";
		
		/// <summary>
		/// Both tables start empty and are swapped for the report's versions only when their keys
		/// are present; otherwise the previous report's data stays.
		/// </summary>
		private Dictionary<int, float> _playerDamageDict = new Dictionary<int, float>();
		private Dictionary<int, float> _playerBeDamageDict = new Dictionary<int, float>();
		
		public override void OnEventCall(byte eventCode, object content, int senderId)
		{
			base.OnEventCall(eventCode, content, senderId);
            
			if (eventCode == (byte)SmallGameObjectEvent.EVENT_PVP_OUTOFTIME_START)
			{
				MonoSingletonAC<BattlefieldMsgNotifier>.Inst.ShowGameInfoUseGameModeRes(LanguageManager.GetValue("PVPOverTime"), LanguageManager.GetValue("PVPOverTimeInfo"));
				return;
			}

			if (eventCode == (byte)SmallGameObjectEvent.Show_Killer)
			{
				for (int i = 0; i < 1; i++)
				{
					PlayerAgent localPlayer = MonoSingleton<BattlefieldMgr>.Inst.Player;
					if (localPlayer == null)
					{
						break;
					}

					// Friendly battles and any act mode never show kill gold.
					if (MonoSingletonAC<GameRoomMgr>.Inst.IsFriendlyBattle || MonoSingletonAC<GameRoomMgr>.Inst.ActMode != ActMode.NONE)
					{
						break;
					}

					var info = (BroadcastDamageData)content;
					// Continues only when the hit was deadly and the local player was the
					// attacker.
					if (info == null || !info.Deadly.IsTrue() || info.AttackHashCode != localPlayer.HashCode)
					{
						break;
					}

					byte dieHashCode = info.HashCode;

					var enemyPlayer = MonoSingleton<BattlefieldMgr>.Inst.GetPlayerAgent(dieHashCode);
					if (enemyPlayer == null)
					{
						break;
					}

					int medal = enemyPlayer.Medal;
					// Gold depends on the victim's rank, derived from their medal count and looked
					// up in the table for the current team size.
					int rank = CfgDataCollection.GetRankEtcCfgData().GetRank(medal);
					int killGold = 0;

					GameMode gameMode = MonoSingletonAC<GameRoomMgr>.Inst.GameMode;
					if (gameMode == GameMode.PHOTON_VER_1V1)
					{
						killGold = CfgDataCollection.GetRankEtcCfgData().Get1v1KillGold(rank);
					}
					else if (gameMode == GameMode.PHOTON_VER_2V2)
					{
						killGold = CfgDataCollection.GetRankEtcCfgData().Get2v2KillGold(rank);
					}
					else if (gameMode == GameMode.PHOTON_VER_4V4)
					{
						killGold = CfgDataCollection.GetRankEtcCfgData().Get4v4KillGold(rank);
					}

					// Game modes other than 1v1, 2v2 and 4v4 leave killGold at 0, so no reward
					// text appears.
					if (killGold > 0)
					{
						//运营要求不取消显示击杀金币文字内容
						MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DisplayRewardGold(killGold);
					}
				}
			}
		}

        protected override void MissionStart()
		{
			base.MissionStart();
			
			UIMsgAtStart();
			
		}

		void UIMsgAtStart()
		{
			MonoSingletonAC<BattlefieldMsgNotifier>.Inst.InitFightStatus("Icon_Score", ScoreText);
			string gameModeName = MonoSingletonAC<GameRoomMgr>.Inst.MyActMode == ActMode.NONE
				? LocalizeUtils.GetGameModeName(MonoSingletonAC<GameRoomMgr>.Inst.GameMode)
				: LocalizeUtils.GetActModeName(MonoSingletonAC<GameRoomMgr>.Inst.MyActMode);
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
			// Only the local player's death while in watching mode leaves the room and returns to
			// the HUD page.
			if (MonoSingleton<BattlefieldMgr>.Inst.Player && hashCode == MonoSingleton<BattlefieldMgr>.Inst.Player.HashCode && MonoSingleton<BattlefieldMgr>.Inst.IsInWatching)
			{
				PhotonHelper.ClearLastPhotonRoom();
				VelviVo.PageMgr.ShowBasePage("HUDPage");
			}
		}

		public override void UpdateBattlefieldInfo(Dictionary<byte, object> info)
		{
			RedScore = info.GetInt(PhotonEventKey.PlayerInfoKey.RedScore);
			BlueScore = info.GetInt(PhotonEventKey.PlayerInfoKey.BlueScore);

			// The local player's camp comes first. Example: with Red 3 and Blue 1, a blue player
			// sees "1:3" and anyone else sees "3:1".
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
			// Fractional damage is floored, so 12.9 reads as 12; hash codes missing from the table
			// read 0.
			return _playerDamageDict.TryGetValue(hashcode, out float value) ? Mathf.FloorToInt(value) : 0;
		}
		
		public int GetPlayerBeDamage(byte hashcode)
		{
			return _playerBeDamageDict.TryGetValue(hashcode, out float value) ? Mathf.FloorToInt(value) : 0;
		}
	}
}
