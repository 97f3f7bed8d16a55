/*
 * Persistent Photon PUN bridge. Awake sets up CRC checks, the dispatch time-scale floor, log
 * levels, custom type registration and an address rewriter, and keeps the object across scene
 * loads. While enabled it is a callback target. OnEvent optionally logs each payload, offers the
 * event to BattlefieldMgr first, and only if that does not consume it routes a few room-level
 * codes to handlers. Most handlers just raise the static Action hooks that other code subscribes
 * to. SetAuth fills in custom authentication values.
 */
using System;
using System.Collections.Generic;
using Photon;
using UnityEngine;

using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Photon;
using Dravinix.Realtime;
using Pool;
using Dravinix.GameFramework;

namespace Photon
{
    public class PhotonPlugin : MonoBehaviour, Photon.Realtime.IOnEventCallback
    {
        /// <summary>
        /// Filled only by DebugCloudMsgKey, mapping CloudMsgKey byte values to their field names.
        /// </summary>
        private static Dictionary<byte, string> _cloudMsgKeyMap;

        public bool ShowLog = true;
        public ExitGames.Client.Photon.DebugLevel DebugLevel;
        public Pun.PunLogLevel PhotonLogLevel;
 
        /// <summary>
        /// Static hooks raised from the OnEvent handlers; each is null-checked before invocation,
        /// so having no subscriber is allowed.
        /// </summary>
        public static Action<Dictionary<byte, object>[]> OnRoundReset;
        public static Action<Dictionary<byte, object>> OnPrepareToRejoinGroup;
        public static Action<string, long, string> OnGameOver;
        public static Action OnGameOverComplete;
        public static Action<Dictionary<byte, object>> OnRematch;

        void OnEnable()
        {
            // Paired with the removal in OnDisable, so OnEvent is only received while this
            // component is enabled.
            Pun.PhotonNetwork.AddCallbackTarget(this);
        }

        void OnDisable()
        {
            Pun.PhotonNetwork.RemoveCallbackTarget(this);
        }

        void Awake()
        {
            name = "PhotonPlugin";
            Pun.PhotonNetwork.CrcCheckEnabled = PhotonParams.GetParams().CrcCheckEnabled;
            Pun.PhotonNetwork.MinimalTimeScaleToDispatchInFixedUpdate = 0.01f;
            DontDestroyOnLoad(gameObject);
            // Outside debug builds, the peer debug level and this class's event logging are forced
            // off before SetupLogLevel applies them, overriding any inspector values.
            if (!Debug.isDebugBuild)
            {
                DebugLevel = ExitGames.Client.Photon.DebugLevel.OFF;
                ShowLog = false;
            }
            SetupLogLevel();
            CustomTypes.Register();
            // Every server address the networking client connects to passes through
            // AddressRewriter first.
            Pun.PhotonNetwork.NetworkingClient.AddressRewriter = AddressRewriter;
        }

        string AddressRewriter(string url, Realtime.ServerConnection serverConnection)
        {
            // The replacement address comes from the server config's reverse proxy mapping; the
            // old and new addresses are logged on every call.
            var newUrl = ServerConfig.ServerUrl.GetReverseProxyUrl(url);
            Debug.Log("Photon AddressRewriter " + url + "->" + newUrl + " " + serverConnection.ToString());
            return newUrl;
        }

