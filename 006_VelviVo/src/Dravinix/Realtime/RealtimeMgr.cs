/*
 * Owns the Realtime connection component and fans its traffic out to the rest of the game. Each
 * incoming message is parsed as JSON; when it carries "cmd", it goes to every OnCommandReceived
 * subscriber together with the raw text, and SN is updated from "_sn". A successful login or
 * reconnect syncs server time and resubscribes the group, territory, online-state and chat
 * managers. Disconnect codes 4111 and 4115 show a dialog that quits the game, and every
 * disconnect, as well as a manual LogOut, raises OnDisconnectedEvent.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using System.Threading.Tasks;
using VelviVo;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;
using UnityEngine;
using Utils = Dravinix.Utils;

namespace Dravinix.Realtime
{
    [DefaultExecutionOrder(Int32.MinValue)]
    [DisallowMultipleComponent]
    public class RealtimeMgr : MonoSingleton<RealtimeMgr>
    {
        /// <summary>
        /// Looked up in the scene when not assigned; Construct throws if none is found.
        /// </summary>
        public Realtime Realtime;
        public string ChatRoomConvId;
        public string ClientIdPrefix;

        /// <summary>
        /// Seconds that must pass since the last time sync before resuming from pause triggers
        /// another sync.
        /// </summary>
        public static float MinTimingInterval = 10;
        private float _lastTimingTime;
        /// <summary>
        /// Seconds Login waits before retrying after a retryable failure.
        /// </summary>
        public int LoginTimeoutTime = 10;

        /// <summary>
        /// Copied from the profile in Construct and kept in step by Update while logged in.
        /// </summary>
        private bool _isInTeam;

        /// <summary>
        /// Public static delegate fields rather than events, so any code can invoke them or replace
        /// all subscribers by assignment.
        /// </summary>
        public static Action<Dictionary<string, object>, string> OnCommandReceived;
        public static Action OnDisconnectedEvent;
        public static Action OnReconnectedEvent;
        
        /// <summary>
        /// The "_sn" value of the last received command, or -1 when that command has none.
        /// </summary>
        public long SN;

        /// <summary>
        /// Renames the object and keeps it across scene loads; debug builds also turn on verbose
        /// socket logging.
        /// </summary>
        protected override void Construct()
        {
            name = "Realtime";
            DontDestroyOnLoad(gameObject);
            if (Realtime == null)
            {
                Realtime = FindObjectOfType<Realtime>();
            }

            if (Realtime == null)
            {
                throw new Exception("Realtime Not Found");
            }

            if (Debug.isDebugBuild)
            {
                Realtime.WebSocketClient.LogLevel = WebSocketSharp.LogLevel.Debug;
                Realtime.WebSocketClient.LogEventMsg = Debug.isDebugBuild;
            }

            _isInTeam = Singleton<UserProfile>.Inst.InTeam ;
            Realtime.OnDisconnected += OnDisconnected;
            Realtime.OnReconnected += OnReconnected;
        }
        

        [InspectorButton]
        public void EnableLog(bool enable)
        {
            if (enable)
            {
                Realtime.WebSocketClient.LogLevel = WebSocketSharp.LogLevel.Debug;
                Realtime.WebSocketClient.LogEventMsg = Debug.isDebugBuild;
            }
            else
            {
                Realtime.WebSocketClient.LogLevel = WebSocketSharp.LogLevel.Warn;
                Realtime.WebSocketClient.LogEventMsg = false;

            }
        }
        [ShowInInspector] public bool IsLogin => Realtime != null && Realtime.Logged;


        [ShowInInspector]
        public bool LoggedOut => Realtime != null && Realtime.LoggedOut;

        public string ClientId
        {
            get => ClientData.ClientId;
            private set => ClientData.ClientId = value;
        }

        /// <summary>
        /// async void, so callers can neither await it nor catch its exceptions. Success performs
        /// the full resubscription plus IM setup. On a retryable state it calls itself again after
        /// the delay, and this repeats until the login succeeds, a logout happens, or the state is
        /// no longer retryable.
        /// </summary>
        public async void Login(string clientId)
        {
            Debug.Log("Login Realtime : " + clientId);
            var appData = new Dictionary<string, object>()
            {
                {"version", GameConfig.Version},
                {"platform", GameConfig.Platform},
                {"region", GameConfig.Region},
                {"channel", GameConfig.ChannelId}
            };
            ClientId = clientId;
            var statusCode = await Realtime.LoginClientAsync(clientId, appData);
            if(statusCode==0)
            {
                Timing();
                MonoSingleton<TBGroupMgr>.Inst.Subs();
                MonoSingleton<CLGroupMgr>.Inst.Subs();
                MonoSingleton<TerritoryDataMgr>.Inst.Subs();
                MonoSingleton<OnlineStateMgr>.Inst.Subs();
                MonoSingleton<RealtimeMsgMgr>.Inst.JoinChatRoom(ChatRoomConvId, true);
                IMMgr.Inst.Init();
                IMMgr.Inst.SyncAllMsg();
             
            }
            else
            {
                if (Realtime.LoggedOut)
                {
                    return;
                }

                // Code 4106 clears the stored signature before any retry.
                if (statusCode == 4106)
                {
                    Realtime.SignatureFactory.SetSign(null);
                }
                // Signature failure, expiry or state -1 retries after LoginTimeoutTime seconds.
                if (Realtime.State == Status.QUERY_SIGNATURE_FAILED 
                    || Realtime.State == Status.SIGNATURE_IS_EXPIRED
                    || (int)Realtime.State== -1
                    )
                {
                    await Task.Delay(LoginTimeoutTime * 1000);
                    if (Realtime.LoggedOut)
                    {
                        return;
                    }
                    Login(clientId);
                }
            }
        }

        /// <summary>
        /// Performs the same login but returns the status code, does not retry, and does not
        /// initialise or sync IM messages.
        /// </summary>
        public async Task<int> LoginClientAsync(string clientId)
        {
            var appData = new Dictionary<string, object>()
            {
                {"version", GameConfig.Version},
                {"platform", GameConfig.Platform},
                {"region", GameConfig.Region},
                {"channel", GameConfig.ChannelId}
            };
            ClientId = clientId;
            var statusCode = await Realtime.LoginClientAsync(clientId, appData);

            if (statusCode == 0)
            {
                Timing();
                MonoSingleton<TBGroupMgr>.Inst.Subs();
                MonoSingleton<CLGroupMgr>.Inst.Subs();
                MonoSingleton<TerritoryDataMgr>.Inst.Subs();
                MonoSingleton<OnlineStateMgr>.Inst.Subs();
                MonoSingleton<RealtimeMsgMgr>.Inst.JoinChatRoom(ChatRoomConvId, true);
            }
            else if (statusCode == 4106)
            {
                Realtime.SignatureFactory.SetSign(null);
            }

            return statusCode;
        }
        
        [InspectorButton]
        void Timing()
        {
            _lastTimingTime = Time.realtimeSinceStartup;
            Realtime.RunCommandAsync("timing").OnCommandSuccess(t =>
            {
                if (t.ContainsKey("t"))
                    MonoSingleton<TimeManager>.Inst.ResetServerTime((long) t["t"]);
            });
        }

        void Update()
        {
            if (IsLogin)
            {
                if (_isInTeam != Singleton<UserProfile>.Inst.InTeam)
                {
                    _isInTeam = Singleton<UserProfile>.Inst.InTeam;
                }
            }
        }

        void OnEnable()
        {
            Realtime.OnMessageReceived += OnMessageReceived;
        }

        void OnDisable()
        {
            Realtime.OnMessageReceived -= OnMessageReceived;
        }

        /// <summary>
        /// Messages that are not JSON objects, or that lack "cmd", are dropped and leave SN
        /// unchanged. SN is updated after the subscribers run, so handlers still see the previous
        /// value.
        /// </summary>
        void OnMessageReceived(string msg)
        {
            var dict = Json.Deserialize(msg) as Dictionary<string, object>;
            if (dict != null && dict.ContainsKey("cmd"))
            {
                if (OnCommandReceived != null)
                {
                    OnCommandReceived(dict, msg);
                }

                SN = GetSN(dict);
            }
        }


        private void OnDisconnected(int code, string reason, string detail)
        {
            if (code == 4111)
            {
                // Code 4115 additionally schedules a quit after 5 seconds, whether or not the
                // dialog is answered.
                DialogPage.Show("KickedByApp", "KickedByAppMsg", null, "Ok", Utils.QuitGame);
            }
            else if (code == 4115)
            {
                DialogPage.Show("KickedByApp", "KickedByAppMsg", null, "Ok",Utils.QuitGame);
                UnityTimer.Timer.Register(5, Utils.QuitGame);
            }

         
            if (OnDisconnectedEvent != null)
            {
                OnDisconnectedEvent();
            }
        }


        /// <summary>
        /// Resyncs time and resubscribes like a login; the profile and mail refreshes only run when
        /// those singletons exist. JoinChatRoom gets false here but true on login.
        /// OnReconnectedEvent is raised last, after every resubscription.
        /// </summary>
        void OnReconnected(string clientId)
        {
            Timing();
            if (MonoSingleton<Level2>.Exist()) {
                AsyncJsonRPC.Request("UpdateUserProfile");
            }
            
            if (MonoSingleton<MailHandler>.Exist()) {
                MonoSingleton<MailHandler>.Inst.SyncMail();
            }

            MonoSingleton<TBGroupMgr>.Inst.Subs();
            MonoSingleton<CLGroupMgr>.Inst.Subs();
            MonoSingleton<TerritoryDataMgr>.Inst.Subs();
            MonoSingleton<OnlineStateMgr>.Inst.Subs();
            MonoSingleton<RealtimeMsgMgr>.Inst.JoinChatRoom(ChatRoomConvId, false);
            IMMgr.Inst.Init();
            IMMgr.Inst.SyncAllMsg();
            if (OnReconnectedEvent != null)
            {
                OnReconnectedEvent();
            }
        }

        /// <summary>
        /// Unhooks the connection callbacks and logs out; the message handler is removed separately
        /// in OnDisable.
        /// </summary>
        protected override void Release()
        {
            Realtime.OnDisconnected -= OnDisconnected;
            Realtime.OnReconnected -= OnReconnected;
            Realtime.LogOut();
        }

        [InspectorButton]
        public void LogOut()
        {
            Realtime.LogOut();
            if (OnDisconnectedEvent != null)
            {
                OnDisconnectedEvent();
            }
        }

        [InspectorButton]
        public void Login()
        {
            if (ClientId != null)
            {
                Login(ClientId);
            }
       
        }
        
        
        

        /// <summary>
        /// Returns -1 when "_sn" is absent.
        /// </summary>
        public static long GetSN(IDictionary<string, object> result)
        {
            return result.Get<long>("_sn",-1);
        }




        /// <summary>
        /// Resyncs only on resume, while logged in, after at least one earlier sync, and once more
        /// than MinTimingInterval has passed; for example, with an interval of 10, a last sync at
        /// 100 s and a resume at 115 s, the gap is 15 &gt; 10, so Timing runs.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus && IsLogin && _lastTimingTime!=0 && (Time.realtimeSinceStartup - _lastTimingTime > MinTimingInterval))
            {
                Timing();
            }
        }
    }
}
