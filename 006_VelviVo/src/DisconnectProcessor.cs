/*
 * Watches an online battle for loss of the Photon room and retries rejoining on a timer, pausing
 * game time until the room is joined again. Awake subscribes to the join, leave and join-failed
 * events. A room loss during battle sets _canReconnect, and Update then calls Reconnect no more
 * than once every ReconnectInterval real-time seconds. Once ReconnectCount reaches
 * MaxReconnectCount, OnReconnectFailed fires. A successful join resumes time and clears the
 * counters through StopReconnect. SecondReconnect starts another round with the second limit, and
 * Logout unsubscribes and returns to the login flow after two seconds.
 */
using System.Collections;
using DG.Tweening;
using ExitGames.Client.Photon;
using Photon;
using Photon.Pun;
using Dravinix;
using Dravinix.Audio;
using Dravinix.Config;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using ClientState = Photon.Realtime.ClientState;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class DisconnectProcessor : MonoBehaviour
{
    [ShowInInspector]
    bool Reconnecting { get; set; }
    /// <summary>
    /// Seconds of real time between attempts; static, so every instance shares it.
    /// </summary>
    private static float ReconnectInterval = 4f;
    /// <summary>
    /// Real-time stamp of the last attempt; StartRecoonect sets it to 0 so the next Update normally
    /// fires an attempt without waiting.
    /// </summary>
    float _lastReconnectTime;
    /// <summary>
    /// 是否在Awake，从而监听播放过程中的网络故障。跨服比赛需要关闭
    /// </summary>
    public bool NeedMonitorDisconnect = true;
    [ShowInInspector]
    public int MaxReconnectCount { get; private set; }
    [ShowInInspector]
    public int ReconnectCount { get; private set; }

    /// <summary>
    /// Attempt limits for the first and second rounds; Awake replaces these defaults with values
    /// from PhotonParams.
    /// </summary>
    int _firstReconnectTime = 3;
    int _secondReconnectTime = 1;
    /// <summary>
    /// Gate read by Update; it stays true while a round of attempts is active.
    /// </summary>
    bool _canReconnect;
        
    /// <summary>
    /// The flag is true when the exhausted limit equals the second-round limit, which is also true
    /// in the first round if both limits are equal.
    /// </summary>
    public System.Action<bool> OnReconnectFailed;
    /// <summary>
    /// Receives the current attempt number and the limit of the running round.
    /// </summary>
    public System.Action<int, int> OnReconnecting;
        
    // 外部通过Action而不由类自采取行动的原因是该类被使用在开始加载场景过程，场景未加载完成导致产生的UI未初始化完成
    public System.Action OnStopReconnect;

    /// <summary>
    /// Offline games destroy the component before any event is subscribed. The limits are loaded
    /// before Reset, so MaxReconnectCount starts at the loaded first limit.
    /// </summary>
    void Awake()
    {
        if (!BattleContext.IsOnlineGame())
        {
            Destroy(this);
            return;
        }
        _firstReconnectTime = PhotonParams.GetParams().FirstReconnectTime;
        _secondReconnectTime = PhotonParams.GetParams().SecondReconnectTime;
            
        Reset();
        PhotonClientHandler.OnJoinedRoomEvent += OnJoinedRoomEvent;
        PhotonClientHandler.OnLeftRoomEvent += OnLeftRoomEvent;
        PhotonClientHandler.OnJoinRandomFailedEvent += OnPhotonJoinRoomFailedEvent;
    }
        
    /// <summary>
    /// Acts only on one specific return code, and only while reconnecting. Disconnecting from the
    /// master server makes the next Reconnect take the ReconnectAndRejoin branch.
    /// </summary>
    private void OnPhotonJoinRoomFailedEvent(short returnCode)
    {
        if (Reconnecting && returnCode == 32746)
        {
            //重连失败表示这局已经没了
            //标记为离线状态
            if (PhotonNetwork.NetworkClientState == ClientState.ConnectedToMasterServer)
            {
                PhotonNetwork.Disconnect();
            }
        }
    }

    void Reset()
    {
        Reconnecting = false;
        ReconnectCount = 0;
        MaxReconnectCount = _firstReconnectTime;
    }

    /// <summary>
    /// A disconnect that happened before this component's handlers ran is still noticed: once the
    /// message queue runs, a missing connection is treated as a room loss.
    /// </summary>
    IEnumerator Start()
    {
        if (BattleContext.IsOnlineGame())
        {
            // 其他地方设置本地player CustomProperties报错
            while (!PhotonNetwork.IsMessageQueueRunning)
            {
                yield return null;
            }

            if (!PhotonNetwork.IsConnected)
            {
                OnLeftRoomEvent();
            }
        }
    }

    /// <summary>
    /// Time is paused before the Reconnecting check, so a repeated leave during a round pauses
    /// again but does not restart the attempt counter.
    /// </summary>
    void OnLeftRoomEvent()
    {
        if(!GameRoomMgr.Exist())
           return;
        if (!GameRoomMgr.Inst.IsInBattle)
        {
            return;
        }
        if (!NeedMonitorDisconnect)
        {
            return;
        }
        TimeEx.PauseTime();
        if (Reconnecting)
        {
            return;
        }
        StartRecoonect();
    }

    void StartRecoonect()
    {
        _lastReconnectTime = 0;
        _canReconnect = true;
    }

    void Update()
    {
        // Real time is compared rather than scaled game time, so attempts keep coming while the
        // game is paused.
        if (_canReconnect && Time.realtimeSinceStartup - _lastReconnectTime > ReconnectInterval)
        {
            Reconnect();
        }
    }

    /// <summary>
    /// With a limit of 3, calls one to three each count an attempt about four seconds apart. The
    /// fourth call finds ReconnectCount 3 &gt;= 3, stops the timer and raises OnReconnectFailed.
    /// </summary>
    void Reconnect()
    {
        _lastReconnectTime = Time.realtimeSinceStartup;
        Debug.Log("Begin Reconnecting");
        //离开房间之后并没有卸载公司房间地图
        Reconnecting = true;
        if (GameRoomMgr.Inst.IsInBattle)
        {
            Scene scene = SceneManager.GetSceneByName("Level3");
            //如果没有加载公司房间地图就无法加载新地图切换到主界面
            if (scene.isLoaded)
            {
                GameRoomMgr.Inst.LoadingScnenDisplyEnd = true;
                SceneManager.UnloadSceneAsync(scene);
            }
            if (ReconnectCount >= MaxReconnectCount)
            {
                _canReconnect = false;
                OnReconnectFailed?.Invoke(MaxReconnectCount == _secondReconnectTime);
            }
            else
            {
                ReconnectCount++;
                OnReconnecting?.Invoke(ReconnectCount, MaxReconnectCount);
                Debug.Log("Reconnecting ... " + PhotonNetwork.NetworkClientState);
                //修改断线重链的问题，重链后会进入到当前的场景，需要修改Player的CustomProperties
                Player player = PhotonNetwork.LocalPlayer;
                // The active scene name is written to the local player's custom properties before
                // the rejoin request.
                Hashtable h = new Hashtable();
                h.Add("CurrentScene", SceneManager.GetActiveScene().name);
                player.SetCustomProperties(h);
                // Still connected to the master server means only the room is lost, so a plain
                // RejoinRoom is used; otherwise the full ReconnectAndRejoin is used.
                if (PhotonNetwork.NetworkClientState == ClientState.ConnectedToMasterServer)
                {
                    PhotonNetwork.RejoinRoom(GameRoomMgr.Inst.RoomName);
                }else
                {
                    PhotonNetwork.ReconnectAndRejoin();
                }
            }
        }
        else
        {
            // Outside battle, attempts stop and handlers are removed by calling OnDestroy
            // directly; the component itself stays alive.
            StopReconnect();
            OnDestroy();
        }
    }

    /// <summary>
    /// Starts a fresh round that counts from zero up to the second limit.
    /// </summary>
    public void SecondReconnect()
    {
        ReconnectCount = 0;
        MaxReconnectCount = _secondReconnectTime;
        StartRecoonect();
    }

    public void Logout()
    {
        StartCoroutine(LoadToLevel1());
    }

    void StopReconnect()
    {
        Reset();
        _canReconnect = false;
        OnStopReconnect?.Invoke();
    }

    /// <summary>
    /// Time resumes only in battle, but every successful join clears the reconnect state and raises
    /// OnStopReconnect.
    /// </summary>
    void OnJoinedRoomEvent()
    {
        if (GameRoomMgr.Inst.IsInBattle)
        {
            TimeEx.ResumeTime();
        }
        StopReconnect();
    }

    /// <summary>
    /// Also called directly from Reconnect and LoadToLevel1; removing a handler that is no longer
    /// attached has no effect on a C# event.
    /// </summary>
    void OnDestroy()
    {
        PhotonClientHandler.OnJoinedRoomEvent -= OnJoinedRoomEvent;
        PhotonClientHandler.OnLeftRoomEvent -= OnLeftRoomEvent;
        PhotonClientHandler.OnJoinRandomFailedEvent -= OnPhotonJoinRoomFailedEvent;
        _canReconnect = false;
    }
        
    IEnumerator LoadToLevel1()
    {
        // Handlers are removed first, so no rejoin starts during the two-second wait.
        OnDestroy();
        yield return Yielders.GetWaitForSecondsRealtime(2f);
        BackToLevel1();
    }

    static void BackToLevel1()
    {
        // The remembered room is cleared before disconnecting.
        PhotonHelper.ClearLastPhotonRoom();
        PhotonNetwork.Disconnect();
        MonoSingleton<BGMController>.Inst.FadeOut();
        Utils.Logout();
    }
}
