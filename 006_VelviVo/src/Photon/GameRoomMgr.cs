/*
 * Holds the client-side state of one networked battle room and moves the client from room start
 * into the battlefield scene and back out again. StartLoadBattlefield reads the room and per-actor
 * property dictionaries and fills in mode, stage, camp and trial data. It then marks the game
 * started, waits until loading is allowed, and either reuses the terrain and Level4 scenes already
 * loaded or loads Level3 as a loading scene with Level4 queued next. The scene load and unload
 * callbacks resume the message queue and raise the OnFinishLoadBattlefield and
 * OnUnloadLoadingScene events. On game over, CloseGame closes the battlefield once, and in
 * qualifying modes the master client creates a new group that other clients join through the
 * OnRetainGroup event. Reset and Rematch clear the per-battle state between games.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using Photon;
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Internals;
using Dravinix.Realtime;
using YooAsset;

namespace Photon
{
    /// <summary>
    /// A persistent singleton, so every battle reads and writes the same instance, and values not
    /// reset between battles carry over to the next one.
    /// </summary>
    public class GameRoomMgr : MonoSingletonAC<GameRoomMgr>
    {
        public static int InGameMaxPlayerCount = 14;

        /// <summary>
        /// StartLoadBattlefield waits on this flag before touching scenes. SetCanLoadBattlefield
        /// changes it, and Reset and a Photon disconnect both set it back to true so a later load
        /// is not held forever.
        /// </summary>
        [SerializeField]
        bool CanLoadBattlefield = true;
        /// <summary>
        /// UnloadLoadingScene polls this every frame before unloading Level3. While it stays false,
        /// Level3 is not unloaded, and CloseGame, which waits for that unload, does not reach
        /// CloseBattlefield.
        /// </summary>
        public bool LoadingScnenDisplyEnd = true;

        GameMode _gameMode;
        public GameMode GameMode
        {
            get
            {
                return _gameMode;
            }
            private set
            {
                _gameMode = value;
            }
        }

        TerrainName _terrainName;
        public TerrainName TerrainName
        {
            get
            {
                return _terrainName;
            }
            private set
            {
                _terrainName = value;
            }
        }

        [ShowInInspector(AttributeColor.LightGreen)]
        public ActMode ActMode { get; private set; }

        [ShowInInspector(AttributeColor.LightGreen)]
        public int Stage { get; private set; }

        [ShowInInspector(AttributeColor.LightGreen)]
        public int MissionID { get { return Stage; } }

        [ShowInInspector(AttributeColor.LightGreen)]
        public string MapPosId { get; private set; }

        [ShowInInspector(AttributeColor.LightGreen)]
        public int TerritoryId { get; private set; }

        [ShowInInspector(AttributeColor.LightGreen)]
        public bool FinishLoadBattlefield { get; private set; }

        [ShowInInspector(AttributeColor.LightGreen)]
        public Camp MyCamp { get; private set; }

        /// <summary>
        /// 光锥阵营（无限战役）
        /// </summary>
        [ShowInInspector(AttributeColor.LightGreen)]
        public int MyInfiniteBattleCamp { get; private set; }

        public ActMode MyActMode { get; private set; }

        [InspectorReadOnly]
        public bool GameClosed = false;

        [InspectorReadOnly]
        public bool GameStarted = false;

        [InspectorReadOnly]
        public int MaxGameTime;

        [InspectorReadOnly]
        public int OvertimeTime;

        [InspectorReadOnly]
        public int MaxPlayers;

        /// <summary>
        /// 游戏结束后使用 GameOver Callback Key 作为 Room Property 存储;
        /// </summary>
        [InspectorReadOnly]
        public string RoomName;

        /// <summary>
        /// True from StartGame until CloseGame or ManualClose sets GameClosed, including the time
        /// spent waiting for the scenes to load.
        /// </summary>
        [ShowInInspector(AttributeColor.LightGreen)]
        public bool IsInBattle { get { return GameStarted && !GameClosed; } }

        [InspectorReadOnly]
        public bool IsFriendlyBattle;

        [InspectorReadOnly]
        public bool AutoStart;

        [InspectorReadOnly]
        public bool IsMasterClient;

        [InspectorReadOnly]
        public bool LoadingSceneUnloaded;

        public PlaneCategory BattlePlaneCat { get; private set; }

        public List<int> Restriction;

        /// <summary>
        /// The plugin hooks are assigned rather than added, so they hold one handler at a time, and
        /// Release clears them. DontDestroyOnLoad keeps this object alive through the Level3 load,
        /// which uses Single mode and unloads every other scene.
        /// </summary>
        protected override void Construct()
        {
            DontDestroyOnLoad(gameObject);
            name = GetType().ToString();
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;

            PhotonPlugin.OnPrepareToRejoinGroup = PrepareToRejoinGroup;
            PhotonPlugin.OnGameOver = OnGameOver;
            PhotonClientHandler.OnDisconnectedFromPhotonEvent += OnDisconnectedFromPhotonEvent;
        }

        protected override void Release()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;

            PhotonPlugin.OnPrepareToRejoinGroup = null;
            PhotonPlugin.OnGameOver = null;
            PhotonClientHandler.OnDisconnectedFromPhotonEvent -= OnDisconnectedFromPhotonEvent;
        }

        /// <summary>
        /// Room property dictionary from the latest StartLoadBattlefield call, keyed by
        /// CustomParameterCode bytes cast to byte.
        /// </summary>
        Dictionary<byte, object> _gameProperties;

        /// <summary>
        /// 玩家信息
        /// </summary>
        public Dictionary<byte, object>[] ActorsProperties { get;private set; }

        public bool HasSpectator { get; set; }

        ///<summary>
        /// 开始加载战场
        /// </summary>
        public IEnumerator StartLoadBattlefield(IDictionary<byte, object> dict)
        {
            HashCodeMgr.ResetButNotResetPlayerHashCode();
            HasSpectator = false;
            RoomName = PhotonNetwork.CurrentRoom.Name;

            // The foreach below needs ActorsProperties to be non-null. The reads that follow take
            // every battle setting from the room properties.
            _gameProperties = dict.Get<Dictionary<byte, object>>((byte)ParameterCode.Properties);
            ActorsProperties = dict.Get<Dictionary<byte, object>[]>((byte)ParameterCode.ActorProperties);

            MapPosId = _gameProperties.Get<string>((byte)CustomParameterCode.MapPosId);
            Stage = _gameProperties.Get<int>((byte)CustomParameterCode.Stage);
            ActMode = _gameProperties.Get<ActMode>((byte)CustomParameterCode.ActMode);
            OvertimeTime = _gameProperties.Get<int>((byte)CustomParameterCode.OvertimeTime);

            GameMode = _gameProperties.Get<GameMode>((byte)CustomParameterCode.GameMode);
            MaxGameTime = _gameProperties.Get<int>((byte)CustomParameterCode.MaxGameTime);

            TerrainName = _gameProperties.Get<TerrainName>((byte)CustomParameterCode.TerrainName);

            IsFriendlyBattle = _gameProperties.Get<bool>((byte)CustomParameterCode.IsFriendlyBattle);

            AutoStart = _gameProperties.Get<bool>((byte)CustomParameterCode.AutoStart);

            IsRematch = _gameProperties.Get<bool>((byte)CustomParameterCode.IsRematch);
            BattleId = _gameProperties.Get<int>((byte)CustomParameterCode.BattleId);

            // BattlePlaneCat changes only when the key is present, so otherwise it keeps the
            // previous battle's value. Enum.Parse throws if the stored name matches no
            // PlaneCategory member.
            if (_gameProperties.ContainsKey((byte)CustomParameterCode.BattlePlaneCategory))
            {
                BattlePlaneCat = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), _gameProperties.Get<string>((byte)CustomParameterCode.BattlePlaneCategory));
            }

            // A rematch forces the terrain scene to reload even when it is still loaded, because
            // the reuse check below looks at this flag.
            if(IsRematch)
            {
                NeedReloadTerrainScene = true;
            }
            else
            {
                NeedReloadTerrainScene = false;
            }
            // TerritoryId is written only in Territory mode, so in other modes it keeps whatever
            // the last territory battle left.
            if (GameMode == GameMode.Territory)
            {
                TerritoryId = _gameProperties.Get<int>((byte)CustomParameterCode.TerritoryId);
            }
            // Every actor's ActorNr is mapped to its client id. The local player is found by
            // comparing client ids, and if no actor matches, MyCamp and MyActMode keep their old
            // values and TrialPlaneCode ends up empty.
            string myPlaneCode = string.Empty;
            foreach (Dictionary<byte, object> p in ActorsProperties)
            {
                string clientId = p.Get<string>((byte)CustomParameterCode.ClientId);

                if (p.ContainsKey((byte)PlayerProperty.ActorNr))
                {
                    HashCodeMgr.Update(p.Get<byte>((byte)PlayerProperty.ActorNr), clientId);
                }

                //获取自身客户端信息
                if (clientId == MonoSingleton<RealtimeMgr>.Inst.ClientId)
                {
                    MyCamp = p.Get<Camp>((byte)CustomParameterCode.Camp);

                    MyInfiniteBattleCamp = p.GetInt((byte)CustomParameterCode.CampId);

                    MyActMode = p.Get<ActMode>((byte)CustomParameterCode.ActMode);

                    // IsPlaneTrial reads IsRematch and _gameMode, so both have to be assigned
                    // above before this check.
                    if (IsPlaneTrial)
                    {
                        myPlaneCode = p.Get<string>((byte)CustomParameterCode.PlaneCategoryCode);
                    }
                }
            }

            TrialPlaneCode = myPlaneCode;

            // The game is marked started before the wait below, so IsInBattle is already true
            // while loading is held back.
            StartGame();

            yield return new WaitUntil(() =>
            {
                return CanLoadBattlefield;
            });

            Debug.Log("StartLoadBattlefield : " + TerrainName.ToString());

            //组队战延迟1s
            if(IsFriendlyBattle)
            {
                yield return new WaitForSeconds(1f);
            }

            // Both the terrain scene and Level4 must already be loaded to skip loading. For
            // example, a second non-rematch game on the same terrain takes the reuse branch.
            FinishLoadBattlefield = false;
            var scene = SceneManager.GetSceneByName(TerrainName.ToString());
            var level4 = SceneManager.GetSceneByName("Level4");
            if (scene.isLoaded && level4.isLoaded)
            {
                

                if (NeedReloadTerrainScene)
                {
                    NeedReloadTerrainScene = false;
                    // Pausing the message queue stops incoming events from being dispatched while
                    // scenes swap. OnSceneLoaded turns it back on once the terrain scene is
                    // loaded.
                    PhotonNetwork.IsMessageQueueRunning = false;
                    LoadingSceneUnloaded = false;

                    // Tells the loader to continue to Level4 after Level3. Level3 is loaded in
                    // Single mode, which unloads the current battlefield scenes.
                    ClientData.NextScene2LoadName = "Level4";

                    yield return Loader.LoadScene("Level3", LoadSceneMode.Single);
                }
                else
                {
                    // No scene is loaded on this path, so OnSceneLoaded will not fire. The finish
                    // flag and event are therefore set and raised here instead.
                    FinishLoadBattlefield = true;
                    // 将发送 OnFinishLoadBattlefield 以作为游戏开始的标志
                    PhotonClient.RaiseEvent(GameEvent.OnFinishLoadBattlefield);

                    // 本地加载战场会比 LoadingScene完成更顺利，需要手动发送 OnUnloadLoadingScene
                    // 重要，不可缺少
                    if (LoadingSceneUnloaded)
                    {
                        PhotonClient.RaiseEvent(GameEvent.OnUnloadLoadingScene);

                        // GameTimeFromServer 可能还未获取到服务器时间就加载场景，这里强制修正
                        if (MonoSingleton<BattlefieldMgr>.Inst.GameTimeFromServer == 0)
                        {
                            MonoSingleton<BattlefieldMgr>.Inst.GameTime = 0;
                        }
                    }
                }
            }
            else
            {
                PhotonNetwork.IsMessageQueueRunning = false;
                LoadingSceneUnloaded = false;

                ClientData.NextScene2LoadName = "Level4";

                yield return Loader.LoadScene("Level3", LoadSceneMode.Single);

                //并切场景
            }
        }

        /// <summary>
        /// Infinite battle modes compare the numeric camp id, and every other mode compares the
        /// Camp value.
        /// </summary>
        public bool IsTeammate(Unit unit)
        {
            if (GameModeHelper.IsInfiniteBattleMode(_gameMode))
            {
                return MyInfiniteBattleCamp == unit.InfiniteBattleCamp;
            }

            return MyCamp == unit.Camp;
        }

        public void StartGame()
        {
            GameStarted = true;
            GameClosed = false;
        }

        /// <summary>
        /// IsMasterClient is read from the local player's actor properties at game over, not
        /// tracked while the game is running. CloseGame starts first, and the result is posted only
        /// by the master client and only when content and sign are non-null and resultId is
        /// nonzero.
        /// </summary>
        void OnGameOver(string content, long resultId, string sign)
        {
            Dictionary<byte, object> me = MonoSingleton<BattlefieldMgr>.Inst.Player.ActorProperties;

            IsMasterClient = me.Get<bool>((byte)CustomParameterCode.IsMasterClient);

            StartCoroutine(CloseGame(content));

            // 房主提交战场结算
            if (IsMasterClient && content != null && resultId != 0 && sign != null)
            {
                StartCoroutine(PostGameResult(content, resultId, sign));
            }
        }

        IEnumerator PostGameResult(string content, long resultId, string sign)
        {
            // Waits one second before sending the request.
            yield return new WaitForSeconds(1);
            Client.Request("CalcPhotonBattleResult", new object[] { content, resultId, sign });
        }

        /// <summary>
        /// GameClosed is set before the first yield, so a second call made while the first is still
        /// waiting returns at once. A prior ManualClose has the same effect and skips the whole
        /// closing path.
        /// </summary>
        IEnumerator CloseGame(string content)
        {
            if (GameClosed)
            {
                yield break;
            }

            GameClosed = true;

            // The loading scene is unloaded before the battlefield is closed.
            yield return StartCoroutine(UnloadLoadingScene());

            if (MonoSingleton<BattlefieldMgr>.Exist())
            {
                MonoSingleton<BattlefieldMgr>.Inst.CloseBattlefield(content);

                PrepareToCreateGroup();
            }
        }

        /// <summary>
        /// Runs for friendly battles, or for non-auto-start Normal acts in PhotonNormal or
        /// PhotonFairMatch. For example, an auto-start PhotonNormal game never creates a group
        /// here.
        /// </summary>
        void PrepareToCreateGroup()
        {
            // 组队战结束前组好下一局的组队
            if (IsFriendlyBattle || (!AutoStart && ActMode == ActMode.Normal && (GameMode == GameMode.PhotonNormal || GameMode == GameMode.PhotonFairMatch)))
            {
                if (PhotonNetwork.InRoom)
                {
                    Dictionary<byte, object> me = MonoSingleton<BattlefieldMgr>.Inst.Player.ActorProperties;
                    // The count defaults to 1, so a player with no recorded group size is treated
                    // as solo and no group is created.
                    int playerCntInRoom = me.Get((byte)CustomParameterCode.PlayerCntInRoom, 1);
                    if (playerCntInRoom > 1)
                    {
                        if (IsMasterClient == false)
                        {
                            //只有房主发起创建新组，房内其他玩家收到信息后跟随加入
                            //后续若出现主持掉线，则需要在管理员切换后重新发起创建
                            return;
                        }

                        // The reputation check is skipped in friendly battles. A failure is
                        // recorded as GroupRetainFail in game-scoped SGData and stops group
                        // creation.
                        if(!ProfileMgr.ReputationProfile.CanBattle() && !IsFriendlyBattle)
                        {
                            SGData.Put("GroupRetainFail", 1, SGData.DataScope.Game);
                            return;
                        }

                        // The "N" format gives 32 hex digits with no hyphens. Other clients
                        // receive this id through the OnRetainGroup event.
                        string newGroupId = Guid.NewGuid().ToString("N");
                        Dictionary<string, object> customInfo = new Dictionary<string, object>();
                        //友战带阵营
                        if (IsFriendlyBattle)
                        {
                            // The camp and the restriction list are only sent for friendly
                            // battles. Restriction falls back to an empty list when it is null.
                            customInfo["camp"] = (byte)(int)MonoSingleton<BattlefieldMgr>.Inst.Player.ActorProperties.Get<Camp>((byte)CustomParameterCode.Camp);
                            customInfo["restriction"] = Restriction??new List<int>();
                        }

                        string planeCategoryCode = me.Get<string>((byte)CustomParameterCode.PlaneCategoryCode);
                        string usedPlane = me.Get<string>((byte)CustomParameterCode.UsedPlane);
                        string propIdAndNumbers = me.Get<string>((byte)CustomParameterCode.PropIdAndNumbers);
                        string squadronPlaneCategoryCode = me.Get<string>((byte)CustomParameterCode.SquadronPlaneCategoryCode);
                        string squadronPlaneUsedPlane = me.Get<string>((byte)CustomParameterCode.SquadronPlaneUsedPlane);
                        string talent = me.Get<string>((byte)CustomParameterCode.Talent);

                        // The OnRetainGroup event is raised only if the auto-match command
                        // succeeds. It carries this client's ActorNr and the new group id.
                        GroupMgr.GroupAutoMatch(_gameMode, ActMode.Normal, 0, IsFriendlyBattle, false, customInfo, newGroupId, planeCategoryCode, usedPlane, propIdAndNumbers, squadronPlaneCategoryCode, squadronPlaneUsedPlane, talent).OnCommandSuccess(t =>
                            {
                                // 帧率太卡，马上关闭游戏会导致广播信息收不到
                                Dictionary<byte, object> para = new Dictionary<byte, object>();
                                para[(byte)ParameterCode.ActorNr] = me.Get<int>((byte)ParameterCode.ActorNr);
                                para[(byte)ParameterCode.GroupId] = newGroupId;
                                PhotonClient.RaiseEvent(GameEvent.OnRetainGroup, para);
                                PhotonNetwork.SendAllOutgoingCommands();
                            });
                    }
                }
                else
                {
                    Debug.Log("游戏结束,已不再房间中,不会重新进入组队房间");
                }
            }
        }

        void PrepareToRejoinGroup(Dictionary<byte, object> data)
        {
            Debug.Log("收到组队保留信息");
            StartCoroutine(Co_PrepareToRejoinGroup(data));
        }

        /// <summary>
        /// Does nothing if no BattlefieldMgr exists. Otherwise it polls each frame until GameClosed
        /// is true, so the join happens only after the local game has closed.
        /// </summary>
        IEnumerator Co_PrepareToRejoinGroup(Dictionary<byte, object> data)
        {
            if (MonoSingleton<BattlefieldMgr>.Exist())
            {
                while(!GameClosed)
                    yield return null;

                // Applies the same reputation rule as PrepareToCreateGroup: friendly battles skip
                // it, and a failure is recorded as GroupRetainFail.
                if(!IsFriendlyBattle && !ProfileMgr.ReputationProfile.CanBattle())
                {
                    SGData.Put("GroupRetainFail", 1, SGData.DataScope.Game);
                    yield break;
                }

                Dictionary<byte, object> me = MonoSingleton<BattlefieldMgr>.Inst.Player.ActorProperties;
                if (me.Get((byte)CustomParameterCode.GroupMatchDenied, 0) == 1)
                {
                    yield break; //组队被拒绝者,组队结束前被开除，则不自动进入组队房间
                }
                int mAN = me.Get<int>((byte)ParameterCode.ActorNr);
                int retainAN = data.Get<int>((byte)ParameterCode.ActorNr);
                // Joins only when this client's ActorNr equals the ActorNr carried in the event
                // data.
                if (mAN == retainAN)
                {
                    string groupId = data.Get<string>((byte)ParameterCode.GroupId);
                    // Outside friendly battles the join always uses CampA.
                    Camp camp = Camp.CampA;

                    if (IsFriendlyBattle)
                    {
                        camp = me.Get<Camp>((byte)CustomParameterCode.Camp);
                    }
                    string planeCategoryCode = me.Get<string>((byte)CustomParameterCode.PlaneCategoryCode);
                    string usedPlane = me.Get<string>((byte)CustomParameterCode.UsedPlane);
                    string propIdAndNumbers = me.Get<string>((byte)CustomParameterCode.PropIdAndNumbers);
                    string squadronPlaneCategoryCode = me.Get<string>((byte)CustomParameterCode.SquadronPlaneCategoryCode);
                    string squadronPlaneUsedPlane = me.Get<string>((byte)CustomParameterCode.SquadronPlaneUsedPlane);
                    string talent = me.Get<string>((byte)CustomParameterCode.Talent, "");
                    // The game mode here comes from BattleContext rather than from _gameMode.
                    GroupMgr.JoinGroupMatch(groupId,
                        BattleContext.GameMode,
                        ActMode.Normal,
                        0,
                        camp,
                        false, planeCategoryCode, usedPlane, propIdAndNumbers, squadronPlaneCategoryCode, squadronPlaneUsedPlane, talent);
                }
            }
        }

        /// <summary>
        /// Only sets the flag. Nothing is unloaded or closed, and any later CloseGame returns
        /// immediately.
        /// </summary>
        public void ManualClose()
        {
            GameClosed = true;
        }

        public void SetCanLoadBattlefield(bool enable)
        {
            Dravinix.RichDebug.Debug.Log("SetCanLoadBattlefield : " + enable.ToString(), Color.red);
            CanLoadBattlefield = enable;
        }

        /// <summary>
        /// 离开战场时调用，重置所有设置
        /// </summary>
        public void Reset()
        {
            // Cancels every coroutine this object is running, including a pending load, close,
            // result post or rejoin. GameMode, TerrainName, the camps and the other read-in
            // settings are not cleared here.
            StopAllCoroutines();

            GameStarted = false;
            GameClosed = false;

            SetCanLoadBattlefield(true);

            RoomName = string.Empty;
            IsFriendlyBattle = false;
            NeedReloadTerrainScene = false;

            ActorsProperties = null;
            UnitActorNrMgr.Reset();
        }

        /// <summary>
        /// GameMode is otherwise changed only by StartLoadBattlefield, so this is the way to leave
        /// a battle mode behind.
        /// </summary>
        public void ClearGameMode()
        {
            GameMode = GameMode.Level;
        }

        /// <summary>
        /// Scenes loaded additively become the active scene, so objects created afterwards go into
        /// them.
        /// </summary>
        void OnSceneLoaded(Scene scene, LoadSceneMode loadingMode)
        {
            if (loadingMode == LoadSceneMode.Additive)
            {
                SceneManager.SetActiveScene(scene);
            }

            // Only the current terrain scene matches. When connected, it resumes the queue paused
            // by StartLoadBattlefield and announces that loading has finished.
            if (scene.name == TerrainName.ToString())
            {
                if (PhotonNetwork.IsConnected)
                {
                    PhotonNetwork.IsMessageQueueRunning = true;
                    PhotonClient.RaiseEvent(GameEvent.OnFinishLoadBattlefield);
                }
            }
        }

        /// <summary>
        /// Reacts only to Level3 unloading, and only while a BattlefieldMgr exists.
        /// </summary>
        void OnSceneUnloaded(Scene scene)
        {
            if (MonoSingleton<BattlefieldMgr>.Exist())
            {
                if (scene.name == ("Level3"))
                {
                    StartCoroutine(OnSceneUnloaded_Coroutine(scene));
                }
            }
        }

        /// <summary>
        /// LoadingSceneUnloaded is set first, so the reuse branch of a later StartLoadBattlefield
        /// and OnJoinedBattlefield see that Level3 is gone.
        /// </summary>
        IEnumerator OnSceneUnloaded_Coroutine(Scene scene)
        {
            LoadingSceneUnloaded = true;
            PhotonClient.RaiseEvent(GameEvent.OnUnloadLoadingScene);

            // GameTimeFromServer 可能还未获取到服务器时间就加载场景，这里强制修正
            if (MonoSingleton<BattlefieldMgr>.Inst.GameTimeFromServer == 0)
            {
                MonoSingleton<BattlefieldMgr>.Inst.GameTime = 0;
            }

            // FinishLoadBattlefield becomes true only after unused assets have been released.
            yield return Resources.UnloadUnusedAssets();

            FinishLoadBattlefield = true;
        }

        /// <summary>
        /// Skips the unload if Level3 has already been unloaded.
        /// </summary>
        public void OnJoinedBattlefield()
        {
            if (LoadingSceneUnloaded)
            {
                return;
            }

            StartCoroutine(UnloadLoadingScene());
        }

        /// <summary>
        /// Does nothing if Level3 is not loaded. Otherwise it waits for LoadingScnenDisplyEnd and
        /// then the end of the frame before the async unload, which in turn triggers
        /// OnSceneUnloaded.
        /// </summary>
        IEnumerator UnloadLoadingScene()
        {
            var scene = SceneManager.GetSceneByName(("Level3"));

            if (scene.isLoaded)
            {
                while (!LoadingScnenDisplyEnd)
                {
                    yield return null;
                }

                yield return Yielders.EndOfFrame;

                yield return SceneManager.UnloadSceneAsync(scene);
            }
        }

        [ShowInInspector(AttributeColor.LightGreen)]
        public bool IsRematch { get; private set; }

        /// <summary>
        /// True only for a rematch in a plane-trial mode. StartLoadBattlefield reads it to decide
        /// whether to collect TrialPlaneCode.
        /// </summary>
        [ShowInInspector(AttributeColor.LightGreen)]
        public bool IsPlaneTrial { get { return IsRematch && GameModeHelper.IsPlaneTrialMode(_gameMode); } }

        [ShowInInspector(AttributeColor.LightGreen)]
        public string TrialPlaneCode { get; private set; }

        /// <summary>
        /// Set from IsRematch in StartLoadBattlefield and cleared when the reload starts or when
        /// Reset runs.
        /// </summary>
        [ShowInInspector(AttributeColor.LightGreen)]
        public bool NeedReloadTerrainScene { get; private set; }

        [ShowInInspector(AttributeColor.LightGreen)]
        public int BattleId { get;private set; }

        /// <summary>
        /// Unlike Reset, this keeps RoomName, IsFriendlyBattle, CanLoadBattlefield,
        /// NeedReloadTerrainScene and ActorsProperties.
        /// </summary>
        public void Rematch()
        {
            StopAllCoroutines();

            GameStarted = false;
            GameClosed = false;

            UnitActorNrMgr.Reset();
        }


        /// <summary>
        /// Releases the load gate so a disconnected client is not left waiting in
        /// StartLoadBattlefield.
        /// </summary>
        void OnDisconnectedFromPhotonEvent()
        {
            SetCanLoadBattlefield(true);
        }
    }
}
