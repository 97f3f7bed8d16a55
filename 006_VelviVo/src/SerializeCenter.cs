/*
 * Generic singleton component that batches the sync states of locally owned models into one Photon
 * event, and buffers and replays the states received for mirrored models. While in a room and in
 * battle, each Update runs Serialize at the current send interval. OnUpdate then drives mirrors
 * toward a render time held back by an adaptive delay, and the send rate is retuned from ping at
 * most once a second. Deserialize pushes each valid received state onto a 30-slot history for its
 * hash and recomputes the target delay. Models join through Register and leave through UnRegister;
 * leaving the room or going offline wipes every buffer.
 */
using ExitGames.Client.Photon;
using Photon;
using Photon.Pun;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Network;

public abstract class SerializeCenter<T, V> : MonoBehaviour
    where T : ISyncState
    where V : SerializeCenter<T, V>
{
    [ShowInInspector]
    private int _updateIntervalOnSerialize = 100;

    [ShowInInspector]
    private int _nextSendTickCountOnSerialize;

    /// <summary>
    /// Maps a ping threshold in milliseconds to a send rate; it is copied from PhotonParams in
    /// Awake and read by GetSendRateOnSerialize.
    /// </summary>
    private Dictionary<int, int> _sendRateSerializeOfPing = new Dictionary<int, int>();

    [SerializeField]
    private bool _autoAdjust = true;

    /// <summary>
    /// 序列化模块
    /// </summary>
    public List<ISerializeModel<T>> SerializeModels = new List<ISerializeModel<T>>();

    /// <summary>
    /// 序列化每一发出去的
    /// </summary>
    private Dictionary<int, T> _lastSerializeModelData = new Dictionary<int, T>();

    /// <summary>
    /// 内存优化
    /// </summary>
    private TransformSyncData<T> _transformSyncData = new TransformSyncData<T> { States = new T[100], };

    /// <summary>
    /// key:HashCode,value:原始数据
    /// </summary>
    private Dictionary<byte, T[]> _bufferedStates = new Dictionary<byte, T[]>();

    /// <summary>
    /// 数据是否过期
    /// </summary>
    private Dictionary<byte, int> _timestampCounts = new Dictionary<byte, int>();

    /// <summary>
    /// 上次插值时间
    /// </summary>
    [ShowInInspector]
    private double _lastInterpolationDelay = 0.2;

    /// <summary>
    /// 上次外插时间
    /// </summary>
    private Dictionary<int, double> _lastExtrapolationTimestamps = new Dictionary<int, double>();

    protected abstract byte EventCode { get; }

    protected abstract bool IsValid(T transformState);

    [ShowInInspector("发送频率", AttributeColor.Orange, true)]
    public int SerializationRate
    {
        // Integer division: an interval of 100 gives 10, and an interval of 30 gives 33.
        get { return 1000 / _updateIntervalOnSerialize; }

        set
        {
            // The rate is capped at Photon's overall send rate. It must be positive, because a
            // value of 0 makes the division below throw.
            if (value > PhotonNetwork.SendRate)
            {
                Debug.LogError("Error: Can not set the OnSerialize rate higher than the overall SendRate.");
                value = PhotonNetwork.SendRate;
            }

            // For example, 15 gives an interval of 66 ms, and the getter then reports 15.
            _updateIntervalOnSerialize = 1000 / value;
        }
    }

    /// <summary>
    /// Uses the stored instance first, then searches the scene, and as a last resort creates a new
    /// GameObject carrying V.
    /// </summary>
    public static V Inst
    {
        get
        {
            if (_instance == null)
            {
                var type = typeof(V);
                _instance = FindObjectOfType(type) as V;

                if (_instance == null)
                {
                    Debug.LogWarning("No instance of " + type + ", a temporary one is created.");
                    _instance =
                        new GameObject("A Temp Instance of " + type, type).GetComponent<V>();

                    if (_instance == null)
                    {
                        Debug.LogError("Problem during the creation of " + type);
                    }
                }
            }

            return _instance;
        }
    }

    private static V _instance;

    /// <summary>
    /// Unlike Inst, this never finds or creates an instance.
    /// </summary>
    public static bool Exist()
    {
        return _instance != null;
    }

    protected virtual void Awake()
    {
        // The first Awake claims the singleton; a later instance still runs but cannot be reached
        // through Inst.
        if (_instance == null)
        {
            _instance = this as V;
        }

        // Both handlers prune null entries from the model list.
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        _photonParams = PhotonParams.GetParams();
        _sendOptions = new SendOptions
        {
            Channel = _photonParams.SerializeChannel,
            Encrypt = _photonParams.SerializeEncrypt,
            Reliability = _photonParams.SerializeReliability
        };
        foreach (var sendRate in _photonParams.SendRateSerializeOfPing)
        {
            _sendRateSerializeOfPing.Add(sendRate.Key, sendRate.Value);
        }

        PhotonNetwork.SendRate = _photonParams.SendRate;

        // Fleet strike mode swaps in a 40-slot send buffer, lowering the cap on states per event.
        if (GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode))
        {
            //初始化内存对象
            _transformSyncData = new TransformSyncData<T> { States = new T[40], };
        }
    }

    private float _lastAdjustTime;

    private void AutoAdjustSendRate()
    {
        var curTime = Time.time;
        // Retunes at most once per second of game time.
        if (curTime - _lastAdjustTime > 1)
        {
            _lastAdjustTime = curTime;
            // With one player in the room and a positive OnePlayerSendRate, that fixed rate is
            // used and auto adjustment stops.
            if (PhotonNetwork.CurrentRoom.PlayerCount == 1 && _photonParams.OnePlayerSendRate > 0)
            {
                _autoAdjust = false;
                SerializationRate = _photonParams.OnePlayerSendRate;
            }
            else
            {
                var ping = PhotonNetwork.GetPing();
                SerializationRate = GetSendRateOnSerialize(ping);
            }
        }
    }

    /// <summary>
    /// Starts from MaxSendRateSerialize and keeps the lowest rate among entries whose threshold is
    /// at or above the ping. With max 30 and a table of {100:20, 200:10}, a ping of 250 keeps 30
    /// and a ping of 150 gives 10.
    /// </summary>
    private int GetSendRateOnSerialize(int ping)
    {
        int sendRate = _photonParams.MaxSendRateSerialize;
        foreach (var sendRatePing in _sendRateSerializeOfPing)
        {
            if (ping <= sendRatePing.Key && sendRate > sendRatePing.Value)
                sendRate = sendRatePing.Value;
        }

        return sendRate;
    }

    private void OnDestroy()
    {
        // Clearing the static makes Inst search or create again.
        _instance = null;

        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    private void OnSceneUnloaded(Scene scene)
    {
        CheckNullMode();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        CheckNullMode();
    }

    private void Update()
    {
        // 仅在非离线模式且在房间内时同步
        if (PhotonNetwork.OfflineMode || !PhotonNetwork.InRoom)
        {
            // Outside an online room, all sent and received history is dropped so nothing old is
            // replayed later.
            _lastSerializeModelData.Clear();
            _bufferedStates.Clear();
            _timestampCounts.Clear();
            _lastExtrapolationTimestamps.Clear();
            return;
        }

        if (!GameRoomMgr.Inst.IsInBattle)
        {
            return;
        }

        // Milliseconds since startup, truncated to int.
        var curTimeStamp = (int)(Time.realtimeSinceStartup * 1000);
        // Sends wait while Photon's message queue is paused. The next send time is counted from
        // this tick, so a late frame does not trigger a burst of catch-up sends.
        if (PhotonNetwork.IsMessageQueueRunning && curTimeStamp > _nextSendTickCountOnSerialize)
        {
            Serialize();
            _nextSendTickCountOnSerialize = curTimeStamp + _updateIntervalOnSerialize;
        }

        // Playback runs every frame even when no send is due.
        OnUpdate();

        if (_autoAdjust)
        {
            AutoAdjustSendRate();
        }
    }

    /// <summary>
    /// Removes all received history for one hash; AAGunAgent calls this when its unit dies.
    /// </summary>
    public void Clear(byte hashCode)
    {
        if (_lastSerializeModelData != null)
        {
            _lastSerializeModelData.Remove(hashCode);
        }
        if (_bufferedStates != null)
        {
            _bufferedStates.Remove(hashCode);
        }
        if (_timestampCounts != null)
        {
            _timestampCounts.Remove(hashCode);
        }
        if (_lastExtrapolationTimestamps != null)
        {
            _lastExtrapolationTimestamps.Remove(hashCode);
        }
    }

    /// <summary>
    /// A model with a matching HashCode is replaced rather than added again, so re-registering does
    /// not duplicate a hash.
    /// </summary>
    public void Register(ISerializeModel<T> serializeModel)
    {
        var index = -1;
        for (var i = 0; i < SerializeModels.Count; i++)
        {
            if (SerializeModels[i] != null && SerializeModels[i].HashCode == serializeModel.HashCode)
            {
                index = i;
                break;
            }
        }

        if (index < 0)
        {
            SerializeModels.Add(serializeModel);
        }
        else
        {
            SerializeModels[index] = serializeModel;
        }
    }

    /// <summary>
    /// Matches by HashCode, not by reference, and removes only the first match.
    /// </summary>
    public void UnRegister(ISerializeModel<T> serializeModel)
    {
        for (var i = 0; i < SerializeModels.Count; i++)
        {
            if (SerializeModels[i] != null && SerializeModels[i].HashCode == serializeModel.HashCode)
            {
                SerializeModels.RemoveAt(i);
                break;
            }
        }
    }

    public void CheckNullMode()
    {
        SerializeModels.RemoveAll(model => model == null);
    }

    public void Serialize()
    {
        if (SerializeModels.Count > 0)
        {
            byte statesLength = 0;

            for (var i = 0; i < SerializeModels.Count; i++)
            {
                var serializeModel = SerializeModels[i];

                // Only models that are ready, alive and locally owned are sent; mirrors are driven
                // from received data instead.
                if (serializeModel == null ||
                    !serializeModel.SyncReady ||
                    !serializeModel.IsAlive ||
                    serializeModel.IsMirror)
                {
                    continue;
                }

                // Models beyond the buffer's capacity are left out of this event.
                if (statesLength >= _transformSyncData.States.Length)
                {
                    break;
                }

                var syncState = serializeModel.GetSyncState();
                var hashCode = serializeModel.HashCode;
                _lastSerializeModelData[hashCode] = syncState;
                _transformSyncData.States[statesLength] = syncState;
                statesLength++;
            }

            // No event is raised when no model qualifies.
            if (statesLength > 0)
            {
                _transformSyncData.ServerTimestamp = BattlefieldMgr.ServerTimestamp;
                // The sender's ping travels with the batch and feeds the receiver's delay
                // calculation.
                _transformSyncData.Ping = (short)PhotonNetwork.GetPing();
                // Receivers read only the first StatesLength entries; later slots can still hold
                // states from earlier sends.
                _transformSyncData.StatesLength = statesLength;

                //转发数据
                PhotonNetwork.RaiseEvent(EventCode, _transformSyncData, Photon.Realtime.RaiseEventOptions.Default, _sendOptions);
            }
        }
    }

    public void Deserialize(TransformSyncData<T> data)
    {
        var serverTimestamp = data.ServerTimestamp;
        var ping = data.Ping;
        var states = data.States;

        for (var i = 0; i < data.StatesLength; i++)
        {
            var transformState = states[i];
            var hashCode = transformState.HashCode;

            if (!IsValid(transformState))
            {
                continue;
            }

            //数据存储
            transformState.Ping = ping;
            // Converts milliseconds to seconds; for example, 123456 becomes 123.456.
            transformState.Time = (uint)serverTimestamp / 1000d;

            if (!_bufferedStates.ContainsKey(hashCode))
            {
                // The first state from a hash allocates its 30-slot buffer.
                _bufferedStates[hashCode] = new T[30];
            }
            if (!_timestampCounts.ContainsKey(hashCode))
            {
                _timestampCounts[hashCode] = 0;
            }

            var bufferedStates = _bufferedStates[hashCode];
            // Shifts every entry one slot older, dropping the oldest, so the new state can go in
            // at index 0.
            for (var j = bufferedStates.Length - 1; j >= 1; j--)
            {
                bufferedStates[j] = bufferedStates[j - 1];
            }
            bufferedStates[0] = transformState;
            var tCount = _timestampCounts[hashCode];
            // Counts received states up to the buffer length so playback never reads unfilled
            // slots.
            tCount = Mathf.Min(tCount + 1, bufferedStates.Length);
            _timestampCounts[hashCode] = tCount;
        }

        //网络状况监测
        CheckNetworkHealth(ping);
    }

    /// <summary>
    /// The target delay is BaseDelay, plus PlayBackModulus times the send interval that the local
    /// table gives for the remote ping, plus the clamped sum of both pings in seconds. For example,
    /// 0.1 + 2 × 0.1 + 0.2 for pings of 80 and 120 gives 0.5 s, assuming 0.2 lies within the clamp
    /// range.
    /// </summary>
    private void CheckNetworkHealth(int remotePing)
    {
        int myPing = PhotonNetwork.GetPing();
        //上次序列化数据包的时间间隔（单位：s）
        float lastSerializeInterval = 1.0f / GetSendRateOnSerialize(remotePing);
        //测试后的默认偏移值：保证同屏下不同机型的飞行效果，再适当偏移，使整体效果更佳，建议不要修改
        float defaultDelay = _photonParams.BaseDelay;
        _lastInterpolationDelay = defaultDelay
            + _photonParams.PlayBackModulus * lastSerializeInterval
            + _photonParams.PlayBackPingThreshold.Clamp((myPing + remotePing) / 1000f);

        // The current delay jumps straight to the target only while it is still zero, instead of
        // easing up from zero.
        if (Math.Abs(_currentInterpolationDelay) < 1e-5) //第一次赋值加速效果
        {
            _currentInterpolationDelay = _lastInterpolationDelay;
        }
    }

    [ShowInInspector]
    private double _currentInterpolationDelay;

    /// <summary>
    /// Velocity that SmoothDamp carries from frame to frame.
    /// </summary>
    private float _interpolationDelayVelocity;

    private PhotonParams _photonParams;

    private Photon.Realtime.RaiseEventOptions _raiseEventOptions;


    private SendOptions _sendOptions;

    private void OnUpdate()
    {
        if (SerializeModels.Count > 0)
        {
            //单位：秒
            var currentTime = PhotonNetwork.Time;
            //缓慢接近当前值，使得大幅属性在改变时不会突变
            _currentInterpolationDelay = Mathf.SmoothDamp((float)_currentInterpolationDelay,
                (float)_lastInterpolationDelay,
                ref _interpolationDelayVelocity,
                _photonParams.InterpolationDelaySmoothTime);
            // Mirrors are shown at this earlier network time; PhotonNetwork.Time of 100.0 with a
            // 0.5 s delay shows the states stamped around 99.5.
            var renderTime = currentTime - _currentInterpolationDelay;

            for (var i = 0; i < SerializeModels.Count; i++)
            {
                var serializeModel = SerializeModels[i];

                if (serializeModel == null ||
                   !serializeModel.SyncReady ||
                   !serializeModel.IsAlive ||
                   !serializeModel.IsMirror)
                {
                    continue;
                }

                var hashCode = serializeModel.HashCode;

                if (!_bufferedStates.ContainsKey(hashCode) || !_timestampCounts.ContainsKey(hashCode))
                {
                    continue;
                }

                var bufferedStates = _bufferedStates[hashCode];
                var timestampCount = _timestampCounts[hashCode];

                var latestState = bufferedStates[0];
                // A zero Time marks an unset slot; break ends the loop for all remaining models
                // this frame, not just this one.
                if (Math.Abs(latestState.Time) < 0.001)
                {
                    break;
                }

                //Interpolate
                if (latestState.Time > renderTime)
                {
                    // Scans from newest to oldest for the first state at or before renderTime and
                    // pairs it with the next newer one; if none qualifies, the oldest filled slot
                    // is used. With times 10.3, 10.2 and 10.1 and a renderTime of 10.25, j is 1,
                    // the pair is 10.2 and 10.3, and t is 0.5.
                    for (var j = 0; j < timestampCount; j++)
                    {
                        if (!(bufferedStates[j].Time <= renderTime) && j != timestampCount - 1) continue;

                        T newState = bufferedStates[Mathf.Max(j - 1, 0)];
                        T oldState = bufferedStates[j];
                        var timeLength = newState.Time - oldState.Time;
                        float t = 0.0f;
                        // Equal timestamps, as with a single buffered state, leave t at 0 instead
                        // of dividing by zero. A negative t from a renderTime older than every
                        // state is clamped by Vector3.Lerp.
                        if (timeLength > 0.0001)
                        {
                            t = (float)((renderTime - oldState.Time) / timeLength);
                        }

                        serializeModel.Interpolation(oldState, newState, t);
                        break;
                    }

                    continue;
                }

                //Extrapolate
                if (!_lastExtrapolationTimestamps.ContainsKey(hashCode))
                {
                    _lastExtrapolationTimestamps[hashCode] = 0;
                }

                var lastExtrapolationTimeStamp = _lastExtrapolationTimestamps[hashCode];
                // Extrapolation runs once for each newly received latest state, not every frame.
                if (latestState.Time > lastExtrapolationTimeStamp)
                {
                    serializeModel.Extrapolation(latestState);

                    lastExtrapolationTimeStamp = latestState.Time;
                    _lastExtrapolationTimestamps[hashCode] = lastExtrapolationTimeStamp;
                }
            }
        }
    }
}
