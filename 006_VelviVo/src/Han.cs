/*
 * Builds per-category lists of which planes to show from config and profile data, and spawns the
 * chosen plane as a 3D model on a stand, switching it on swipes, category tabs, dot clicks,
 * detail-page arrows and messenger events. RefreshShowPlaneNames fills CategoryAndPlanes and the
 * flat showPlanes list. The switching methods turn an index in showPlanes into a plane code and
 * pass it to LoadPlane. LoadPlane creates or reuses a cached model, makes it current, re-attaches
 * pendants and broadcasts MSG_ChangePlane. Start must build the lists before the first LoadPlane,
 * because every navigation step looks up CurrentPlaneCode in showPlanes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Dravinix;
using VelviVo;
using Dravinix.Lib.Experiment;
using Dravinix.MiniJSON;

public class Han : MonoSingleton<Han> { //Hangar
    public Transform stand;
    public ShadowManager shadowManager;
    public PlanePendantMgr PlanePendantMgr;
    /// <summary>
    /// Static, so every instance shares it; in this class only SwitchAutoRotate changes it.
    /// </summary>
    private static bool _autoRotate;
    /// <summary>
    /// Codes of unlocked planes that have been displayed at least once, saved to prefs as a JSON
    /// array. GetSeenUnlockPlanes hands out this same list object.
    /// </summary>
    List<string> seenUnlockPlanes = new List<string>();
    public static bool AutoRotate {
        get { return _autoRotate; }
    }
    

    /// <summary>
    /// Rebuilt by RefreshShowPlaneNames; each value is the same list object that was appended into
    /// showPlanes for that category.
    /// </summary>
    private Dictionary<PlaneCategory, List<string>> CategoryAndPlanes = new Dictionary<PlaneCategory, List<string>>();
    /// <summary>
    /// Every category's display list joined in enum order, so index arithmetic can move across
    /// category borders; IndexOf returns -1 when the current plane is not listed.
    /// </summary>
    private List<string> showPlanes = new List<string>();
    /// <summary>
    /// Spawned models keyed by egg plane code when one is given, otherwise by plane code; entries
    /// are only ever added, so revisiting a plane reuses its instance.
    /// </summary>
    private Dictionary<string, PlayerPlanePrefabHierarchyKeeper> _planes = new Dictionary<string, PlayerPlanePrefabHierarchyKeeper>();
    /// <summary>
    /// Starts at 0, so the first profile update that sees any owned or experiencing plane triggers
    /// a rebuild of the display lists.
    /// </summary>
    private int lastOwnPlanesCnt;
    private PlaneCategory currentCategory;
    private PlayerPlanePrefabHierarchyKeeper currentPlaneKeeper;
    private Transform planePivotTrans;
    private Camera cam3D;

    protected override void Construct() {
        PageMgr.OnBasePageShow += OnBasePageShow;
    }

    protected override void Release() {
        PageMgr.OnBasePageShow -= OnBasePageShow;
    }

    /// <summary>
    /// Turns the 3D camera off whenever a base page other than MainPage appears; nothing in this
    /// handler turns it back on.
    /// </summary>
    void OnBasePageShow(string pageName) {
        if (pageName != "MainPage") {
            Active3DCamera(false);
        }
    }

    [ShowInInspector]
    public string CurrentPlaneCode {
        get {
            if (currentPlaneKeeper != null) {
                return currentPlaneKeeper.PlaneCode;
            }
            return null;
        }
    }
    [ShowInInspector]
    public string CurrentEggPlaneCode {
        get {
            if (currentPlaneKeeper != null) {
                return currentPlaneKeeper.EggPlaneCode;
            }
            return null;
        }
    }

    /// <summary>
    /// Each guard returns early, so a swipe switches planes only if it is horizontal, at least 200
    /// in velocity, and starts inside FingerRect. A left swipe moves to the next plane (+1) and a
    /// right swipe to the previous one (-1), wrapping at both ends.
    /// </summary>
    void OnSwip(SwipeGesture gesture) {
        // 教学时 滑动屏幕的逻辑不会执行
        if (MonoSingletonAC<TutorialMgr>.Inst.IsWork)
            return;

        // 只有 主页界面 才可以滑动
        if (!PageHepler.IsMainPageActiveAndNoBeCover()) {
            return;
        }

        if (gesture.Direction == FingerGestures.SwipeDirection.Down ||
            gesture.Direction == FingerGestures.SwipeDirection.Up) {
            return;
        }

        // 只有 滑动主页面 才可以切换飞机
        if (ProfileMgr.LocalSettings.SwipeScreenType == 1) {
            return;
        }

        if (gesture.Velocity < 200) {
            return;
        }

        Vector2 p = gesture.StartPosition;
        if (!FingerRect.Inst.Contains(p)) {
            return;
        }

        bool addIndex = gesture.SubHorizDirection == FingerGestures.SwipeDirection.Left;
        SwitchPlaneInLoop(addIndex ? 1 : -1);
    }

    /// <summary>
    /// Steps forward without wrapping and returns false at the last plane. If the current plane is
    /// not listed, IndexOf gives -1, so the first plane is loaded.
    /// </summary>
    public bool OnPlaneDetailPageNext() {
        int idx = showPlanes.IndexOf(CurrentPlaneCode);
        idx++;
        if (idx >= showPlanes.Count) {
            return false;
        }

        string planecode = showPlanes[idx];
        LoadPlane(planecode, ProfileMgr.LocalUserProfile.GetShownEggPlane(planecode));
        PlaySwitchClip();
        return true;
    }

    /// <summary>
    /// Steps back without wrapping; when the current plane is first or not listed (-1 - 1 = -2), it
    /// returns false and loads nothing.
    /// </summary>
    public bool OnPlaneDetailPagePre() {
        int idx = showPlanes.IndexOf(CurrentPlaneCode);
        idx--;
        if (idx < 0) {
            return false;
        }

        string planecode = showPlanes[idx];
        LoadPlane(planecode, ProfileMgr.LocalUserProfile.GetShownEggPlane(planecode));
        PlaySwitchClip();
        return true;
    }

    public bool IsEndDisplayPlaneForDetailPage() {
        // With an empty list this is -1 >= -1, so an empty list also counts as the end.
        return showPlanes.IndexOf(CurrentPlaneCode) >= showPlanes.Count - 1;
    }

    public bool IsStartDisplayPlaneForDetailPage() {
        return showPlanes.IndexOf(CurrentPlaneCode) <= 0;
    }

    /// <summary>
    /// Wraps only one step past either end. With 5 planes, from index 4 an offset of +1 gives 5,
    /// which becomes 0; from index 0 an offset of -1 gives -1, which becomes 4. The camera close-up
    /// is suppressed.
    /// </summary>
    public void SwitchPlaneInLoop(int indexOffset) {
        int idx = showPlanes.IndexOf(CurrentPlaneCode) + indexOffset;
        // 循环
        idx = idx > showPlanes.Count - 1 ? 0 : idx;
        idx = idx < 0 ? showPlanes.Count - 1 : idx;
        string planecode = showPlanes[idx];
        LoadPlane(planecode, ProfileMgr.LocalUserProfile.GetShownEggPlane(planecode), true);
        PlaySwitchClip();
    }

    /// <summary>
    /// Walks all planes once, starting at the current plane itself and wrapping. Example with 6
    /// planes and current index 4: the order is 4, 5, 0, 1, 2, 3. It stops at the first plane that
    /// is not owned and is either claimable as an experience plane, unlocked for the player's
    /// level, medal and boss state, or available for advance purchase. If nothing qualifies, no
    /// reload or sound happens.
    /// </summary>
    public void Switch2FirstPurchasablePlane() {
        int baseIdx = showPlanes.IndexOf(CurrentPlaneCode);
        string result = CurrentPlaneCode;

        for (int i = 0; i < showPlanes.Count; i++) {
            var idx = baseIdx + i;
            if (idx > showPlanes.Count - 1) {
                idx -= showPlanes.Count;
            }

            string planeCode = showPlanes[idx];

            if (!ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode)) {
                if (ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(planeCode, out var _) ==
                    SeasonManualExperience.UIState.CouldGet) {
                    result = planeCode;
                    break;
                }

                if (CfgDataCollection.GetPlaneEtcInfoCfgData().IsPlaneUnlocked(planeCode, Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), ProfileMgr.MapBuildingProfile.IsKilledBoss) ||
                    CfgDataCollection.GetPlaneEtcInfoCfgData().CanAdvanceBuy(planeCode, ProfileMgr.PlaneProfile.IsPlaneOwned)) {
                    result = planeCode;
                    break;
                }
            }
        }

        if (result != CurrentPlaneCode) {
            LoadPlane(result, ProfileMgr.LocalUserProfile.GetShownEggPlane(result), true);
            PlaySwitchClip();
        }
    }

    public int GetCurrentPlaneIndex() {
        return showPlanes.IndexOf(CurrentPlaneCode);
    }

    /// <summary>
    /// Takes an absolute index rather than an offset and wraps it the same way as
    /// SwitchPlaneInLoop. Because ignoreCamera stays false, a newly spawned model plays the camera
    /// close-up.
    /// </summary>
    public void ChangeFoucsPlaneBySell(int idx) {
        // 循环
        idx = idx > showPlanes.Count - 1 ? 0 : idx;
        idx = idx < 0 ? showPlanes.Count - 1 : idx;
        string planecode = showPlanes[idx];

        LoadPlane(planecode, ProfileMgr.LocalUserProfile.GetShownEggPlane(planecode));
        PlaySwitchClip();
    }

    void OnEnable() {
        AddListener();
    }

    void OnDisable() {
        RemoveListener();
    }

    /// <summary>
    /// The egg-plane activity branch overwrites the profile's current plane with the suit plane of
    /// the active egg config and shows that egg skin. Otherwise the stored current plane is shown
    /// with its chosen egg skin.
    /// </summary>
    void Start() {
        LoadSeenUnlockPlane();
        RefreshShowPlaneNames();

        if (ProfileMgr.LocalUserProfile.CheckNewEggPlaneAct()) {
            string eggPlaneCode = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig().EggPlaneCode;
            string suitPlaneCode = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneCode).SuitPlaneCode;
            ProfileMgr.PlaneProfile.CurrentPlane = suitPlaneCode;
            LoadPlane(suitPlaneCode, eggPlaneCode);
        }
        else {
            string planecode = ProfileMgr.PlaneProfile.CurrentPlane;
            LoadPlane(planecode, ProfileMgr.LocalUserProfile.GetShownEggPlane(planecode));
        }
    }

    /// <summary>
    /// Subscribed in OnEnable and removed in OnDisable, so a disabled object (for example via
    /// SetVisibility(false)) ignores swipes, category changes and list refresh messages.
    /// </summary>
    void AddListener() {
        ExtFingerGestures.OnSwipeEvt += OnSwip;
        Messenger<PlaneCategory>.AddListener("ChangeCategory", OnChangeCategory);
        Messenger<int>.AddListener("ClickDotToChangePlane", OnClickDotToChangePlane);
        Messenger.AddListener("UserProfileUpdate", OnOwnPlanesCntChange);
        Messenger.AddListener("MSG_HanPlaneSort", RefreshShowPlaneNames);
        Messenger.AddListener("MSG_EggEndChangeToProtoPlane", RefreshShowPlaneNames);
        UserProfile.OnLevelChanged += OnLevelChanged;
    }

    void RemoveListener() {
        ExtFingerGestures.OnSwipeEvt -= OnSwip;
        Messenger<PlaneCategory>.RemoveListener("ChangeCategory", OnChangeCategory);
        Messenger<int>.RemoveListener("ClickDotToChangePlane", OnClickDotToChangePlane);
        Messenger.RemoveListener("UserProfileUpdate", OnOwnPlanesCntChange);
        Messenger.RemoveListener("MSG_HanPlaneSort", RefreshShowPlaneNames);
        Messenger.RemoveListener("MSG_EggEndChangeToProtoPlane", RefreshShowPlaneNames);
        UserProfile.OnLevelChanged -= OnLevelChanged;
    }

    /// <summary>
    /// Pendants are refreshed only when the new level is exactly the bomb unlock level from config,
    /// not on later level-ups.
    /// </summary>
    private void OnLevelChanged(int newLevel) {
        if (newLevel == CfgDataCollection.GetMiscCfgData().BombWeaponLimit) {
            PlanePendantMgr.SetMissileAndBomb();
        }
    }

    /// <summary>
    /// Owned planes and experience planes are counted together, so gaining or losing either kind
    /// rebuilds the display lists; other profile updates are ignored.
    /// </summary>
    private void OnOwnPlanesCntChange() {
        int planesCount = ProfileMgr.PlaneProfile.GetOwnedPlanesCount();
        int experiencePlanesCount = ProfileMgr.SeasonManualProfile.GetExperiencingPlaneList().Count;
        int total = planesCount + experiencePlanesCount;
        if (total != lastOwnPlanesCnt) {
            RefreshShowPlaneNames();
            lastOwnPlanesCnt = total;
        }
    }

    /// <summary>
    /// For the fighter tab, a player with two or fewer owned planes in total is shown their top
    /// owned fighter by score. Other cases show the first plane of the category, or an empty code
    /// when the category has no entries.
    /// </summary>
    void OnChangeCategory(PlaneCategory category) {
        currentCategory = category;
        string idx;
        if (ProfileMgr.PlaneProfile.GetAllOwnedPlanes().Count <= 2 && category == PlaneCategory.Fighter) {
            idx = GetMaxIdAndOwnerPlane();
        }
        else {
            idx = CategoryAndPlanes[currentCategory].Count > 0
                    ? CategoryAndPlanes[currentCategory][0]
                    : "";
        }

        LoadPlane(idx, ProfileMgr.LocalUserProfile.GetShownEggPlane(idx), true);
    }

    private string GetMaxIdAndOwnerPlane() {
        var planeList = ProfileMgr.PlaneProfile.GetOwnedPlanes(PlaneCategory.Fighter);
        // Sorts the owned fighters with QuikSort using a score comparison predicate and takes the
        // head element.
        planeList.QuikSort((s, s1) => ProfileMgr.PlaneProfile.GetPlaneScore(s) < ProfileMgr.PlaneProfile.GetPlaneScore(s1));
        return planeList[0];
    }

    // 这个index是arrow的index 基于1
    void OnClickDotToChangePlane(int index) {
        // Uses currentCategory, which LoadPlane keeps in sync with the shown plane's category.
        // Example: index 3 selects planecodes[2].
        List<string> planecodes = CategoryAndPlanes[currentCategory];
        int idx = planecodes.IndexOf(CurrentPlaneCode);
        // 如果点击的是当前的飞机 就不切换
        if (idx != index - 1) {
            string planecode = planecodes[index - 1];
            LoadPlane(planecode, ProfileMgr.LocalUserProfile.GetShownEggPlane(planecode), true);
        }
    }

    /// <summary>
    /// Reads the saved JSON array from prefs. Anything that does not deserialize to a list is
    /// ignored, and codes the plane config no longer treats as valid are dropped.
    /// </summary>
    void LoadSeenUnlockPlane() {
        seenUnlockPlanes.Clear();
        string str = ProfileMgr.LocalUserProfile.Prefs.GetString("SeenUnlockPlanes", string.Empty);
        if (!string.IsNullOrEmpty(str)) {
            var data = Json.Deserialize(str) as List<object>;
            if (data != null) {
                foreach (object o in data) {
                    string item = o.ToString();
                    if (CfgDataCollection.GetPlaneEtcInfoCfgData().IsValidPlane(item)) {
                        seenUnlockPlanes.Add(item);
                    }
                }
            }
        }
    }

    public List<string> GetSeenUnlockPlanes() {
        return seenUnlockPlanes;
    }

    /// <summary>
    /// Comparator order: experience planes come first; then usable planes before unusable ones. Two
    /// usable planes are ordered by score, highest first. Everything else is ordered by
    /// CalcSortWeight, lowest first. A positive return places x after y.
    /// </summary>
    public static void SortPlaneDisplayOrder(List<string> needDisplayPlanes) {
        needDisplayPlanes.Sort((x, y) => {
            bool xIsOwned = ProfileMgr.PlaneProfile.IsPlaneUsable(x);
            bool yIsOwned = ProfileMgr.PlaneProfile.IsPlaneUsable(y);
            bool xIsExperience = ProfileMgr.SeasonManualProfile.IsExperiencePlane(x);
            bool yIsExperience = ProfileMgr.SeasonManualProfile.IsExperiencePlane(y);
            
            int xWeight = xIsExperience ? 1 : 0;
            int yWeight = yIsExperience ? 1 : 0;
            if (xWeight != yWeight) return yWeight - xWeight;
            
            int xWeight2 = xIsOwned ? 1 : 0;
            int yWeight2 = yIsOwned ? 1 : 0;
            if (xWeight2 != yWeight2) return yWeight2 - xWeight2;
            
            if (xIsOwned && yIsOwned) {
                int xScore = ProfileMgr.PlaneProfile.GetPlaneScore(x);
                int yScore = ProfileMgr.PlaneProfile.GetPlaneScore(y);
                return yScore - xScore;
            }
            
            int xSortWeight = CalcSortWeight(x);
            int ySortWeight = CalcSortWeight(y);
            return xSortWeight - ySortWeight;
        });
    }
    
    public static void BlueprintSortPlaneDisplayOrder(List<string> needDisplayPlanes) {
        needDisplayPlanes.Sort((x, y) => {
            bool xIsOwned = ProfileMgr.PlaneProfile.IsPlaneUsable(x);
            bool yIsOwned = ProfileMgr.PlaneProfile.IsPlaneUsable(y);
            bool xIsExperience = ProfileMgr.SeasonManualProfile.IsExperiencePlane(x);
            bool yIsExperience = ProfileMgr.SeasonManualProfile.IsExperiencePlane(y);

            bool xUsableEggPlane = ProfileMgr.EggPlaneProfile.HasUsableEggPlane(x);
            bool yUsableEggPlane = ProfileMgr.EggPlaneProfile.HasUsableEggPlane(y);
            
            // && binds tighter than ||, so the flag is set for an experience plane that is also
            // usable, or for any plane that has a usable egg plane.
            int xWeight = (xIsExperience  && xIsOwned || xUsableEggPlane) ? 1 : 0;
            int yWeight = (yIsExperience  && yIsOwned || yUsableEggPlane) ? 1 : 0;
            
            if (xWeight != yWeight) return yWeight - xWeight;
            
            int xSortWeight = CalcSortWeight(x);
            int ySortWeight = CalcSortWeight(y);
            return xSortWeight - ySortWeight;
        });
    }

    /// <summary>
    /// Lower values sort earlier. The weight is Ord plus 20000 per category step, and Renew planes
    /// subtract 10000 and their owned index. Example: Ord 5 in category 1 gives 20005; as a Renew
    /// plane with owned index 2 it becomes 20005 - 10000 - 2 = 10003. A plane missing from the
    /// config weighs 0.
    /// </summary>
    public static int CalcSortWeight(string planeCode) {
        PlaneEtcInfo info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
        if (info == null) return 0;
        int val = info.Ord;
        val += (int) info.Category * 20000;
                    
        if (info.AvailableLimt == PlaneAvailableLimit.Renew) {
            val -= 10000;
            val -= ProfileMgr.PlaneProfile.GetOwnedPlaneIdx(planeCode);
        }

        return val;
    }

    public static void SwitchAutoRotate() {
        _autoRotate = !_autoRotate;
        Messenger.Broadcast("HangarSwitchRotateMode");
    }

    /// <summary>
    /// Rebuilds the lists first if the plane is not listed yet, so later index-based navigation can
    /// find it.
    /// </summary>
    public void FocusPlane(string planeCode, string eggPlaneCode = "") {
        if (!showPlanes.Contains(planeCode)) {
            RefreshShowPlaneNames();
        }

        LoadPlane(planeCode, eggPlaneCode);
    }

    /// <summary>
    /// Negative enum values are skipped. A plane is listed only if its config is open and it is
    /// owned, has the Embedded availability limit, or is an experience plane while the season
    /// manual feature is unlocked. Each category list is sorted before being appended and stored.
    /// </summary>
    public void RefreshShowPlaneNames() {
        showPlanes.Clear();
        CategoryAndPlanes.Clear();
        List<string> ownedPlanes = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
        // 获取我的飞机
        foreach (PlaneCategory category in Enum.GetValues(typeof(PlaneCategory))) {
            if ((int) category < 0) continue;
            List<string> planes = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList(category);
            List<string> needDisplayPlanes = new List<string>();

            foreach (string planeCode in planes) {
                PlaneEtcInfo info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
                if (!info.IsOpen) continue;
                bool planeNeedDisplay = false;
                if (ownedPlanes.Contains(planeCode)) {
                    planeNeedDisplay = true;
                }
                // 添加在售飞机
                else if (info.AvailableLimt == PlaneAvailableLimit.Embedded) {
                    planeNeedDisplay = true;
                }
                // 体验飞机不为空且包含飞机
                else if (GameFuncMgr.IsSeasonManualUnlock() && ProfileMgr.SeasonManualProfile.IsExperiencePlane(planeCode)) {
                    planeNeedDisplay = true;
                }

                if (planeNeedDisplay) {
                    needDisplayPlanes.Add(planeCode);
                }
            }
            
            SortPlaneDisplayOrder(needDisplayPlanes);
            showPlanes.AddRange(needDisplayPlanes);
            CategoryAndPlanes.Add(category, needDisplayPlanes);
        }
    }

    /// <summary>
    /// Returns the stored list object itself, or a new empty list for a category that has no entry.
    /// </summary>
    public List<string> GetDisplayPlanes(PlaneCategory planeCategory) {
        List<string> list = null;
        CategoryAndPlanes.TryGetValue(planeCategory, out list);
        if (list == null) list = new List<string>();
        return list;
    }

    public bool isInDisplayPlanes(string planeCode) {
        foreach (var kv in CategoryAndPlanes) {
            if (kv.Value.Contains(planeCode)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Created lazily as a child of stand, 2 units forward in local z. All plane models are
    /// parented here, and LoadPlane sets its rotation for each plane.
    /// </summary>
    private Transform PlanePivotTrans {
        get {
            if (planePivotTrans == null) {
                planePivotTrans = new GameObject("planePivotTrans").transform;
                planePivotTrans.parent = stand;
                planePivotTrans.localPosition = new Vector3(0, 0, 2f);
                planePivotTrans.localScale = Vector3.one;
            }

            return planePivotTrans;
        }
    }

    // 根据eggPlaneCode优先查找如果没有的话根据planeCode读取没有蛋皮的飞机
    public void LoadPlane(string planeCode, string eggPlaneCode, bool ignoreCamera = false) {
        if (currentPlaneKeeper != null) {
            // Hides the previous model only when the plane or egg code changes, so loading the
            // same combination again keeps it visible.
            if (planeCode != currentPlaneKeeper.PlaneCode || eggPlaneCode != CurrentEggPlaneCode) {
                currentPlaneKeeper.gameObject.SetActive(false);
            }
        }

        // Same key rule as _planes: an empty egg code falls back to the plane code.
        string planeKey = string.IsNullOrEmpty(eggPlaneCode) ? planeCode : eggPlaneCode;
        if (!_planes.ContainsKey(planeKey)) {
            string planeName = CfgDataCollection.GetPlaneCodeMgr().GetPlaneName(planeCode, eggPlaneCode); 
            GameObject planeInstance = Instantiate(
                Loader.PlayerPlanePrefabLoader(CfgDataCollection.GetPlaneCodeMgr().GetPlanePrefabName(planeName, eggPlaneCode)), PlanePivotTrans);
            
            // The keeper is looked up from the new instance, including inactive children.
            PlayerPlanePrefabHierarchyKeeper keeper = planeInstance.GetComponentInChildren<PlayerPlanePrefabHierarchyKeeper>(true);
            keeper.PlaneMaterialLoader.Load(planeName); 
            keeper.PlaneCode = planeCode; // 缓存使用原始的planeCode，没有使用planeCode+eggCode的组合
            keeper.EggPlaneCode = eggPlaneCode;

            // This overload skips components on inactive objects. Every behaviour except
            // PlaneComponentInHan is disabled so the gameplay scripts stay idle in the display,
            // and visibility controllers are also hidden.
            foreach (var m in planeInstance.GetComponentsInChildren<MonoBehaviour>()) {
                if (!(m is PlaneComponentInHan)) {
                    m.enabled = false;
                }
                
                if (m is PlaneComponentVisibleController) {
                    (m as PlaneComponentVisibleController).Visible = false;
                }
            }

            // Scale and position come from config on first spawn only; the pivot rotation below is
            // reapplied on every call.
            float scale = CfgDataCollection.GetPlaneCodeMgr().GetPlaneDisplayScale(planeCode);
            planeInstance.transform.localScale = Vector3.one * scale;
            planeInstance.transform.localRotation = Quaternion.identity;
            Vector3 planeDisplayPosition =
                CfgDataCollection.GetPlaneCodeMgr().GetPlaneDisplayPosition_3DHangar(planeCode, eggPlaneCode);
            planeInstance.transform.localPosition = planeDisplayPosition;

            AppearanceControl.EquipEngineInMenu(planeCode, planeInstance.transform);
            AppearanceControl.SetFlyLight(planeInstance.transform);
            
            AppearanceControl.SetPlayerPlaneColliderSize(planeInstance.transform, eggPlaneCode);

            _planes[planeKey] = keeper;
            
            // The close-up plays only when a model is newly spawned and the caller did not ask to
            // skip it; reusing a cached model never plays it.
            if (!ignoreCamera) {
                CameraCloseUp.Inst.Play(false);
            }
        }

        PlanePivotTrans.localEulerAngles =
            CfgDataCollection.GetPlaneCodeMgr().GetGetPlaneDisplayRotation_3DHangar(planeCode);

        // Cache hits skip straight here and reactivate the stored instance.
        currentPlaneKeeper = _planes[planeKey];
        currentPlaneKeeper.gameObject.SetActive(true);
        CameraCloseUp.Inst.focusPlane = currentPlaneKeeper.gameObject;

        if (PlanePendantMgr.Keeper) {
            PlanePendantMgr.Keeper.DetachWeapon();  //换飞机时摘除武器和吊舱，避免绑在旧的飞机上
        }
        PlanePendantMgr.Keeper = currentPlaneKeeper;
        
        PlanePendantMgr.SetMissileAndBomb();
        PlanePendantMgr.SetPod();
        
        // Sets a scene-scoped flag when the shown plane is newly unlocked; ShowPlane is then
        // called for the same plane code.
        if (ProfileMgr.LocalUserProfile.IsNewUnlockPlane(planeCode)) {
            SGData.Put("newPlaneFlag", true, SGData.DataScope.Scene);
        }

        ProfileMgr.LocalUserProfile.ShowPlane(planeCode);

        // Keeps currentCategory in step with the shown plane so dot clicks index the right
        // category list.
        currentCategory = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
        
        if (shadowManager != null) {
            shadowManager.UpdateShadow(planeCode,CfgDataCollection.GetPlaneCodeMgr().GetEggPlaneName(eggPlaneCode),  currentPlaneKeeper.transform);
        }

        Messenger<string, string>.Broadcast("MSG_ChangePlane", currentPlaneKeeper.PlaneCode, currentPlaneKeeper.EggPlaneCode);

        // 记录这个飞机已经点开过一次了
        if (CfgDataCollection.GetPlaneEtcInfoCfgData().IsPlaneUnlocked(planeCode, Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), ProfileMgr.MapBuildingProfile.IsKilledBoss)
            && !seenUnlockPlanes.Contains(planeCode)) {
            seenUnlockPlanes.Add(planeCode);
            ProfileMgr.LocalUserProfile.Prefs.SetString("SeenUnlockPlanes", Json.Serialize(seenUnlockPlanes));
        }
        if (MonoSingletonAC<UIMark.MarkStorage>.Exist()) {
            MonoSingletonAC<UIMark.MarkStorage>.Inst.MultipleUseClick(planeCode);
        }
    }

    private void PlaySwitchClip() {
        UnitsAudioHelper.PlayUIClip("SwitchFocusPlane");
    }

    public void SetVisibility(bool isVisible) {
        gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Does nothing when no OutsideCameraManager exists or the map camera is active. The first
    /// child Camera found is cached for later calls.
    /// </summary>
    public void Active3DCamera(bool active = true) {
        if (OutsideCameraManager.Exist()) {
            if (OutsideCameraManager.Inst.CurrentCameraType == OutsideCameraType.MapCamera) {
                return;
            }

            if (cam3D == null) {
                cam3D = GetComponentInChildren<Camera>();
            }

            if (cam3D != null) {
                cam3D.enabled = active;
            }
        }
    }
}
