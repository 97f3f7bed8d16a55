using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace Photon
{
	public static class PhotonClient
	{
		static PhotonClient()
		{
			// Created once, on first use of this class, so that client state changes and join
			// failures are forwarded to the events the methods below subscribe to.
			new GameObject("PhotonClientHandler", typeof(PhotonClientHandler));
		}

		public static void CreateOfflineRoom(Dictionary<byte, object> data, Dictionary<byte, object> unitData)
		{
			// Offline mode has to be on before CreateRoom, so PUN builds the room locally and no
			// server is contacted.
			PhotonNetwork.OfflineMode = true;
			// The two dictionaries travel as custom room properties under these keys; anything
			// reading the offline room must use the same key names.
			RoomOptions roomOptions = new RoomOptions() { MaxPlayers = 1, CustomRoomProperties = new Hashtable { { "OfflineRoomData",data }, { "OfflineUnitData",unitData } } };
			PhotonNetwork.CreateRoom(null, roomOptions);
		}

		/// <summary>
		/// Set only after a Disconnect issued here. The next Disconnected state then means
		/// "reconnect to the new server" and not "connection lost".
		/// </summary>
		static bool _changingMasterServer = false;

		/// <summary>
		/// Asynchronously connects to a Photon-first server using the specified server address and port.
		/// If the client is in a valid state to connect to the specified server, the method returns true.
		/// Otherwise, it disconnects from the current server, connects to the new server, and returns the result of the connection attempt.
		/// </summary>
		/// <param name="serverAddress">The address of the Photon server to connect to.</param>
		/// <param name="port">The port number of the Photon server to connect to.</param>
		/// <returns>A task that represents the asynchronous connect operation. The task result contains true if the connection is successful, otherwise false.</returns>
		public static Task<bool> ConnectToPhotonAsync(string serverAddress, int port)
		{
			_changingMasterServer = false;
			// Compared with MasterServerAddress in "host:port" form, so an address that already
			// carries a port will never match and will always force a reconnect.
			string serverAddressWithPort = serverAddress + ":" + port;
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			Action<ClientState> onClientStateChanged = null;
			// A state machine driven by client state changes. Each terminal branch unsubscribes
			// before completing the task, so a later state change cannot touch this finished
			// attempt. TrySetResult keeps a second completion from throwing.
			onClientStateChanged = (state) =>
			{
				switch (state)
				{
					case ClientState.PeerCreated:
						// PeerCreated counts as failure only if the client has already dropped
						// back to Disconnected.
						if (PhotonNetwork.NetworkClientState == ClientState.Disconnected)
						{
							PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
							tcs.TrySetResult(false);
						}
						break;
					// While inside a room the master server cannot be switched. Leaving returns
					// the client to the master server, where the address check below runs again.
					case ClientState.Joined:
						if (PhotonNetwork.LeaveRoom())
						{
							// Successfully leaved the connection, the callback will be called when the connection is disconnected.
						}
						else
						{
							PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
							tcs.TrySetResult(false);
						}
						break;
					// A disconnect that this method did not request ends the attempt as a failure.
					case ClientState.Disconnected:
						if (_changingMasterServer)
						{
							_changingMasterServer = false;
							if (!PhotonNetwork.ConnectToMaster(serverAddress, port, ""))
							{
								PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
								tcs.TrySetResult(false);
							}
						}
						else
						{
							PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
							tcs.TrySetResult(false);
						}

						break;
					case ClientState.ConnectedToMasterServer:
						// Offline mode counts as connected to any address.
						if (PhotonNetwork.OfflineMode || PhotonNetwork.NetworkingClient.MasterServerAddress == serverAddressWithPort)
						{
							// 如果是已经在和目标服务器交互，直接连接成功结束
							PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
							tcs.TrySetResult(true);
						}
						else
						{
							// 如果和目标服务器不同，就自动Disconnect再连接
							PhotonNetwork.Disconnect();
							// The flag is set after Disconnect, so it is already true when the
							// Disconnected state arrives through the handler.
							_changingMasterServer = true;
						}
						break;
					default:
						if (PhotonNetwork.NetworkClientState == ClientState.Disconnected)
						{
							PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
							tcs.TrySetResult(false);
						}
						break;
				}
			};

			// Subscribe before inspecting the current state or starting any operation, so no state
			// change raised by those operations is missed.
			PhotonClientHandler.OnClientStateChangedEvent += onClientStateChanged;

			// The current state is handled directly, because a client that is already settled may
			// never raise another state change.
			var state = PhotonNetwork.NetworkClientState;
			switch (state)
			{
				case ClientState.Joined:
					if (PhotonNetwork.LeaveRoom())
					{
						// Successfully leaved the connection, the callback will be called when the connection is disconnected.
					}
					else
					{
						PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
						tcs.TrySetResult(false);
					}
					break;
				case ClientState.ConnectedToMasterServer:
					if (PhotonNetwork.OfflineMode || PhotonNetwork.NetworkingClient.MasterServerAddress == serverAddressWithPort)
					{
						// 如果是已经在和目标服务器交互，直接连接成功结束
						PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
						tcs.TrySetResult(true);
					}
					else
					{
						// 如果和目标服务器不同，就自动Disconnect再连接
						PhotonNetwork.Disconnect();
						_changingMasterServer = true;
					}
					break;
				default:
					// Any other state is treated as in transit, and its outcome is left to the
					// state-change handler.
					if (PhotonNetwork.NetworkClientState == ClientState.Disconnected ||
						PhotonNetwork.NetworkClientState == ClientState.PeerCreated)
					{
						if (!PhotonNetwork.ConnectToMaster(serverAddress, port, ""))
						{
							PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
							tcs.TrySetResult(false);
						}
					}
					break;
			}
			return tcs.Task;
		}

		/// <summary>
		/// Asynchronously connects to a Photon-first server and creates a room.
		/// If the connection and room creation are successful, return true; otherwise false.
		/// </summary>
		/// <param name="serverAddress">The address of the Photon-first server to connect to.</param>
		/// <param name="port">The port number of the Photon-first server to connect to.</param>
		/// <param name="roomName">The name of the room to create.</param>
		/// <param name="roomOptions">Options for room settings.</param>
		/// <param name="typedLobby">The lobby object to associate the room with.</param>
		/// <returns>Returns true if the connection and room creation are successful, otherwise false.</returns>
		public static async Task<bool> ConnectToPhotonAndCreateRoomAsync(string serverAddress, int port, string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
		{
			if (PhotonNetwork.NetworkClientState == ClientState.Joined)
			{
				// When no name is given, the server assigns a GUID as the room name, with or
				// without braces. Sitting in any room named that way is then taken as already
				// created. The && binds tighter than ||, so this pattern test applies only when
				// roomName is null.
				if (PhotonNetwork.CurrentRoom.Name == roomName || roomName == null &&
					Regex.IsMatch(PhotonNetwork.CurrentRoom.Name, @"^(\{{0,1}([0-9a-fA-F]){8}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){12}\}{0,1})$"))
				{
					//已经在Photon-first服务器上指定的Room，不需要继续Create了
					return true;
				}
			}
			var connectResult = await ConnectToPhotonAsync(serverAddress, port);
			if (connectResult)
			{
				return await CreatRoomAsync(roomName, roomOptions, typedLobby);
			}

			return connectResult;
		}

		/// <summary>
		/// Asynchronously connects to a Photon-first server and tries to rejoin the specified room.
		/// </summary>
		/// <param name="serverAddress">The address of the Photon-first server.</param>
		/// <param name="port">The port number of the Photon-first server.</param>
		/// <param name="roomName">The name of the room to rejoin.</param>
		/// <returns>Returns true if the connection and rejoin are successful, otherwise false.</returns>
		public static async Task<bool> ConnectToPhotonAndRejoinRoomAsync(string serverAddress, int port, string roomName, bool rejoinOnly)
		{
			var connectResult = await ConnectToPhotonAsync(serverAddress, port);
			if (connectResult)
			{
				connectResult = await RejoinRoomAsync(roomName, rejoinOnly);
			}

			return connectResult;
		}

		/// <summary>
		/// 异步连接到 Photon-first 服务器并尝试加入指定的房间。
		/// </summary>
		/// <param name="serverAddress">Photon-first 服务器的地址。</param>
		/// <param name="port">Photon-first 服务器的端口号。</param>
		/// <param name="roomName">要加入的房间的名称。</param>
		/// <returns>如果连接和加入成功则返回 true，否则返回 false。</returns>
		public static async Task<bool> ConnectToPhotonAndJoinRoomAsync(string serverAddress, int port, string roomName)
		{
			var connectResult = await ConnectToPhotonAsync(serverAddress, port);

			if (connectResult)
			{
				return await JoinRoomAsync(roomName);
			}

			return connectResult;
		}

		/// <summary>
		/// Asynchronously creates a room and returns a task indicating whether the creation was successful.
		/// </summary>
		/// <param name="roomName">Name of the room to create.</param>
		/// <param name="roomOptions">Options for room settings.</param>
		/// <param name="typedLobby">Typed lobby object.</param>
		/// <returns>A task indicating whether the room creation was successful or not.</returns>
		private static Task<bool> CreatRoomAsync(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			var onClientStateChanged = MonitorClientStateChange(tcs);

			// A false return means the operation was never sent, so no state change will follow.
			// The listener is removed here and the task fails at once.
			if (!PhotonNetwork.CreateRoom(roomName, roomOptions, typedLobby))
			{
				PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
				tcs.TrySetResult(false);
			}

			return tcs.Task;
		}

		/// <summary>
		/// Asynchronously join a random room.
		/// </summary>
		/// <param name="typedLobby">Type of the lobby.</param>
		/// <param name="sqlLobbyFilter">Filter for the lobby.</param>
		/// <returns>A Task indicating whether the random room joining was successful.</returns>
		private static Task<bool> JoinRandomRoomAsync(TypedLobby typedLobby, string sqlLobbyFilter)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			var onClientStateChanged = MonitorClientStateChange(tcs);
			// A random-join failure does not return the client to a state that reliably completes
			// the task, so the failure callback is watched separately. Each path removes both
			// listeners.
			Action<Int16> onPhotonRandomJoinFailed = null;
			onPhotonRandomJoinFailed = (Int16 objects) =>
			{
				PhotonClientHandler.OnJoinRandomFailedEvent -= onPhotonRandomJoinFailed;
				PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
				tcs.TrySetResult(false);
			};

			PhotonClientHandler.OnJoinRandomFailedEvent += onPhotonRandomJoinFailed;
			// Only rooms with free slots in the given lobby that match sqlLobbyFilter are
			// candidates. No expected properties and no max-player limit are applied.
			if (!PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, typedLobby, sqlLobbyFilter))
			{
				PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
				PhotonClientHandler.OnJoinRandomFailedEvent -= onPhotonRandomJoinFailed;
				tcs.TrySetResult(false);
			}

			return tcs.Task;
		}

		private static Task<bool> JoinRoomAsync(string roomName)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			var onClientStateChanged = MonitorClientStateChange(tcs);
			if (!PhotonNetwork.JoinRoom(roomName))
			{
				PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
				tcs.TrySetResult(false);
			}

			return tcs.Task;
		}

		/// <summary>
		/// With rejoinOnly false, PUN may fall back to an ordinary join when this actor has no slot
		/// left in the room.
		/// </summary>
		private static Task<bool> RejoinRoomAsync(string roomName, bool rejoinOnly)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			var onClientStateChanged = MonitorClientStateChange(tcs);

			if (!PhotonNetwork.RejoinRoom(roomName, rejoinOnly))
			{
				PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
				tcs.TrySetResult(false);
			}

			return tcs.Task;
		}

		private static Task<bool> JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
		{

			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			var onClientStateChanged = MonitorClientStateChange(tcs);

			if (!PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, typedLobby))
			{
				PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
				tcs.TrySetResult(false);
			}

			return tcs.Task;
		}

		/// <summary>
		/// Asynchronously connects to a Photon-first server and joins or creates a room.
		/// </summary>
		/// <param name="serverAddress">The address of the Photon server to connect to.</param>
		/// <param name="port">The port of the Photon server to connect to.</param>
		/// <param name="roomName">The name of the room to join or create.</param>
		/// <param name="roomOptions">The options for the room.</param>
		/// <param name="typedLobby">The lobby object to associate the room with.</param>
		/// <returns>A Task representing the asynchronous operation. The task result is a boolean indicating success.</returns>
		public static async Task<bool> ConnectToPhotonAndJoinOrCreateRoomAsync(string serverAddress, int port, string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
		{
			var connectResult = await ConnectToPhotonAsync(serverAddress, port);
			if (connectResult)
			{
				return await JoinOrCreateRoom(roomName, roomOptions, typedLobby);
			}

			return connectResult;
		}

		/// <summary>
		/// Shared completion rules for room operations. Joined means success. Returning to the
		/// master server or disconnecting means the operation failed. Other intermediate states are
		/// ignored.
		/// </summary>
		private static Action<ClientState> MonitorClientStateChange(TaskCompletionSource<bool> tcs)
		{
			Action<ClientState> onClientStateChanged = null;
			onClientStateChanged = (state) =>
			{
				switch (state)
				{
					case ClientState.Joined:
						PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
						tcs.TrySetResult(true);
						break;
					case ClientState.ConnectedToMasterServer:
						PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
						tcs.TrySetResult(false);
						break;
					case ClientState.Disconnected:
						PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
						tcs.TrySetResult(false);
						break;
					case ClientState.PeerCreated:
						if (PhotonNetwork.NetworkClientState == ClientState.Disconnected)
						{
							//从连接状态下无法直接进入这个状态，只有可能是从Disconnected而来
							PhotonClientHandler.OnClientStateChangedEvent -= onClientStateChanged;
							tcs.TrySetResult(false);
						}

						break;
				}
			};

			PhotonClientHandler.OnClientStateChangedEvent += onClientStateChanged;
			return onClientStateChanged;
		}

		public static bool ShowLog = false;
		public static void RaiseEvent(byte eventCode, object eventContent = null, bool sendReliable = true, RaiseEventOptions options = default(RaiseEventOptions))
		{
			if (ShowLog)
			{
				// Codes 47, 48 and 49 are kept out of the log even when logging is on.
				if (eventCode != 48 && eventCode != 49 && eventCode != 47)
				{
					Debug.Log("RaiseEvent : " + PlaneEventCode.CodeToString(eventCode) + " " + eventContent.ToStringExt() + "\n" + Time.realtimeSinceStartup);
				}
			}

			//  离线模式不发送消息给服务器
			if (PhotonNetwork.OfflineMode)
			{
				// In offline mode the event goes straight to the local plugin instance, so game
				// logic sees it without a server.
				PhotonPluginServer.Inst.OnRaiseEvent(eventCode, eventContent);
			}
			else
			{
				PhotonNetwork.NetworkingClient.OpRaiseEvent(eventCode, eventContent, options ?? RaiseEventOptions.Default, sendReliable ? SendOptions.SendReliable : SendOptions.SendUnreliable);
				// Dispatching right away pushes the queued operation out now and not on the next
				// service tick.
				if (PhotonClientHandler.Inst != null)
					PhotonClientHandler.Inst.Dispatch();
			}
		}
	}
}
