/*
 * Keeps one object that lasts across scenes and is registered for Photon connection and
 * matchmaking callbacks. It logs each callback when ShowLog is set and passes on the ones other
 * code needs through static events, so listeners need no reference to the instance. Each
 * LateUpdate it also checks the client state and raises OnClientStateChangedEvent when it has
 * changed. When SendEventImmediately is on, it also flushes outgoing commands if Dispatch was
 * called since the last flush. Callbacks arrive only between OnEnable and OnDisable, while the
 * object is registered.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Dravinix;
using Object = UnityEngine.Object;

/// <summary>
/// 简化 Photon 通讯接口
/// </summary>
public class PhotonClientHandler : MonoSingletonAC<PhotonClientHandler>, IConnectionCallbacks, IMatchmakingCallbacks
{
    /// <summary>
    /// 收发数据
    /// </summary>
    private int _dispatchCount = 0;

    /// <summary>
    /// Last state seen by LateUpdate; it starts at PeerCreated, so the first different state read
    /// from PhotonNetwork raises the event.
    /// </summary>
    [ShowInInspector]
    private ClientState _clientState = ClientState.PeerCreated;

    /// <summary>
    /// When false, Dispatch calls still raise the count, but nothing is flushed here and the
    /// counter is never reset.
    /// </summary>
    public bool SendEventImmediately;

    public static event Action<ClientState> OnClientStateChangedEvent;

    public static event Action<short> OnJoinRandomFailedEvent;

    public static event Action OnJoinedRoomEvent;

    public static event Action OnLeftRoomEvent;

    public static event Action<short> OnJoinRoomFailedEvent;

    public static event Action OnDisconnectedFromPhotonEvent;

    public bool ShowLog = true;

    /// <summary>
    /// Renames the object and keeps it across scene loads, so its callback registration and events
    /// survive scene changes.
    /// </summary>
    protected override void Construct()
    {
        gameObject.name = "PhotonClientHandler";
        DontDestroyOnLoad(gameObject);
    }

    private void OnEnable()
    {
        PhotonNetwork.AddCallbackTarget(this);
    }

    private void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    /// <summary>
    /// 允许发送
    /// </summary>
    public void Dispatch()
    {
        // Several calls in one frame lead to one flush in LateUpdate: three calls give a count of
        // 3 but a single SendOutgoingCommands.
        _dispatchCount++;
    }

    [ShowInInspector]
    public int ServerTimestamp => PhotonNetwork.ServerTimestamp;

    [ShowInInspector]
    public double Time => PhotonNetwork.Time;

    [ShowInInspector]
    public static bool IsConnected => PhotonNetwork.IsConnected;

    [ShowInInspector]
    public static string MasterServerAddress => PhotonNetwork.NetworkingClient != null
        ? PhotonNetwork.NetworkingClient.MasterServerAddress
        : "<not connected>";

    /// <summary>
    /// Number of handlers subscribed to OnClientStateChangedEvent, or 0 when there are none.
    /// </summary>
    [ShowInInspector]
    public static int InvocationListOfClientStateChangedEvent
        => OnClientStateChangedEvent == null ? 0 : OnClientStateChangedEvent.GetInvocationList().Length;

    private void LateUpdate()
    {
        if (SendEventImmediately)
        {
            if (_dispatchCount > 0)
            {
                _dispatchCount = 0;
                // Pushes queued Photon commands out in this frame instead of waiting for the next
                // regular send.
                PhotonNetwork.NetworkingClient.LoadBalancingPeer.SendOutgoingCommands();
            }
        }

        // Only the state at LateUpdate time is compared, so a state entered and left within one
        // frame is not reported.
        if (PhotonNetwork.NetworkClientState != _clientState)
        {
            _clientState = PhotonNetwork.NetworkClientState;
            OnClientStateChangedEvent?.Invoke(_clientState);
        }
    }

    public void OnConnected()
    {
        if (ShowLog)
        {
            Debug.Log("OnConnected");
        }
    }

    public void OnConnectedToMaster()
    {
        if (ShowLog)
        {
            Debug.Log("OnConnectedToMaster");
        }
    }

    public void OnDisconnected(DisconnectCause cause)
    {
        if (ShowLog)
        {
            Debug.Log("OnDisconnected");
        }

        // Raised for every disconnect cause; the cause itself is not passed on to listeners.
        OnDisconnectedFromPhotonEvent?.Invoke();
    }

    public void OnRegionListReceived(RegionHandler regionHandler)
    {
        if (ShowLog)
        {
            Debug.Log("OnRegionListReceived");
        }
    }

    public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
    {
        if (ShowLog)
        {
            Debug.Log("OnCustomAuthenticationResponse : " + data.ToStringExt());
        }
    }

    public static event Action<string> OnCustomAuthenticationFailedEvent;

    public void OnCustomAuthenticationFailed(string debugMessage)
    {
        if (ShowLog)
        {
            Debug.Log("OnCustomAuthenticationResponse : " + debugMessage);
        }

        OnCustomAuthenticationFailedEvent?.Invoke(debugMessage);
    }

    public void OnFriendListUpdate(List<FriendInfo> friendList)
    {
    }

    public void OnCreatedRoom()
    {
        if (ShowLog)
        {
            Debug.Log("OnCreatedRoom");
        }
    }

    public void OnCreateRoomFailed(short returnCode, string message)
    {
        if (ShowLog)
        {
            Debug.Log("OnCreateRoomFailed : " + returnCode + "\n" + message);
        }
    }

    public void OnJoinedRoom()
    {
        if (ShowLog)
        {
            Debug.Log("OnJoinedRoom");
        }

        OnJoinedRoomEvent?.Invoke();
    }

    public void OnJoinRoomFailed(short returnCode, string message)
    {
        if (ShowLog)
        {
            Debug.Log("OnJoinRoomFailed : " + returnCode + "\n" + message);
        }

        // Only the return code is passed on; the message is logged but not forwarded.
        OnJoinRoomFailedEvent?.Invoke(returnCode);
    }

    public void OnJoinRandomFailed(short returnCode, string message)
    {
        if (ShowLog)
        {
            Debug.Log("OnPhotonRandomJoinFailed : " + returnCode + "\n" + message);
        }

        OnJoinRandomFailedEvent?.Invoke(returnCode);
    }

    public void OnLeftRoom()
    {
        if (ShowLog)
        {
            Debug.Log("OnLeftRoom");
        }

        OnLeftRoomEvent?.Invoke();
    }

    protected override void Release()
    {
    }
}
