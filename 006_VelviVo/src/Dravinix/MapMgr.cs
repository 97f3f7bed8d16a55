/*
 * Manages the territory map: it loads mount point positions from two MountPointDataAssets, builds
 * one UI item per territory, maps region ids to CountryObj children, and keeps overlays, glow,
 * attack markers and guide arrows in step with the territory profile. Construct loads the mount
 * point data, prepares the map UI and subscribes to "MSG_ClickTerritory", and Release undoes the
 * subscription and stops the glow and arrow polling. EnterMap builds the region UI once, and
 * RefreshTerritoryTeam, SetUIChildScale and SetGuideArrowVisible then iterate territoryUIDic.
 * Attack markers are SpriteRenderer objects reused from fightGoPool by index and placed through
 * GetATKPos in the map's local space. While the user pinches, LateUpdate changes UI scale and
 * territory visibility to match the overview state. The InspectorButton methods rebuild or delete
 * markers and UI for testing in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;
using Math = System.Math;
using VelviVo;
using UnityEngine;
using Dravinix;
using Dravinix.WPMFPP;

namespace Dravinix {
    /// <summary>
    /// 领土和兵力点的管理
    /// 地图的缩放功能也是从这里开始..
    /// </summary>
    public class MapMgr : MonoSingleton<MapMgr> {
    #region 纯加载数据
        //动画标识
        public List<int> glowAniList;
        /// <summary>
        /// Filled by ReadMountPointsData from atkMountPoint, grouping every MPData under its
        /// regionId so GetATKPos can find the sign points of both the attacker and the attacked
        /// region.
        /// </summary>
        public Dictionary<int, RegionData> mountPoints; //攻击路线，表示从哪到哪
        [NonSerialized]
        public Vector2[] warAreaMp;
    #endregion

        /// <summary>
        /// Cached by the Interaction getter the first time it is read; it supplies the camera, zoom
        /// level, overview flag and selection state that most methods here depend on.
        /// </summary>
        public MapMgrInteraction _interaction;
        public MapMgrInteraction Interaction {
            get {
                // Fetched lazily from the same GameObject, so it needs a MapMgrInteraction
                // component next to this one.
                if (_interaction == null) {
                    _interaction = transform.GetComponent<MapMgrInteraction>();
                }
                return _interaction;
            }
        }

        public bool IsOverView => Interaction.IsOverView;

        /// <summary>
        /// False when the interaction, its camera, or the camera's enabled flag is missing, so
        /// callers can ask this before the map has loaded.
        /// </summary>
        public bool InMapScene => Interaction != null && Interaction.mainCamera != null && Interaction.mainCamera.enabled;

        public MountPointDataAssets countryMountPoint; //领土TerritroyMountPointDataAssets
        public MountPointDataAssets atkMountPoint; //攻击标识MountPointDataAssets

        /// <summary>
        /// Keyed by regionId and filled only by CreateRegionUI; it stays null until EnterMap (or
        /// PPT3) has run, and methods that iterate it expect that to have happened.
        /// </summary>
        public Dictionary<int, MapMountPointUI> territoryUIDic;
        /// <summary>
        /// Keyed by the number parsed from each child CountryObj's name in InitCtryObjDic; overlay,
        /// glow and twinkle calls look regions up here and skip ids that are absent.
        /// </summary>
        public Dictionary<int, CountryObj> regionObjDic;

        [Header("进攻标识以及空降标识")]
        public Dictionary<int, GameObject> fightGoDic;
        /// <summary>
        /// Holds every marker object created so far; CreateATKGo reuses entries by position, and
        /// InitATK hides the entries beyond the current number of attacks.
        /// </summary>
        private List<GameObject> fightGoPool;

        public Transform _MPUIParent;
        public Transform _ATKParent;

        [Header("UIItem标识")]
        public GameObject MPUIItem; //包括UI、领土等级

        /// <summary>
        /// 当前UI所处缩放比例
        /// </summary>
        [HideInInspector]
        [Header("当前UI所处缩放比例")]
        public float curRate;

        /// <summary>
        /// WidthScale and HeightScale are the map's local x and y scale; GetATKPos multiplies mount
        /// point offsets by them to get real arrow length and angle, and divides sideways offsets
        /// by them to return to local units.
        /// </summary>
        public float WidthScale => this.transform.localScale.x;
        
        public float HeightScale => this.transform.localScale.y;

        //用于表示起始进攻
        public Sprite[] airBornSprite;
        /// <summary>
        /// In both marker arrays index 0 is used for the player's own team's attacks and index 1
        /// for other teams' attacks.
        /// </summary>
        public Sprite[] atkArrowSprite;
        public Sprite[] capitalSprite;

        public bool guideArrowActive;

        /// <summary>
        /// Loads mount point data and then the map parents, region objects, outline and start
        /// position; the map's own renderer gets sortingOrder 0, below the 34 and 35 given to
        /// attack markers.
        /// </summary>
        protected override void Construct() {
            InitMapData();
            InitMapUI();
            
            this.GetComponent<MeshRenderer>().sortingOrder = 0;
            Messenger<int>.AddListener("MSG_ClickTerritory", this.OnTapTerritory);
        }

        /// <summary>
        /// Stops the glow on the last tapped region and the repeating guide-arrow check before
        /// unsubscribing from territory taps.
        /// </summary>
        protected override void Release() {
            this.OnDismiss();
            Messenger<int>.RemoveListener("MSG_ClickTerritory", this.OnTapTerritory);
        }

        /// <summary>
        /// Loads the world map first when no MapMgr exists yet; CreateRegionUI returns at once if
        /// the territory UI was built before, so repeated entries only refresh the outline and show
        /// the page.
        /// </summary>
        public static void EnterMap() {
            if (!MonoSingleton<MapMgr>.Exist()) {
                Level2.LoadWordMap();
            }
            MonoSingleton<MapMgr>.Inst.CreateRegionUI();
            MonoSingleton<OutlineMgr>.Inst.RefreshOutline();
            PageMgr.ShowBasePage("TerritoryMapPage");
        }

        /// <summary>
        /// Returns to TerritoryPage when SocialPage is in the base-page cache, otherwise to
        /// MainPage.
        /// </summary>
        public static void ExitMap() {
            if (!PageCaches.Inst.CachedBasePage("SocialPage")) {
                PageMgr.ShowBasePage("MainPage");
            }
            else {
                PageMgr.ShowBasePage("TerritoryPage");
            }
        }

        /// <summary>
        /// A missing season profile counts as false, and the map singleton, its interaction and the
        /// mini-map background renderer must all exist for this to be true.
        /// </summary>
        public static bool IsReachDivideBoardSeasonAndMapReady {
            get { return (ProfileMgr.SeasonProfile?.IsReachDivideBoardSeason ?? false) 
                        && MonoSingleton<MapMgr>.Exist() 
                        && MonoSingleton<MapMgr>.Inst.Interaction != null 
                        && MonoSingleton<MapMgr>.Inst.Interaction.miniMapBGRenderer != null;}
        }
        
        /// <summary>
        /// Territory children are shown only outside overview; GuideArrowControl runs at once and
        /// then every 2 seconds until OnDismiss cancels it by the same name.
        /// </summary>
        public void OnBringIn() {
            SetChildVisible(!IsOverView);
            InvokeRepeating("GuideArrowControl", 0, 2);
        }

        //退出地图关闭粒子
        public void OnDismiss() {
            // glowAniList is not cleared here, so it still names the last tapped region when the
            // next tap turns its glow off.
            DrawGlow(glowAniList, false);
            CancelInvoke("GuideArrowControl");
        }

        //初始化地图数据
        private void InitMapData() {
            this.ReadMountPointsData();
        }

        /// <summary>
        /// Visibility and UI scale follow the zoom only while a pinch is in progress and the
        /// outside map camera exists and is enabled.
        /// </summary>
        private void LateUpdate() {
            if (Interaction.InPinch && MonoSingleton<OutsideCameraManager>.Exist()) {
                if (MonoSingleton<OutsideCameraManager>.Inst.MapCamera != null && MonoSingleton<OutsideCameraManager>.Inst.MapCamera.enabled) {
                    this.UpdateChildVisible();
                }
            }
        }

    #region  刷新所有领土和头像

        /// <summary>
        /// For each built territory UI, a region with no record is cleared and its overlay disabled
        /// (colour 0); otherwise it is marked attacking once its battle time bTime has passed and
        /// its state is Fighting or Arranged, and its overlay takes the record's colour.
        /// </summary>
        public void RefreshTerritoryTeam() {
            var iter = territoryUIDic.GetEnumerator();
            while (iter.MoveNext()) {
                var uiProxy = iter.Current.Value;
                var regionInfo = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(iter.Current.Key);

                if (regionInfo == null) {
                    uiProxy.InitRegionInfo(null);
                    DrawOverlay(iter.Current.Key);
                }
                else {
                    bool attacking = regionInfo.bTime < MonoSingleton<TimeManager>.Inst.ServerTimestamp &&
                                     (regionInfo.btState == TerritoryBtState.Fighting ||
                                      regionInfo.btState == TerritoryBtState.Arranged);

                    // 是否被我方或者敌方拥有(owner = 0 未被占领)
                    var teamAvatar = regionInfo.owner == 0 ? "" : regionInfo.TeamAvatar.ToString();
                    // The region stored under "Mark_TerritoryMark" shows its team avatar even when
                    // owner is 0; this reads the key with GetInt, while GenCountryAvatar reads the
                    // same key with PopInt.
                    if (SGData.GetInt("Mark_TerritoryMark", 0, SGData.DataScope.Game) == regionInfo.id) {
                        teamAvatar = regionInfo.TeamAvatar.ToString();
                    }
                    uiProxy.InitRegionInfo(teamAvatar, attacking);
                    DrawOverlay(iter.Current.Key, regionInfo.ColorId);
                }
            }

            // The outline is refreshed once, after every overlay has been redrawn.
            MonoSingleton<OutlineMgr>.Inst.RefreshOutline();
        }

        /// <summary>
        /// Sets the territory UI to the current owner's avatar from the profile, then plays the
        /// status animation with the status and previous avatar from GenCountryAvatar, which reads
        /// its territory id from the stored mark.
        /// </summary>
        public void PlayTransferTerritoryAni(int territoryId) {
            MapMountPointUI uiProxy = territoryUIDic[territoryId];
            if (uiProxy == null) return;
            var self = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(territoryId).TeamAvatar;
            var status = 0;
            var orgAvatar = GenCountryAvatar(out status);
            uiProxy.InitRegionInfo(self.ToString());
            uiProxy.PlayTerritoryStatus(status, orgAvatar);
        }
        
        /// <summary>
        /// Reads the stored battle result with PopInt calls, each defaulting to 0 when the key is
        /// absent.
        /// </summary>
        public string GenCountryAvatar(out int status) {
            var territoryId = SGData.PopInt("Mark_TerritoryMark", 0, SGData.DataScope.Game);
            var isWin = SGData.PopInt("#isWin", 0, SGData.DataScope.Game) > 0;
            var isAttacker = SGData.PopInt("#playerCamp", 0, SGData.DataScope.Game) == 2;
            var owner = SGData.PopInt("#owner", 0, SGData.DataScope.Game);
            var bidder = SGData.PopInt("#bidder", 0, SGData.DataScope.Game);

            // The four outcomes map to 1 (defender won), 2 (defender lost), 3 (attacker won) and 4
            // (attacker lost); for example isWin false and #playerCamp 2 give 2 + 2 = 4, which
            // returns the player's own team avatar, and every other status returns the avatar
            // recorded for the marked territory.
            status = (isWin ? 1 : 2) + (isAttacker ? 2 : 0);
            return status switch {
                4 => ProfileMgr.TeamProfile.TeamAvatar,
                _ => ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(territoryId).TeamAvatar.ToString()
            };
        }
    #endregion

        //获取战斗中领土(显示进攻路线)
        public void RefreshTerritoryWar() {
            // ownATK lists the territories the player's team is attacking, and atkDic maps each
            // attacked territory to its attacker, with 0 meaning an airborne attack; the guide
            // arrows are refreshed before the markers are rebuilt.
            var ownATK = TerritoryUtils.GetPlayerTeamAttackTerritoryWarList();
            var atkDic = TerritoryUtils.TerritoryWarPath();

            SetGuideArrowVisible(true);
            this.InitATK(atkDic, ownATK);
        }

        /// <summary>
        /// Moves the glow from the previously tapped region to the tapped one and keeps the new
        /// list, so the next tap or OnDismiss can turn it off.
        /// </summary>
        private void OnTapTerritory(int regionId) {
            var glowList = new List<int> {regionId};

            DrawGlow(glowAniList, false); //关闭之前
            DrawGlow(glowList, true); //开启新的动画

            glowAniList = glowList;
        }

        /// <summary>
        /// i indexes warAreaMp; the local point is moved to world space by the map transform and
        /// then projected by the interaction's main camera.
        /// </summary>
        public Vector2 GetWarAreaMPScreenPos(int i) {
            var pos3d = this.transform.TransformPoint(warAreaMp[i]);
            return Interaction.mainCamera.WorldToScreenPoint(pos3d);
        }

        /// <summary>
        /// Example: three MPData with regionId 5, 5 and 7 give two RegionData entries, region 5
        /// holding two points and region 7 one.
        /// </summary>
        private void ReadMountPointsData() {
            mountPoints = new Dictionary<int, RegionData>();
            foreach (var mpData in atkMountPoint.mpDatas) {
                if(!mountPoints.ContainsKey(mpData.regionId)) {
                    mountPoints[mpData.regionId] = new RegionData(mpData.regionId);
                    mountPoints[mpData.regionId].mountPoint = new List<MPData>();
                }
                mountPoints[mpData.regionId].mountPoint.Add(mpData);
            }
            // Select passes the element index, so only indices 0 to 2 are moved down; (10, 10) at
            // index 1 becomes (10, 8), and index 3 onward is copied unchanged.
            warAreaMp = atkMountPoint.warAreaMp.Select((o, i) => i >= 3 ? o : o - Vector2.up * 2).ToArray();
        }

        /// <summary>
        /// Holds the last value passed to SetChildVisible, so UpdateChildVisible only toggles
        /// children when the overview state really changes.
        /// </summary>
        private bool TerritoryUIVisible { get; set; }

        /// <summary>
        /// Created on first access under the map at local z -1.01 with identity rotation and unit
        /// scale; territory UI items are instantiated under it.
        /// </summary>
        public Transform MPUIParent {
            get {
                if (_MPUIParent == null) {
                    GameObject MPUIGO = new GameObject {name = "UIParent"};
                    MPUIGO.transform.SetParent(this.transform);
                    _MPUIParent = MPUIGO.transform;
                    _MPUIParent.localPosition = new Vector3(0, 0, -1.01f);
                    _MPUIParent.localRotation = Quaternion.identity;
                    _MPUIParent.localScale = Vector3.one;
                }

                return _MPUIParent;
            }
            set => _MPUIParent = value;
        }

        /// <summary>
        /// Created on first access at local z -1.02, a little further along negative z than the UI
        /// parent; every attack marker is parented here.
        /// </summary>
        public Transform MPATKParent {
            get {
                if (_ATKParent == null) {
                    GameObject ATKParentGO = new GameObject {name = "ATKParent"};
                    ATKParentGO.transform.SetParent(this.transform);
                    _ATKParent = ATKParentGO.transform;
                    _ATKParent.localPosition = new Vector3(0, 0, -1.02f);
                    _ATKParent.localRotation = Quaternion.identity;
                    _ATKParent.localScale = Vector3.one;
                }

                return _ATKParent;
            }
            set => _ATKParent = value;
        }
      
        /// <summary>
        /// InitMapParent records the map's direct children present at this moment, and
        /// SetChildVisible later toggles only those; the map is then centred on its start region.
        /// </summary>
        public void InitMapUI() {
            InitMapParent();
            
            InitCtryObjDic();
            MonoSingleton<OutlineMgr>.Inst.InitOutLine();
            CenteBerlin();
        }

        /// <summary>
        /// Runs only while territoryUIDic is null; it adds one UI item per countryMountPoint entry,
        /// and a repeated regionId there would make Dictionary.Add throw.
        /// </summary>
        private void CreateRegionUI() {
            if (territoryUIDic != null) return;
            this.territoryUIDic = new Dictionary<int, MapMountPointUI>();
            var regionLevs = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryLev();
            foreach (var ctryData in countryMountPoint.mpDatas) {
                //在攻击标识处添加领土UI
                //添加领土等级
                GameObject UIItemGO = Instantiate(MPUIItem, this.MPUIParent);
                UIItemGO.name = "Ctry" + ctryData.regionId;

                MapMountPointUI atkUI = UIItemGO.GetComponent<MapMountPointUI>();
                // level keeps its default value when the region has no configured level.
                regionLevs.TryGetValue(ctryData.regionId, out var level);
                atkUI.InitRegionUI(ctryData.regionId, level, ctryData);
                this.territoryUIDic.Add(ctryData.regionId, atkUI);
            }
            // Forced so the new items take the current zoom scale even in overview or when curRate
            // has not changed.
            this.SetUIChildScale(true);
        }

        private List<GameObject> CtryParent = new List<GameObject>();

        private void InitMapParent() {
            for (int i = 0, iLen = this.transform.childCount; i < iLen; i++) {
                // Every direct child is stored, including the one named "BorderLin", which
                // SetChildVisible treats differently.
                CtryParent.Add(this.transform.GetChild(i).gameObject);
            }
        }

        private void InitCtryObjDic() {
            regionObjDic = new Dictionary<int, CountryObj>();
            var regionObjs = this.transform.GetComponentsInChildren<CountryObj>();
            foreach (var regionObj in regionObjs) {
                // The id is the second underscore-separated part of the object name, so
                // "Region_12" gives 12; a name without a numeric second part makes int.Parse
                // throw, and a repeated id makes Add throw.
                var regionId = int.Parse(regionObj.name.Split('_')[1]);
                regionObjDic.Add(regionId, regionObj);
            }
        }
    #region  侵略标识(需要根据颜色的不同放到不同的标识上)
        /// <summary>
        /// atkDic maps attacked id to attacker id; ownATK marks which attacks belong to the
        /// player's team and picks sprite index 0 for them.
        /// </summary>
        public void InitATK(Dictionary<int, int> atkDic, List<int> ownATK) {
            if (fightGoDic == null) {
                fightGoDic = new Dictionary<int, GameObject>();
            }
            else {
                this.fightGoDic.Clear();
                if (fightGoPool != null) {
                    // Entries destroyed outside this class compare equal to null in Unity and are
                    // dropped, so the remaining pool indices line up with live objects again.
                    fightGoPool.RemoveAll(sprite => sprite == null);
                }
            }

            if (this.fightGoPool == null) {
                this.fightGoPool = new List<GameObject>();
            }

            // Regions that both attack and are attacked; their incoming arrows are shifted
            // sideways so that two opposing arrows do not overlap.
            var eachFight = this.EachFightFiltrate(atkDic);
            foreach (var ATKItem in atkDic) {
                CreateATKGo(ATKItem.Value, ATKItem.Key, ownATK != null && ownATK.Contains(ATKItem.Key),
                    eachFight != null && eachFight.Contains(ATKItem.Key));
            }

            var poolCount = this.fightGoPool == null ? 0 : this.fightGoPool.Count;
            // Pool objects past the number of attacks shown this time are hidden; for example with
            // 5 pooled objects and 3 attacks, indices 3 and 4 are deactivated.
            for (int i = atkDic.Count; i < poolCount; i++) {
                if (fightGoPool[i] != null) {
                    fightGoPool[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Example: {3→5, 5→3, 7→0} has keys {3, 5, 7} and values {5, 3, 0}, so the result is {3,
        /// 5}; Intersect also removes duplicates.
        /// </summary>
        public List<int> EachFightFiltrate(Dictionary<int, int> atkDic) {
            var atkDicKey = atkDic.Keys.ToList();
            var atkDicValue = atkDic.Values.ToList();
            return atkDicKey.Intersect(atkDicValue).ToList();
        }

        /// <summary>
        /// goCount, the number of markers already added this round, is used as the pool index, so
        /// markers are taken from the pool in the order atkDic is enumerated.
        /// </summary>
        private GameObject CreateATKGo(int attacker, int attacked, bool isOwnAtk, bool eachFight) {
            GameObject atkGO = null;
            SpriteRenderer spriteRenderer;

            Vector2 atkVector;
            float atkLen;
            Quaternion quat;
            // 当前进攻数量，用于保存映射
            var goCount = fightGoDic.Count;
            //空降
            var isAirBorne = attacker == 0;
            //进攻箭头
            GetATKPos(attacker, attacked, eachFight, out atkVector, out quat, out atkLen); 

            // A destroyed or missing pool slot leads to a new object, which is appended to the end
            // of the pool.
            if (this.fightGoPool.Count > goCount && fightGoPool[goCount] != null) {
                atkGO = fightGoPool[goCount];
                atkGO.name = attacker + ":" + attacked;
            }
            else {
                atkGO = new GameObject(attacker + ":" + attacked, typeof(SpriteRenderer));
                this.fightGoPool.Add(atkGO);
            }

            atkGO.transform.SetParent(this.MPATKParent);
            spriteRenderer = atkGO.GetComponent<SpriteRenderer>();
            atkGO.transform.localPosition = new Vector2(atkVector.x * WidthScale, atkVector.y * HeightScale);
            atkGO.transform.localScale = Vector3.one * AtkScale(isAirBorne);

            // Airborne markers use Simple draw mode and sortingOrder 35 with no rotation; arrows
            // use Tiled mode, so changing size.y stretches the sprite along its length, and
            // sortingOrder 34 keeps them under airborne markers.
            if (isAirBorne) {
                spriteRenderer.sprite = airBornSprite[isOwnAtk ? 0 : 1];
                spriteRenderer.drawMode = SpriteDrawMode.Simple;
                spriteRenderer.sortingOrder = 35;
                //攻击标识无需旋转，直接置0
                atkGO.transform.rotation = Quaternion.identity;
            }
            else {
                spriteRenderer.sprite = atkArrowSprite[isOwnAtk ? 0 : 1];
                spriteRenderer.drawMode = SpriteDrawMode.Tiled;
                atkGO.transform.localRotation = quat;
                // The arrow height comes from GetArrowATKHigh: the full distance for cross-sea
                // pairs, otherwise a fixed 3.
                spriteRenderer.size = new Vector2(spriteRenderer.size.x, GetArrowATKHigh(atkGO.name, atkLen));
                spriteRenderer.sortingOrder = 34;
            }

            // The final local position is atkVector without the width and height factors,
            // replacing the scaled value set before the sprite setup.
            atkGO.transform.localPosition = new Vector2(atkVector.x, atkVector.y); //xy互换本来的意思
            atkGO.transform.localScale = Vector3.one * AtkScale(isAirBorne);
            // Example: attacker 12 and attacked 34 give 120034; keys stay distinct only while
            // attacked ids are below 10000.
            var key = attacker * 10000 + attacked;
            fightGoDic.Add(key, atkGO); //添加进字典
            atkGO.SetActive(true);
            return atkGO;
        }

        //传入的参数：非关键Mountpoint，关键Mountpoint 反正是符合的就是了
        //攻击点的坐标 - 经过处理，存放在POINTDATA中，防止出现减法烦恼，检查xy
        //攻击箭头的Angle - 箭头的中心，pyvot是比较靠前的
        //攻击箭头的长度
        public void GetATKPos(int attacker, int attacked, bool eachFight,
            out Vector2 atkPos, out Quaternion quat, out float atkLen) {
            // Airborne attacks use the attacked region's airborne mount point with no rotation and
            // zero length; other attacks go from the attacker's sign point towards the attacked
            // region (A) to the attacked region's sign point for that attacker (B). A failed
            // lookup is logged and leaves that point at the zero vector.
            bool isAirBorne = attacker == 0;
            Vector2 A = new Vector2();
            Vector2 B = new Vector2();
            atkPos = new Vector2();
            quat = Quaternion.identity;
            atkLen = 0;

            if (mountPoints.ContainsKey(attacked)) {
                if (isAirBorne) {
                    try {
                        B = mountPoints[attacked].GetAirborneMP().unity2DLocation;
                    }
                    catch (Exception) {
                        Debug.Log(attacked);
                    }
                }
                else {
                    try {
                        B = mountPoints[attacked].GetAttackSignMP(attacker).unity2DLocation;
                    }
                    catch (Exception) {
                        Debug.Log("攻击终止领土:" + attacked + "少了" + attacker);
                    }
                }
            }

            if (!isAirBorne) {
                if (mountPoints.ContainsKey(attacker)) {
                    try {
                        A = mountPoints[attacker].GetAttackSignMP(attacked).unity2DLocation;
                    }
                    catch (Exception) {
                        Debug.Log("攻击起始领土:" + attacker + "少了" + attacked);
                    }

                    // The marker sits at the midpoint, and length and angle are measured on the
                    // difference scaled by the map's width and height so they match what is drawn.
                    atkPos = (B + A) / 2; // 中点
                    Vector2 beElay = B - A; // 中轴线，待修正
                    beElay = new Vector2(beElay.x * WidthScale, beElay.y * HeightScale);
                    atkLen = beElay.magnitude;
                    
                    // Angle is measured from up (0 to 180 degrees) and is applied about -z when
                    // the direction points right, otherwise about +z. Example: direction (1, 0)
                    // gives 90 degrees about Vector3.back, which turns the sprite's up into right.
                    float angle = Vector2.Angle(beElay, Vector2.up);
                    var cross = Vector2.Dot(beElay, Vector2.right) >= 0
                        ? Vector3.back
                        : Vector3.forward;
                    quat = Quaternion.AngleAxis(angle, (cross));
                    
                    // Perpendicular returns the same vector for v and -v, so the id comparison is
                    // what puts A→B and B→A on opposite sides; the offset is multiplied by spaceX
                    // and then divided by the map's scale to return to local units.
                    if (eachFight) {
                        //计算垂线并确定方向
                        var dir = Perpendicular(beElay) * spaceX;
                        var sign = attacker > attacked ? 1 : -1;
                        atkPos += sign * new Vector2(dir.x / WidthScale, dir.y / HeightScale);
                    }
                }
            }
            
            // Airborne attacks override the midpoint, rotation and length with B, identity and 0.
            atkPos = isAirBorne ? B : atkPos;
            quat = isAirBorne ? Quaternion.identity : quat;
            atkLen = isAirBorne ? 0 : atkLen;
        }

        /// <summary>
        /// For (x, y) with x not zero this returns (-y/x, 1) normalised, whose dot product with (x,
        /// y) is -y + y = 0; for example (2, 2) gives about (-0.707, 0.707). A vertical vector (x
        /// equal to 0) gives (1, 0).
        /// </summary>
        public Vector2 Perpendicular(Vector2 vec) {
            if (vec.x == 0) {
                return new Vector2(1, 0);
            }

            return new Vector2(-vec.y / vec.x, 1).normalized;
        }
    #endregion

        /// <summary>
        /// Added to the y of a country's location when centring on it.
        /// </summary>
        [Range(0, 1)]
        public float centerOffsetY = 0.022f;

        //定位领土并播放脉冲动画

        [InspectorButton]
        public void CenterCountry(int territoryId, int focusLev = 0, bool withAni = false) {
            foreach (var ctryData in countryMountPoint.mpDatas) {
                if (territoryId != ctryData.regionId) continue;
                Interaction.CenterMapPosition(ctryData.unity2DLocation + new Vector2(0, centerOffsetY), focusLev);
                SetChildVisible(true);

                if (!withAni) break;
                var countryObj = GetMapCountryObj(ctryData.regionId);
                countryObj.PlayTwinkleAni(2, 30);
                return;
            }
        }

        /// <summary>
        /// Tweens the camera to the world position of the offset location and passes onFinish to
        /// the tween; if the id is not found, nothing moves and onFinish is not called.
        /// </summary>
        public void CenterCountryAni(int territoryId, Action onFinish = null) {
            foreach (var ctryData in countryMountPoint.mpDatas) {
                if (territoryId != ctryData.regionId) continue;
                Interaction.CameraTweenMove(Interaction.transform.TransformPoint(ctryData.unity2DLocation + new Vector2(0, centerOffsetY)), 0, true, onFinish);
                return;
            }
        }

        /// <summary>
        /// Centres on region 2303 at the interaction's criticalLev without animation; InitMapUI
        /// calls this to set the starting view.
        /// </summary>
        public void CenteBerlin() {
            var regionId = 2303;
            var level = Interaction.criticalLev;
            CenterCountry(regionId, level);
        }

        [Header("目标缩放大小")]
        public float tgtScale = 2;

        /// <summary>
        /// 缩放计算
        /// </summary>
        public void SetUIChildScale(bool force = false) {
            // Unless forced, this does nothing in overview or when the rate moved by less than 0.1
            // since the last call.
            if (IsOverView && !force) return;
            var rate = MonoSingleton<MapMgr>.Inst.Interaction.GetMapUIScaleRate();
            if (System.Math.Abs(rate - curRate) < 0.1f && !force) return;
            curRate = rate;
            // Mathf.Lerp clamps the rate to 0..1; for example rate 0.5 with tgtScale 2 gives a UI
            // scale of 1.5.
            float scale = Mathf.Lerp(1, tgtScale, curRate); //lerp表示从1到T的缩放比例
            Vector3 uiScale = Vector3.one * scale;

            MapMountPointUI.TeamAvatarScaleSet(curRate);

            // Iterates territoryUIDic, so this expects CreateRegionUI to have run.
            foreach (var region in this.territoryUIDic) {
                region.Value.SetMountPointUiScale(uiScale);
            }
        }
    #region  显示攻击图标的逻辑

        /// <summary>
        /// Target of the InvokeRepeating started in OnBringIn and cancelled in OnDismiss by the
        /// same name string.
        /// </summary>
        public void GuideArrowControl() {
            SetGuideArrowVisible();
        }

        private void SetGuideArrowVisible(bool force = false) {
            // Nothing changes while the map camera is disabled, so arrows keep their last state
            // off the map.
            if (!Interaction.mainCamera.enabled) {
                return;
            }

            // Index i holds the bid state of area i + 1; cfg.tag is later used as tag - 1, so
            // territory tags must be 1 to 3.
            var inBidPerid = new[] {false, false, false}; //领土分区竞拍时间状态标记
            var overflowTerritoryLimit = false; //领土数量已达最大
            List<int> canAttackRegionList = null;
            var timestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            var ctryCfg = CfgDataCollection.GetTerritoryCfgData();
            var totalBidSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();

            var teamId = Singleton<UserProfile>.Inst.InTeam ? Singleton<UserProfile>.Inst.TeamId : 0;
            var myTitle = TeamTitleEnum.None;
            if (teamId != 0) {
                overflowTerritoryLimit = ProfileMgr.TerritoryProfile.OverflowTerritoryLimit(
                    teamId, ProfileMgr.TeamProfile.TeamPoint);
                canAttackRegionList = ProfileMgr.TerritoryProfile.GetCanAttackTerritoryList(Singleton<UserProfile>.Inst.TeamId);
                for (int i = 0, iLen = inBidPerid.Length; i < iLen; i++) {
                    double startTime = 0;
                    inBidPerid[i] = ctryCfg.IsAreaInBidPeriod(i + 1, timestamp, out startTime);
                }
                myTitle = ProfileMgr.TeamProfile.GetTeamTitle(Singleton<UserProfile>.Inst.id);
            }

            // All arrows are hidden when the player has no team, has a title ranked past SubLeader
            // in the enum, the team is at its territory limit, there is no attackable list, or no
            // area is bidding.
            if (teamId == 0 || myTitle > TeamTitleEnum.SubLeader || overflowTerritoryLimit ||
                canAttackRegionList == null || inBidPerid.All(o => !o)) {
                foreach (var kvp in territoryUIDic) {
                    kvp.Value.SetGuideArrowVisible(false);
                }
                return;
            }

            // An arrow shows only for an attackable region whose area is bidding, which has a
            // record, is within its own bid period, is not currently won by this team, has not
            // been abandoned by it, is priced below the configured maximum for its level, and
            // passes TerritoryInfoPage.ShowArrow.
            foreach (var kvp in this.territoryUIDic) {
                var regionId = kvp.Key;
                bool canBid = false;

                if (canAttackRegionList.Contains(regionId)) {
                    var cfg = ctryCfg.GetTerritoryCfgItem(regionId);
                    if (cfg != null && inBidPerid[cfg.tag - 1]) {
                        //该领土分区参与竞拍
                        var record = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(cfg.id);
                        if (record != null) {
                            if (ctryCfg.IsTerritoryInBidPeriod(record.bTime, cfg.tag, timestamp, out double t,
                                    out var _) &&
                                record.GetCurrentBidder(totalBidSeq) != teamId &&
                                !record.IsAbandonByTeam(teamId, totalBidSeq)) {
                                var curBid = record.GetCurrentBidPrice(totalBidSeq);
                                var bid = ctryCfg.GetBidPriceCfgItem(cfg.level);
                                if (bid != null && curBid < bid.maxPrice) {
                                    //领土未竞拍满
                                    canBid = true;
                                }
                            }
                        }
                    }
                }

                kvp.Value.SetGuideArrowVisible(TerritoryInfoPage.ShowArrow(regionId) && canBid);
            }
        }

    #endregion

        //创建烟雾
        public void PlayFighting(int territoryId) {
            // Ignored for territories without a built UI item.
            if (territoryUIDic.ContainsKey(territoryId)) {
                territoryUIDic[territoryId].PlayFighting(true);
            }
        }

        /// <summary>
        /// status and orgTeam follow the values produced by GenCountryAvatar; unknown territories
        /// are ignored.
        /// </summary>
        public void PlayOwnerChangeEffect(int territory, int status, string orgTeam) {
            if (territoryUIDic.ContainsKey(territory)) {
                territoryUIDic[territory].PlayTerritoryStatus(status, orgTeam);
            }
        }

        /// <param name="colorIdx">0表示disable掉该overlay</param>
        public void DrawOverlay(int regionId, int colorIdx = 0) {
            // colorIdx is also used as the region mesh's sortingOrder; 0 turns the overlay off.
            if (!regionObjDic.ContainsKey(regionId)) return;
            CountryObj regionObj = regionObjDic[regionId];
            regionObj.MeshRenderer.sortingOrder = colorIdx;

            if (colorIdx == 0) {
                regionObj.DisableOverlay();
                return;
            }
            
            var cfg = CfgDataCollection.GetTerritoryCfgData();
            // The colour comes from the config as an HTML colour string parsed by Unity's
            // ColorUtility.
            ColorUtility.TryParseHtmlString(cfg.GetTerritoryCLR(colorIdx), out Color color);
            regionObj.OverlayColor = color;
            regionObj.EnableOverlay();
        }

        /// <summary>
        /// Tint applied by DrawGlow each time a region's glow is switched on.
        /// </summary>
        public Color glowColor = new Color(0.4627451f, 0.8666667f, 1f, 1f);

        public void DrawGlow(List<int> regionIdList, bool enable) {
            // A null or empty list does nothing.
            if (regionIdList == null || regionIdList.Count == 0) return;
            foreach(var regionId in regionIdList) {
                DrawGlow(regionId, enable);
            }
        }

        public void DrawGlow(int regionId, bool enable) {
            // Regions missing from regionObjDic are skipped silently.
            if (!regionObjDic.ContainsKey(regionId)) return;
            var regionObj = regionObjDic[regionId];
            if (!enable) {
                regionObj.DisableGlow();
                return;
            }

            regionObj.GlowColor = glowColor;
            regionObj.EnableGlow();
        }

        /// <summary>
        /// Returns null for regions that have no CountryObj.
        /// </summary>
        public CountryObj GetMapCountryObj(int regionId) {
            if (!regionObjDic.ContainsKey(regionId)) return null;
            return regionObjDic[regionId];
        }

        /// <summary>
        /// Skipped while the camera is tweening; the scale is updated first, and visibility only
        /// when the overview state differs from TerritoryUIVisible. Hiding the territories also
        /// clears the selected territory's glow.
        /// </summary>
        private void UpdateChildVisible() {
            if (Interaction.CameraTweenning) {
                return;
            }

            //混合取景和领土单一取景缩放的处理
            SetUIChildScale();
            if (TerritoryUIVisible == !IsOverView) return;
            SetChildVisible(!IsOverView);
            if (!TerritoryUIVisible) ResetTerritoryGlow();
        }

        /// <summary>
        /// Called when the zoom level changes; refreshes visibility and then redraws the outline
        /// for focusLev.
        /// </summary>
        public void OnTerritoryLODChange(int focusLev) {
            UpdateChildVisible();
            MonoSingleton<OutlineMgr>.Inst.RefreshOutline(false, focusLev);
        }

        private void SetChildVisible(bool visble) {
            for (int i = 0; i < CtryParent.Count; i++) {
                //领土变化时，把分割线隐藏掉
                if (CtryParent[i].name == "BorderLin") {
                    // The child named "BorderLin" always takes the opposite state, so it shows in
                    // overview and hides when territories are visible.
                    CtryParent[i].SetActive(!visble);
                }
                else {
                    CtryParent[i].SetActive(visble);
                }
            }

            TerritoryUIVisible = visble;
        }

        private void ResetTerritoryGlow() {
            DrawGlow(Interaction.SelectedTerritory, false);
        }

        [InspectorButton("加载数据")]
        public void PPT0() {
            // Reloads mount point data from the assets without rebuilding the UI.
            InitMapData();
        }

        [InspectorButton("所有空降点点满")]
        public void PPT1() {
            // Every configured territory gets attacker 0, so only airborne markers are drawn, and
            // the first three ids are drawn as own attacks; at least three territory ids must
            // exist.
            var mpKeys = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
            var politicanATKDic = new Dictionary<int, int>();
            foreach (var mpItem in mpKeys) {
                politicanATKDic.Add(mpItem, 0);
            }
            var atkDicValue = politicanATKDic.Keys.ToList();
            this.InitATK(politicanATKDic, new List<int> { atkDicValue[0], atkDicValue[1], atkDicValue[2] });
        }

        //创建新图标
        [InspectorButton("创建所有互相攻击箭头")]
        public void PPT2() {
            // The dictionary and pool lists are emptied without destroying their objects, then one
            // mutual-attack arrow is created for each linkOthers pair of each territory; a pair
            // listed twice would make fightGoDic.Add throw.
            var mpKeys = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
            if (this.fightGoDic == null) {
                this.fightGoDic = new Dictionary<int, GameObject>();
            }
            else if (this.fightGoDic.Count > 0) {
                this.fightGoDic.Clear();
            }

            if (this.fightGoPool == null) {
                this.fightGoPool = new List<GameObject>();
            }
            else if (this.fightGoPool.Count > 0) {
                this.fightGoPool.Clear();
            }

            foreach (var mpKey in mpKeys) {
                var ownAtkList = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(mpKey).linkOthers;
                foreach (var attackedItem in ownAtkList) {
                    CreateATKGo(mpKey, attackedItem, false, true);
                }
            }
        }

        [InspectorButton("删除所有进攻标识")]
        public void PPT11() {
            // The child count is read once and index 0 is destroyed each pass, because
            // DestroyImmediate removes the child at once and the next one moves to index 0.
            var frameCount = this._ATKParent.childCount;
            for (int i = 0; i < frameCount; i++) {
                DestroyImmediate(_ATKParent.GetChild(0).gameObject);
            }
        }

        //创建领土新UI
        [InspectorButton("创建所有领土")]
        public void PPT3() {
            // Builds the territory UI only while territoryUIDic is null.
            CreateRegionUI();
        }

        [InspectorButton("删除所有领土")]
        public void PPT31() {
            // The dictionary is emptied and each UI child is destroyed using the same index-0 loop
            // as PPT11.
            if (territoryUIDic != null) territoryUIDic.Clear();
            var frameCount = this._MPUIParent.childCount;
            for (int i = 0; i < frameCount; i++) {
                DestroyImmediate(_MPUIParent.GetChild(0).gameObject);
            }
        }

        [Scale("RefreshSpace", 0, 10)]
        public float spaceX = 4;

        /// <summary>
        /// Recomputes every linked arrow as a mutual attack with the new spacing; each object is
        /// found by its "attacker:attacked" name under the attack parent, so the arrows from PPT2
        /// must exist.
        /// </summary>
        public void RefreshSpace(float space) {
            this.spaceX = space;
            var mpKeys = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
            foreach (var mpKey in mpKeys) {
                var ownAtkList = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(mpKey).linkOthers;
                foreach (var attackedItem in ownAtkList) {
                    Vector2 atkVector;
                    float atkLen;
                    Quaternion quat;
                    this.GetATKPos(mpKey, attackedItem, true, out atkVector, out quat, out atkLen);
                    var atkGO = this.MPATKParent.Find(mpKey + ":" + attackedItem).gameObject;
                    var spriteRenderer = atkGO.GetComponent<SpriteRenderer>();
                    atkGO.transform.localPosition = new Vector2(atkVector.x * WidthScale, atkVector.y * HeightScale);
                    atkGO.transform.localScale = Vector3.one * AtkScale(false);
                    spriteRenderer.drawMode = SpriteDrawMode.Tiled;
                    atkGO.transform.localRotation = quat;
                    spriteRenderer.size = new Vector2(spriteRenderer.size.x, GetArrowATKHigh(atkGO.name, atkLen));
                }
            }
        }

        /// <summary>
        /// tmpAttacker and tmpAttacked choose the pair drawn by CreateSingleArrow; attacker 0 draws
        /// an airborne marker.
        /// </summary>
        public int tmpAttacker; //攻击方测试
        public int tmpAttacked; //被攻击方测试

        //创建单个箭头进行测试
        [InspectorButton("创建单个箭头")]
        public void CreateSingleArrow() {
            var attacker = this.tmpAttacker;
            var attacked = this.tmpAttacked;
            var eachFight = false;
            var blue = false;

            //空降
            var isAirBorne = attacker == 0;
            var isAirBorne2 = attacker == 0;

            Vector2 A = new Vector2();
            Vector2 B = new Vector2();
            Vector2 C = new Vector2();
            Quaternion quat = Quaternion.identity;
            float atkLen = 0;

            if (mountPoints.ContainsKey(attacked)) {
                try {
                    B = mountPoints[attacked].GetAttackSignMP(attacker).unity2DLocation;
                    var item = new GameObject("1", typeof(SpriteRenderer));
                    item.transform.SetParent(this.MPATKParent);
                    var spriteRenderer = item.GetComponent<SpriteRenderer>();
                    item.transform.localPosition = new Vector2(B.x * WidthScale, B.y * HeightScale);
                    item.transform.localScale = Vector3.one * AtkScale(isAirBorne);
                    spriteRenderer.sprite = Loader.SpriteLoader("Attack_Airborne_Blue");
                }
                catch (Exception) {
                    Debug.Log("攻击终止领土:" + attacked + "少了" + attacker);
                }
            }

            if (!isAirBorne2) {
                if (mountPoints.ContainsKey(attacker)) {
                    try {
                        A = mountPoints[attacker].GetAttackSignMP(attacked).unity2DLocation;
                        var itemStart = new GameObject("2", typeof(SpriteRenderer));
                        itemStart.transform.SetParent(MPATKParent);
                        var spriteRenderer = itemStart.GetComponent<SpriteRenderer>();
                        itemStart.transform.localPosition = new Vector2(A.x * WidthScale, A.y * HeightScale);
                        itemStart.transform.localScale = Vector3.one * AtkScale(isAirBorne2);
                        spriteRenderer.sprite = Loader.SpriteLoader("Attack_Airborne_Blue");
                    }
                    catch (Exception) {
                        Debug.Log("攻击起始领土:" + attacker + "少了" + attacked);
                    }

                    C = (B + A) / 2;
                    try {
                        var itemEach = new GameObject("3", typeof(SpriteRenderer));
                        itemEach.transform.SetParent(MPATKParent);
                        var spriteRenderer = itemEach.GetComponent<SpriteRenderer>();
                        itemEach.transform.localPosition = new Vector2(C.x * WidthScale, C.y * HeightScale);
                        itemEach.transform.localScale = Vector3.one * AtkScale(true);
                        spriteRenderer.sprite = Loader.SpriteLoader("Attack_Airborne_Blue");
                    }
                    catch (Exception exc) {
                        Debug.Log(exc.Message);
                    }

                    Vector2 beElay = B - A;
                    beElay = new Vector2(beElay.x * WidthScale, beElay.y * HeightScale);
                    atkLen = beElay.magnitude;
                    float angle = Vector2.Angle(beElay, Vector2.up);
                    var cross = Vector2.Dot(beElay, Vector2.right) >= 0
                        ? Vector3.back
                        : Vector3.forward;
                    quat = Quaternion.AngleAxis(angle, cross);
                    if (eachFight) {
                        //计算垂线并确定方向
                        var dir = Perpendicular(beElay) * spaceX;
                        var sign = attacker > attacked ? 1 : -1;
                        C += sign * new Vector2(dir.x / WidthScale, dir.y / HeightScale);
                    }
                }
            }
            C = isAirBorne2 ? B : C;
            quat = isAirBorne2 ? Quaternion.identity : quat;
            atkLen = isAirBorne2 ? 0 : atkLen;

            try {
                var item = new GameObject(attacker + ":" + attacked, typeof(SpriteRenderer));
                item.transform.SetParent(this.MPATKParent);
                var spriteRenderer = item.GetComponent<SpriteRenderer>();
                item.transform.localPosition = new Vector2(C.x * WidthScale, C.y * HeightScale);
                item.transform.localScale = Vector3.one * AtkScale(isAirBorne);
                if (isAirBorne) {
                    spriteRenderer.sprite =
                        Loader.SpriteLoader(blue ? "Attack_Airborne_Blue" : "Attack_Airborne_Red");
                    spriteRenderer.drawMode = SpriteDrawMode.Simple;
                }
                else {
                    spriteRenderer.sprite =
                        Loader.SpriteLoader(blue ? "Attack_Arrow_Blue" : "Attack_Arrow_Red");
                    spriteRenderer.drawMode = SpriteDrawMode.Tiled;
                    item.transform.localRotation = quat;
                    spriteRenderer.size = new Vector2(spriteRenderer.size.x, GetArrowATKHigh(item.name, atkLen));
                }
            }
            catch (Exception exc) {
                Debug.Log(exc.Message);
            }
        }

        /// <summary>
        /// Built on the first IsCrossSea call and rebuilt if it is later found empty.
        /// </summary>
        private List<string> _crossSeaATK = null;

        [Range(0, 2)]
        public float arrowAtkScale = 0.4f;
        [Range(0, 2)]
        public float airBornScale = 0.6f;

        /// <summary>
        /// Cross-sea arrows stretch over the whole distance: with atkLen 2 and scale 0.4 the height
        /// is 5, which the 0.4 scale brings back to 2; every other arrow has a fixed height of 3.
        /// </summary>
        private float GetArrowATKHigh(string atkName, float atkLen) {
            if (IsCrossSea(atkName)) {
                return atkLen / AtkScale(false);
            }
            return 3;
        }

        private float AtkScale(bool isAirBorn = false) {
            if (!isAirBorn) {
                return arrowAtkScale;
            }
            return airBornScale;
        }

        /// <summary>
        /// The list is read as consecutive pairs a, b, and each pair adds "a:b" and "b:a", so it
        /// matches marker names in both attack directions.
        /// </summary>
        public bool IsCrossSea(string atkName) {
            if (_crossSeaATK == null || _crossSeaATK.Count == 0) {
                List<string> keyValuePairs = new List<string> {
                    "1005", "1011", "1006", "1026", "1007", "1023", "1020", "1067", "1039", "1057", "1051", "1052", "1051",
                    "1070", "2007", "2021", "2007", "2061", "2017", "2031", "2020", "2039", "2031", "2046", "2039", "2069",
                    "2049", "2070", "3021", "3059", "3047", "3060", "3061", "3067", "1502", "1301", "1505", "1302", "1201",
                    "1405", "1523", "1417", "2404", "2503", "2401", "2505", "2417", "2203", "2523", "2521", "2416", "2521"
                };
                var dicCount = keyValuePairs.Count;
                _crossSeaATK = new List<string>(dicCount * 2);
                // Steps by two, so the list needs an even number of entries.
                for (var i = 0; i < dicCount; i += 2) {
                    _crossSeaATK.Add(keyValuePairs[i] + ":" + keyValuePairs[i + 1]);
                    _crossSeaATK.Add(keyValuePairs[i + 1] + ":" + keyValuePairs[i]);
                }
            }

            return _crossSeaATK.Contains(atkName);
        }
    }
}