        /// <summary>
        /// Compiled only under UNITY_EDITOR. Each public static field of CloudMsgKey is unboxed as
        /// byte, so all of them must be byte-typed; a HashSet tracks the values already seen.
        /// </summary>
        [System.Diagnostics.ConditionalAttribute("UNITY_EDITOR"), InspectorButton]
        static void DebugCloudMsgKey()
        {
            var list = typeof(CloudMsgKey).GetFields( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            var set = new HashSet<byte>();
            _cloudMsgKeyMap = new Dictionary<byte, string>(list.Length);
            foreach (var fieldInfo in list)
            {
                _cloudMsgKeyMap.Add((byte) fieldInfo.GetValue(null), fieldInfo.Name);
                if (!set.Add((byte) fieldInfo.GetValue(null)))
                {
                    Debug.LogError(fieldInfo.Name + " Val Exist ");
                }
            }
        }

        /// <summary>
        /// Replaces AuthValues with custom authentication keyed by the realtime client id, then
        /// appends version, game symbol, platform, channel and region as auth parameters.
        /// </summary>
        public void SetAuth()
        {
            Pun.PhotonNetwork.AuthValues = new Realtime.AuthenticationValues
            {
                UserId = RealtimeMgr.Inst.ClientId,
                AuthType = Realtime.CustomAuthenticationType.Custom,
            };
            Pun.PhotonNetwork.AuthValues.AddAuthParameter("UserId", RealtimeMgr.Inst.ClientId);
            Pun.PhotonNetwork.AuthValues.AddAuthParameter("Version", GameConfig.Version);
            Pun.PhotonNetwork.AuthValues.AddAuthParameter("GameSymbol", GameConfig.GameSymbol);
            Pun.PhotonNetwork.AuthValues.AddAuthParameter("Platform", GameConfig.Platform.ToString());
            Pun.PhotonNetwork.AuthValues.AddAuthParameter("ChannelId", GameConfig.ChannelId);
            Pun.PhotonNetwork.AuthValues.AddAuthParameter("Region", GameConfig.Region.ToString());
        }

        /// <summary>
        /// Also exposed as an inspector button so changed levels can be reapplied. The peer debug
        /// level is only set once the networking client exists.
        /// </summary>
        [InspectorButton]
        public void SetupLogLevel()
        {
            Pun.PhotonNetwork.LogLevel = PhotonLogLevel;
            if (Pun.PhotonNetwork.NetworkingClient != null)
                Pun.PhotonNetwork.NetworkingClient.LoadBalancingPeer.DebugOut = DebugLevel;
        }

        /// <summary>
        /// Empty; OnEvent still calls it for every payload dictionary it logs.
        /// </summary>
        public static void PrintEventData(byte eventCode, Dictionary<byte, object> dict)
        {
        }

        /// <summary>
        /// 服务器接收并分发事件
        /// </summary>
        public void OnEvent(ExitGames.Client.Photon.EventData photonEvent)
        {
            var eventCode = photonEvent.Code;
            // SerializeData events are never logged; other codes are logged only when ShowLog is
            // on and a Data parameter exists. A single dictionary or each dictionary of an array
            // goes to PrintEventData. Any other payload is logged as text, named by
            // PlaneEventCode.CodeToString or by the bare number when that returns null.
            if (ShowLog && eventCode != PlaneEventCode.SerializeData)
            {
                if (photonEvent.Parameters.ContainsKey((byte) ParameterKey.Data))
                {
                    var dict = photonEvent.Parameters[ParameterKey.Data] as Dictionary<byte, object>;
                    if (dict != null)
                    {
                        PrintEventData(eventCode, dict);
                    }
                    else
                    {
                        Dictionary<byte, object>[] dictList = photonEvent.Parameters[ParameterKey.Data] as Dictionary<byte, object>[];;
                        if (dictList != null)
                        {
                            foreach (var figure in dictList)
                                PrintEventData(eventCode, figure);
                        }
                        else
                        {
                            var eventStr = PlaneEventCode.CodeToString(eventCode);
                            if (eventStr == null)
                            {
                                eventStr = eventCode.ToString();
                            }
                            if (photonEvent.Parameters.ContainsKey((byte) ParameterKey.Data))
                            {
                                Debug.Log("OnEventCall : " + eventStr + "\n" + photonEvent.Parameters[ParameterKey.Data].ToStringExt());
                            }
                            else
                                Debug.Log("OnEventCall : " + eventStr + "\n" + photonEvent.Parameters.ToStringExt());
                        }
                    }
                }
            }

            // A missing Data parameter yields null, which the handlers below receive as is; for
            // example GameOver with no data passes a null content string.
            object data = photonEvent.Parameters.ContainsKey((byte)ParameterKey.Data) ? photonEvent.Parameters[ParameterKey.Data] : null;

            //战场管理器截获
            if (MonoSingleton<BattlefieldMgr>.Exist() && MonoSingleton<BattlefieldMgr>.Inst.OnEvent(eventCode, data, photonEvent.Sender))
            {
                // When BattlefieldMgr exists and its OnEvent returns true, the event counts as
                // consumed and the switch below never sees it.
                return;
            }
            
            // Codes not listed here are ignored. The casts are unchecked, so a payload of another
            // type makes the cast throw.
            switch (eventCode)
            {
                case PlaneEventCode.StartLoadBattlefield:
                    StartLoadBattlefield((Dictionary<byte, object>)data);
                    break;
                case PlaneEventCode.ChangeMasterClient:
                    ChangeMasterClient((int)data);
                    break;
                case PlaneEventCode.RoundReset:
                    // Reads Data straight from Parameters rather than the null-defaulted data
                    // above, and expects an array of dictionaries.
                    RoundReset((Dictionary<byte, object>[])photonEvent.Parameters[ParameterKey.Data]);
                    break;
                case PlaneEventCode.GameOverAndPostResult:
                    // Expects an object array of content string, result id as long, and signature
                    // string; null data skips the call.
                    var result = (object[])data;
                    if (result != null)
                        GameOverAndPostResult((string)result[0], (long)result[1], (string)result[2]);
                    break;
                case PlaneEventCode.GameOver:
                    GameOver((string)data);
                    break;
                case PlaneEventCode.Rematch:
                    Rematch((Dictionary<byte, object>)data);
                    break;
                case PlaneEventCode.PrepareToRejoinGroup:
                    PrepareToRejoinGroup((Dictionary<byte, object>)data);
                    break;
            }
        }

        void RoundReset(Dictionary<byte, object>[] datas)
        {
            if (OnRoundReset != null)
                OnRoundReset(datas);
        }

        void PrepareToRejoinGroup(Dictionary<byte, object> data)
        {
            if (OnPrepareToRejoinGroup != null)
                OnPrepareToRejoinGroup(data);
        }

        /// <summary>
        /// 转移主机
        /// </summary>
        public void ChangeMasterClient(int newMasterId)
        {
            // Acts only while joined to a room and when the requested actor is not already master;
            // an actor number not found in the room is ignored.
            if (Pun.PhotonNetwork.NetworkClientState == Realtime.ClientState.Joined && newMasterId != Pun.PhotonNetwork.CurrentRoom.MasterClientId)
            {
                var new_master = Pun.PhotonNetwork.CurrentRoom.GetPlayer(newMasterId);
                if (new_master != null)
                {
                    Pun.PhotonNetwork.SetMasterClient(new_master);
                }
            }
        }

        void StartLoadBattlefield(IDictionary<byte, object> dict)
        {
            // GameRoomMgr does the loading as a coroutine, run on this object, which survives
            // scene loads.
            StartCoroutine(GameRoomMgr.Inst.StartLoadBattlefield(dict));
        }
       
        void GameOverAndPostResult(string content, long resultId, string sign)
        {
            // Both game-over paths raise OnGameOver and then OnGameOverComplete, in that order.
            if (OnGameOver != null)
                OnGameOver(content, resultId, sign);
            if (OnGameOverComplete != null)
                OnGameOverComplete();
        }
        
        void GameOver(string content)
        {
            // A plain GameOver reports a result id of 0 and a null signature to OnGameOver
            // subscribers.
            if (OnGameOver != null)
                OnGameOver(content, 0, null);
            if (OnGameOverComplete != null)
                OnGameOverComplete();
        }

        void Rematch(Dictionary<byte, object> data)
        {
            if (OnRematch != null)
                OnRematch(data);
        }

        [ShowInInspector]
        public static string MasterServerAddress
        {
            get
            {
                if (Pun.PhotonNetwork.NetworkingClient != null)
                    return Pun.PhotonNetwork.NetworkingClient.MasterServerAddress;
                // Returns placeholder text rather than null when there is no networking client.
                return "<not connected>";
            }
        }

        void Update()
        {
        }
    }
}
