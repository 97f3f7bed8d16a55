/*
 * Prepares the data and settings for Photon sessions and passes them to PhotonClient. OfflineMode
 * builds a single-player offline room from byte-keyed dictionaries. GetPlayerProperties and
 * GetCurrentPlane work out the local player's payload and plane for each mode. JoinOrCreateRoom
 * sets room options before an online connect. The last battle room is kept in PlayerPrefs as a
 * colon-separated record: SaveLastRoom writes it, HasUnfinishedBattle reads and checks it,
 * JoinUnfinishedBattle uses it to rejoin, and ClearLastPhotonRoom removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.GameFramework;
using Dravinix.Realtime;

namespace Photon
{
	public static class PhotonHelper
	{
		private const string LastRoomKey = "LastPhotonRoom";
		/// <summary>
		/// Every connect made here uses this port, so changing it affects all later
		/// JoinOrCreateRoom and JoinUnfinishedBattle calls.
		/// </summary>
		public static int Port = 5055;

		#region OfflineMode
		/// <summary>
		/// This is a coroutine, so it only runs when something steps it, such as StartCoroutine.
		/// </summary>
		public static System.Collections.IEnumerator OfflineMode(GameMode gameMode, TerrainName terrainName, Dictionary<byte, object> groupProperties = null,
			int stage = 0, string planeTrialCode = null)
		{
			// Online modes are rejected before GameRoomMgr or the connection is touched.
			if (gameMode.IsOnlineMode())
				throw new Exception(gameMode + " Not Support");

			GameRoomMgr.Inst.Reset();

			if (PhotonNetwork.IsConnected)
				PhotonNetwork.Disconnect();
			// Disconnect completes asynchronously, so the loop yields one frame at a time until
			// IsConnected turns false; only then is OfflineMode switched on.
			while (PhotonNetwork.IsConnected)
			{
				yield return null;
			}

			PhotonNetwork.OfflineMode = true;

			// A caller's dictionary is changed in place, so the caller will also see the three
			// entries added below.
			if (groupProperties == null)
				groupProperties = new Dictionary<byte, object>();
			groupProperties[47] = (int) gameMode;
			groupProperties[175] = (byte) terrainName;
			// An empty trial code counts the same as a null one here and in GetPlayerProperties.
			groupProperties[214] = !string.IsNullOrEmpty(planeTrialCode);


			// Calls with autoStart true and regionId 0, so only the autoStart branches of
			// GetCurrentPlane apply in the group modes.
			var playerData = GetPlayerProperties(gameMode, ActMode.None, stage, true, 0, planeTrialCode);
			playerData[37] = Camp.Blue;
			Dictionary<byte, object>[] players = { playerData };

			var unitData = new Dictionary<byte, object>
			{
				{186, HashCodeMgr.PlayerHashCode},
				{37, (byte) Camp.Blue},
				{0, playerData}
			};

			Dictionary<byte, object> offlineRoomData = new Dictionary<byte, object>()
			{
				{1, groupProperties},
				{0, players},
			};
			// The nested room and unit dictionaries are placed in the offline room's custom
			// properties by CreateOfflineRoom.
			PhotonClient.CreateOfflineRoom(offlineRoomData, unitData);
		}
		#endregion

		private static Dictionary<byte, object> GetPlayerProperties(GameMode gameMode, ActMode actMode, int stage, bool autoStart, int regionId, string planeTrialCode)
		{
			// Any failure in the profile or config lookups is logged and then rethrown, so the
			// caller still sees the exception.
			try
			{
				// A non-empty trial code takes the place of the mode-based choice;
				// GetRealPlaneCode also returns the skin code that is stored with the player.
				var planeCode = PlaneCodeMgr.GetRealPlaneCode(!String.IsNullOrEmpty(planeTrialCode) ? planeTrialCode : GetCurrentPlane(gameMode, actMode, stage, autoStart, regionId), out var skinCode);
				var cannonCode = ProfileMgr.WeaponProfile.ActiveCannon;
				var missileCode = ProfileMgr.WeaponProfile.ActiveMissile;
				int medal = UserProfile.Inst.Medal;
				Dictionary<byte, object> player = new Dictionary<byte, object>()
				{
					{217, RealtimeMgr.Inst.ClientId},
					{52, UserProfile.Inst.id},
					{7, UserProfile.Inst.UserAlias},
					{177, UserProfile.Inst.UserAvatar},
					{70, ServerConfig.ServerAddress.Replace("index", "Photon")},
					{188, GameConfig.Region.ToString()},
					{203, GameConfig.ChannelId},
					{48, GameConfig.Version},
					{210, GameConfig.Platform.ToString()},
					{184, CfgUpdateMgr.BasicCfgVersionCode},
					{149, planeCode},
					{56, skinCode},
					{189, cannonCode},
					{190, missileCode},
					{191, UserProfile.Inst.Level},
					{47, (int) gameMode},
					{66, (int) actMode},
					{67, stage},
					{182, medal},
				};

				// Team entries are only present for players in a team, so readers must treat those
				// keys as optional.
				if (UserProfile.Inst.InTeam)
				{
					player[69] = UserProfile.Inst.TeamId;
					player[181] = ProfileMgr.TeamProfile.TeamName;
					player[180] = ProfileMgr.TeamProfile.TeamAvatar;
				}

				return player;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				throw;
			}
		}

		public static List<string> GetPlanesRequiredCategory(PlaneCategory requiredCategory)
		{
			return ProfileMgr.AirbaseProfile.GetAttackPlanes(requiredCategory);
		}

		public static string GetCurrentPlane(GameMode gameMode, ActMode actMode, int stage, bool autoStart = false, int regionId = 0)
		{
			// Any ActMode other than None decides the plane, whatever gameMode is. Four acts map
			// to a category, and any other act falls back to the current plane or its egg plane.
			if (actMode != ActMode.None)
			{
				PlaneCategory planeCategory;
				switch (actMode)
				{
					case ActMode.Tournament:
						planeCategory = PlaneCategory.Campaign;
						break;
					case ActMode.SkyWar:
						planeCategory = PlaneCategory.CampaignFinal;
						break;
					case ActMode.SeasonExtra:
						planeCategory = PlaneCategory.CampaignUltimateNormal;
						break;
					case ActMode.TerritoryProject:
						planeCategory = PlaneCategory.CampaignUltimateFinal;
						break;
					default:
					{
						var currentPlane = ProfileMgr.LocalUserProfile.CurrentPlane;
						var eggPlane = ProfileMgr.LocalUserProfile.GetEggPlane(currentPlane);
						if (!string.IsNullOrEmpty(eggPlane))
							return eggPlane;
						return currentPlane;
					}
				}

				return ProfileMgr.LocalUserProfile.GetChoosePlane_CommonPayActivity(planeCategory);
			}

			switch (gameMode)
			{
				case GameMode.CampaignUltimate:
					// Stage 6 and above picks the final category and stage 5 picks normal. For
					// Campaign below, stage 5 and above picks final and stage 4 picks the base
					// category.
					return ProfileMgr.LocalUserProfile.GetChoosePlane_LtGenVictor(stage > 5
						? PlaneCategory.CampaignUltimateFinal
						: PlaneCategory.CampaignUltimateNormal);
				case GameMode.Campaign:
					return ProfileMgr.LocalUserProfile.GetChoosePlane_ColSato(stage > 4
						? PlaneCategory.CampaignFinal
						: PlaneCategory.Campaign
					);
				case GameMode.PHOTON_VER_4V4:
				case GameMode.PHOTON_VER_2V2:
				case GameMode.PHOTON_VER_1V1:
				{
					var planeCode = "";
					// With autoStart the profile's current plane, or its egg plane, is returned
					// without consulting Han.
					if (autoStart)
					{
						var defaultPlane = ProfileMgr.PlaneProfile.CurrentPlane;
						planeCode = ProfileMgr.LocalUserProfile.GetEggPlane(defaultPlane);
						if (!string.IsNullOrEmpty(planeCode))
							return planeCode;
						return defaultPlane;
					}

					string lastPlane = null;
					if (Han.Exist())
					{
						lastPlane = Han.Inst.CurrentPlaneCode;
						planeCode = Han.Inst.CurrentEggPlaneCode;
					}

					// Han's plane is replaced by the group choice only when it is not owned and
					// the egg plane also can't be used.
					if (!ProfileMgr.PlaneProfile.IsPlaneOwned(lastPlane) && !ProfileMgr.EggPlaneProfile.CanUseEggPlane(planeCode))
						lastPlane = ProfileMgr.LocalUserProfile.GetChoosePlane_Group(gameMode);
					if (!string.IsNullOrEmpty(planeCode) && !ProfileMgr.EggPlaneProfile.CanUseEggPlane(planeCode))
					{
						planeCode = string.Empty;
					}

					if (string.IsNullOrEmpty(lastPlane))
						lastPlane = CfgDataCollection.GetPlaneEtcInfoCfgData()
							.GetBasicPlaneByPlaneCategory(PlaneCategory.None);
					// A usable egg plane wins over lastPlane. If both end up empty, lastPlane has
					// already been filled with the basic plane for category None.
					if (!string.IsNullOrEmpty(planeCode))
					{
						return planeCode;
					}

					return lastPlane;
				}

				case GameMode.TerritoryProject:
					var category = CfgDataCollection.GetRealTerritoryCfgData().GetTerritoryPlaneCategory(regionId);
					return ProfileMgr.LocalUserProfile.GetChoosePlane($"{GameMode.TerritoryProject}", category, true);

				default:
				{
					var planeCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(ProfileMgr.LocalUserProfile.CurrentPlane, false);
					if (!string.IsNullOrEmpty(planeCode))
						return planeCode;
					return ProfileMgr.LocalUserProfile.CurrentPlane;
				}
			}
		}

		/// <summary>
		/// Asynchronously joins an existing room or creates a new one on a Photon server with specified configurations.
		/// </summary>
		/// <param name="server">The Photon server address to connect to.</param>
		/// <param name="roomName">The name of the room to join or create.</param>
		/// <param name="roomData">JSON data containing details about the room configuration.</param>
		/// <param name="encrypt">Specifies whether data transmission within the room should be encrypted.</param>
		/// <returns>True if the room is successfully joined or created, otherwise false.</returns>
		public static async Task<bool> JoinOrCreateRoom(string server, string roomName, string roomData, bool encrypt = true)
		{
			var options = GetRoomOptions();

			byte[] roomPara = System.Text.Encoding.UTF8.GetBytes(roomData);
			// These properties replace any that GetRoomOptions set. The room data travels as UTF-8
			// bytes and the encrypt flag as the integer 1 or 0.
			options.CustomRoomProperties = new Hashtable { { "RoomData", roomPara }, { "Encrypt", encrypt ? 1 : 0 }, { "ServerRegion", GameConfig.ServerRegion.ToString() } };
			// Every custom property key is also made visible in the lobby.
			options.CustomRoomPropertiesForLobby = options.CustomRoomProperties.Keys.Select(k => (string)k).ToArray();
            PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { "CurrentScene", SceneManager.GetActiveScene().name } });

			return await PhotonClient.ConnectToPhotonAndJoinOrCreateRoomAsync(server, Port, roomName, options, TypedLobby.Default);
		}

		public static RoomOptions GetRoomOptions()
		{
			var param = PhotonParams.GetParams();
			RoomOptions options = new RoomOptions();
			options.IsVisible = false;
			options.EmptyRoomTtl = param.EmptyRoomTtl;
			// In Photon a PlayerTtl of -1 keeps a disconnected player's slot with no time limit,
			// so RejoinRoom in JoinUnfinishedBattle stays possible.
			options.PlayerTtl = -1;
			options.Plugins = new []{param.PluginName};
			return options;
		}

		private static bool HasUnfinishedBattle(out string serverAddress, out string roomName)
		{
			string lastRoom = PlayerPrefs.GetString(LastRoomKey, string.Empty);

			//读取最新的战斗信息
			if (!string.IsNullOrEmpty(lastRoom))
			{
				Debug.LogFormat("LastRoom : [{0}] ", lastRoom);
				// The record format is server:room:expiry with an optional user hash, as
				// SaveLastRoom writes it. A server address that contains a colon splits into too
				// many parts, and the record is then cleared.
				string[] infos = lastRoom.Split(':');
				if (infos.Length == 3 || infos.Length == 4)
				{
					//检查过期时间是否到了
					long.TryParse(infos[2], out var expTime);
					if (TimeManager.Inst.ServerTimestamp < expTime)
					{
						// A record with three parts is accepted for any user; a record with four
						// parts is accepted only for the user whose hash matches.
						if(infos.Length == 3 || Dravinix.Identifys.UserIdMd5 == infos[3])
						{
							//有战斗，并且没过期
							serverAddress = infos[0];
							roomName = infos[1];
							return true;
						}
					}
				}

				//需要clean
				ClearLastPhotonRoom();
			}

			serverAddress = null;
			roomName = null;
			return false;
		}

		/// <summary>
		/// Attempts to rejoin an unfinished battle by connecting to a Photon-First server.
		/// </summary>
		/// <returns>Returns true if successfully rejoined the battle, otherwise false.</returns>
		public static async Task<bool> JoinUnfinishedBattle()
		{
			if (HasUnfinishedBattle(out var lastServerAddress, out var lastRoomName))
			{
				PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { "CurrentScene", SceneManager.GetActiveScene().name } });
                var connectFirstResult = await PhotonClient.ConnectToPhotonAndRejoinRoomAsync(lastServerAddress, Port, lastRoomName, false);

				if (!connectFirstResult)
				{
					// On failure the record is removed, so the next call will not try the same
					// room again, and any half-open connection is dropped.
					ClearLastPhotonRoom();
					//Failed to connect, might be not responding. Retreat current connection.
					PhotonNetwork.Disconnect();
				}

				return connectFirstResult;
			}

			return false;
		}

		public static void ClearLastPhotonRoom()
		{
			PlayerPrefs.DeleteKey(LastRoomKey);
			PlayerPrefs.Save();
			Debug.Log($"ClearLastPhotonRoom");
		}

		public static void SaveLastRoom(string server, string roomName, long expireAt)
		{
			// An expireAt of zero or less leaves any existing record unchanged.
			if (expireAt > 0)
			{
				PlayerPrefs.SetString(LastRoomKey, server + ":" + roomName + ":" + expireAt + ":" + Dravinix.Identifys.UserIdMd5);
				PlayerPrefs.Save();
			}
		}
	}
}
