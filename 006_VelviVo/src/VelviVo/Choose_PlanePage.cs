/*
 * Builds the plane picker: it collects owned, seasonal-experience and usable egg planes for a
 * target category, sorts them by score, narrows them with level and type toggles, and shows
 * details for the picked plane. OnCreate fills the two toggle lists once. Each OnBringIn resets
 * the filters, pops the confirm callback and calls Refresh, which reads the page parameters and
 * goes through RefreshBtnStatus to ShowPlaneList. Toggle taps flip bits in levelMask and typeMask
 * and rebuild the list by the same path. Picking an item fills the detail properties and reports
 * it to a parent PopPage_Choose, and OnTapConfirm hands the choice on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace VelviVo
{
    public class Choose_PlanePage : AbstractPage
    {
         /// <summary>
         /// Category whose planes are listed; ANY lists every owned plane. Refresh overwrites it
         /// from the "cat" parameter, defaulting to P.
         /// </summary>
         private PlaneCategory _targetCat = PlaneCategory.ANY;

   private GameMode _gameMode = GameMode.UNKNOWN;

   /// <summary>
   /// Action mode name when one is set, else the game mode name; an empty value makes Refresh close
   /// the page.
   /// </summary>
   private string _activityName;
   public ScrollRect scroll;
   /// <summary>
   /// Local position and Z rotation given to the hint hand when the Hand property first
   /// instantiates it.
   /// </summary>
   [Header("手势")]
   public Vector3 handPosition = Vector3.zero;

   public int handZAngle = 115;

   /// <summary>
   /// Order of the level toggles: bit i of levelMask stands for catList[i], and OnCreate gives
   /// toggle i this category.
   /// </summary>
   private List<PlaneCategory> catList = new List<PlaneCategory>
   {
      PlaneCategory.H,
      PlaneCategory.F,
      PlaneCategory.C,
      PlaneCategory.P
   };

   private ActMode _actMode = ActMode.none;

   private readonly BoolProperty _privateSelectedProperty = new BoolProperty();

   private readonly Property<string> _privatePlaneIconProperty = new Property<string>();

   private readonly Property<string> _privatePlaneShortNameProperty = new Property<string>();

   private readonly Property<string> _privatePlaneNameProperty = new Property<string>();

   private readonly Property<string> _privateClassProperty = new Property<string>();

   private readonly Property<string> _privateTypeProperty = new Property<string>();

   private readonly Property<string> _privateLevelProperty = new Property<string>();

   private readonly Property<string> _privateTipProperty = new Property<string>();

   private readonly Property<bool> _privateCategoryBgVisibleProperty = new Property<bool>();

   private readonly Property<bool> _privateAnimationVisibleProperty = new Property<bool>();

   private readonly Collection<PlaneChooseItem> _privatePlaneList = new Collection<PlaneChooseItem>();

   private readonly Collection<PlaneCategoryModel> _privateCategoryList = new Collection<PlaneCategoryModel>();

   private readonly Collection<PlaneTypeCategory> _privateTypeList = new Collection<PlaneTypeCategory>();

   private readonly BoolProperty _privateIsThemePlaneProperty = new BoolProperty();

   private readonly Property<string> _privateEggActIconProperty = new Property<string>();

   private readonly Property<int> _privateScoreProperty = new Property<int>();

   private readonly Property<string> _privateTypeIconProperty = new Property<string>();

   private readonly Property<bool> _privateNeedLastInfoProperty = new Property<bool>();

   /// <summary>
   /// Order of the type toggles: bit i of typeMask stands for natureList[i], matching the items
   /// OnCreate fills.
   /// </summary>
   private List<PlaneNature> natureList = new List<PlaneNature>()
   {
      PlaneNature.NATURE_LEVEL,
      PlaneNature.NATURE_INTEGRATED,
      PlaneNature.NATURE_COASTAL,
      PlaneNature.NATURE_REMOCON
   };

   /// <summary>
   /// From the "plane" parameter; ShowPlaneList preselects an item matching it only when
   /// _selectPlane is empty.
   /// </summary>
   private string _initPlane = string.Empty;

   /// <summary>
   /// From the "code" parameter; it takes priority over _initPlane when choosing which item to
   /// preselect.
   /// </summary>
   private string _selectPlane = string.Empty;

   private string _selectEggPlane = string.Empty;

   private GameObject _hand;

   /// <summary>
   /// Bit masks of the active level and type toggles; zero means that filter is off, so
   /// FilterPlanes keeps every plane for it.
   /// </summary>
   private int levelMask = 0;

   private int typeMask = 0;

   /// <summary>
   /// True when the activity name is Territory; this moves used planes to the end, blocks picking
   /// overhauling planes and skips the basic-plane fallback.
   /// </summary>
   private bool IsTerritoryMode { get; set; }

   /// <summary>
   /// Callback popped from the "onConfirm" parameter on each bring-in and called with the picked
   /// plane's code.
   /// </summary>
   private Action<string> _onConfirm;

   public bool Selected
   {
      get => _privateSelectedProperty.GetValue();
      set => _privateSelectedProperty.SetValue(value);
   }

   public string PlaneIcon
   {
      get => _privatePlaneIconProperty.GetValue();
      set => _privatePlaneIconProperty.SetValue(value);
   }

   public string PlaneShortName
   {
      get => _privatePlaneShortNameProperty.GetValue();
      set => _privatePlaneShortNameProperty.SetValue(value);
   }

   public string PlaneName
   {
      get => _privatePlaneNameProperty.GetValue();
      set => _privatePlaneNameProperty.SetValue(value);
   }

   public string Class
   {
      get => _privateClassProperty.GetValue();
      set => _privateClassProperty.SetValue(value);
   }

   public string Type
   {
      get => _privateTypeProperty.GetValue();
      set => _privateTypeProperty.SetValue(value);
   }

   public string Level
   {
      get => _privateLevelProperty.GetValue();
      set => _privateLevelProperty.SetValue(value);
   }

   public string Tip
   {
      get => _privateTipProperty.GetValue();
      set => _privateTipProperty.SetValue(value);
   }

   public bool CategoryBgVisible
   {
      get => _privateCategoryBgVisibleProperty.GetValue();
      set => _privateCategoryBgVisibleProperty.SetValue(value);
   }

   public bool AnimationVisible
   {
      get => _privateAnimationVisibleProperty.GetValue();
      set => _privateAnimationVisibleProperty.SetValue(value);
   }

   public Collection<PlaneChooseItem> PlaneList => _privatePlaneList;

   public Collection<PlaneCategoryModel> CategoryList => _privateCategoryList;

   public Collection<PlaneTypeCategory> TypeList => _privateTypeList;

   public bool IsThemePlane
   {
      get => _privateIsThemePlaneProperty.GetValue();
      set => _privateIsThemePlaneProperty.SetValue(value);
   }

   public Color overhaulingColor = Color.gray;

   public Color themeColor = Color.green;

   public string EggActIcon
   {
      get => _privateEggActIconProperty.GetValue();
      set => _privateEggActIconProperty.SetValue(value);
   }

   public int Score
   {
      get => _privateScoreProperty.GetValue();
      set => _privateScoreProperty.SetValue(value);
   }

   public string TypeIcon
   {
      get => _privateTypeIconProperty.GetValue();
      set => _privateTypeIconProperty.SetValue(value);
   }

   /// <summary>
   /// Creates the hint hand from the "Hand" prefab under this page on the first true assignment,
   /// then only toggles it; setting false before any creation does nothing, and the getter is false
   /// while no hand exists.
   /// </summary>
   private bool Hand
   {
      get => _hand && _hand.activeSelf;
      set
      {
         if (value && !_hand)
         {
            _hand = Instantiate(Loader.UIPrefabLoader("Hand"), transform);
            _hand.transform.localPosition = handPosition;
            _hand.transform.localEulerAngles = new Vector3(0, 0, handZAngle);
         }

         if (_hand)
         {
            _hand.SetActive(value);
         }
      }
   }

   public bool NeedLastInfo
   {
      get => _privateNeedLastInfoProperty.GetValue();
      set => _privateNeedLastInfoProperty.SetValue(value);
   }

   /// <summary>
   /// Set on each bring-in and cleared by any toggle tap or OnTapOK; while set, ShowPlaneList may
   /// add the basic-plane fallback, show the required-plane tip and schedule the hint hand.
   /// </summary>
   private bool needHand = false;

   /// <summary>
   /// Item currently shown in the details; cleared on dismiss, so a fresh bring-in starts with
   /// NeedLastInfo false.
   /// </summary>
   private PlaneChooseItem _lastPlaneChooseItem;

   /// <summary>
   /// Runs once: it subscribes the three select handlers, which OnDestroy removes again, and labels
   /// toggle item i after catList[i] or natureList[i].
   /// </summary>
   public override void OnCreate()
   {
      PlaneList.OnItemSelect += PlaneList_OnItemSelect;
      CategoryList.OnItemSelect += CategorySelect;
      TypeList.OnItemSelect += TypeSelect;

      for (var i = 0; i < catList.Count; i++)
      {
         var model = CategoryList.GetItem(i);
         model.category = catList[i];
         model.Label   = model.category.ToString();
      }
      for (var i = 0; i < natureList.Count; i++)
      {
         var model = TypeList.GetItem(i);
         model.Nature    = natureList[i];
         model.TypeIcon  = UIDataUtils.GetPlaneNatureIcon(model.Nature);
         model.Label     = LocalizeUtils.GetPlaneNature(model.Nature);
      }
   }

   public override void OnBringIn()
   {
      if (scroll != null)
      {
         scroll.verticalNormalizedPosition = 1;
      }
      
      // Clears the filters and egg icon left from the last show; Refresh then rebuilds the list
      // with needHand set.
      EggActIcon = "";
      levelMask    = 0;
      typeMask     = 0;
      CategoryBgVisible = false;
      needHand     = true;
      NeedLastInfo = _lastPlaneChooseItem != null;
      // The callback is taken out of Param on each show; OnTapConfirm calls it with ?., so a show
      // without one still works.
      _onConfirm   = Param.TryPopGet<Action<string>>("onConfirm");

      Refresh();
      // Subscribed on each show and removed in OnDismiss, so forbid flags refresh only while the
      // page is shown.
      GroupMgr.OnGroupUpdateEvent += OnGroupUpdate;
   }

   public override void OnDismiss(bool destroyed)
   {
      Hand = false;
      // Clearing Param means the next show sees only the parameters given for it, and Refresh
      // falls back to its defaults for the rest.
      Param.Clear();
      _lastPlaneChooseItem = null;
      GroupMgr.OnGroupUpdateEvent -= OnGroupUpdate;
   }

   public override void OnDestroy()
   {
      PlaneList.OnItemSelect    -= PlaneList_OnItemSelect;
      CategoryList.OnItemSelect -= CategorySelect;
      TypeList.OnItemSelect     -= TypeSelect;

      base.OnDestroy();
   }

   /// <summary>
   /// Toggles the tapped level bit: an item already Selected has its bit set, so XOR clears it,
   /// otherwise OR sets it. For PositionIndex 2, levelMask goes 0 to 4 on the first tap and back to
   /// 0 on the second.
   /// </summary>
   public void CategorySelect(ItemContext context)
   {
      var cat = context as PlaneCategoryModel;
      if (cat != null)
      {
         if (cat.Selected)
         {
            levelMask ^= 1 << cat.PositionIndex;
         }
         else
         {
            levelMask |= 1 << cat.PositionIndex;
         }
      }

      // Drops the collection's own single selection so the mask alone drives Selected, and stops
      // the first-show hints before rebuilding.
      CategoryList.SelectedItem = null;
      needHand = false;
      RefreshBtnStatus();
   }

   /// <summary>
   /// Same toggle as CategorySelect, on typeMask: with typeMask 3, a Selected item at PositionIndex
   /// 1 leaves typeMask at 1.
   /// </summary>
   public void TypeSelect(ItemContext context)
   {
      var type = context as PlaneTypeCategory;
      if (type != null)
      {
         if (type.Selected)
         {
            typeMask ^= 1 << type.PositionIndex;
         }
         else
         {
            typeMask |= 1 << type.PositionIndex;
         }
      }

      TypeList.SelectedItem = null;
      needHand = false;
      RefreshBtnStatus();
   }   

   /// <summary>
   /// Copies each mask bit to the matching toggle's Selected, bit i to item i, then rebuilds the
   /// plane list; levelMask 5 marks toggles 0 and 2.
   /// </summary>
   private void RefreshBtnStatus()
   {
      for (var i = 0; i < CategoryList.Count; i++)
      {
         CategoryList.GetItem(i).Selected = ((1 << i) & levelMask) != 0;
      }

      for (var i = 0; i < TypeList.Count; i++)
      {
         TypeList.GetItem(i).Selected = ((1 << i) & typeMask) != 0;
      }

      ShowPlaneList();
   }

   /// <summary>
   /// Reads this show's parameters; "cat" defaults to P, while missing "mode" and "actMode" give
   /// UNKNOWN and none.
   /// </summary>
   private void Refresh()
   {
      IsThemePlane = false;
      _targetCat   = Param.TryGet("cat", PlaneCategory.P);
      _gameMode    = Param.TryGet("mode", GameMode.UNKNOWN);
      _actMode     = Param.TryGet("actMode", ActMode.none);
      _activityName = _actMode != ActMode.none ? _actMode.ToString() : _gameMode.ToString();
      _initPlane   = Param.TryGet("plane", string.Empty);
      _selectPlane = Param.TryGet("code", string.Empty);
      // Territory is detected by name, so it follows from actMode Territory, or from a game mode
      // of the same name when no action mode is set.
      IsTerritoryMode = _activityName.Equals(nameof(ActMode.Territory));

      // Without an activity name the page closes and no list is built.
      if (string.IsNullOrEmpty(_activityName))
      {
         OnTapClose();
         return;
      }

      RefreshBtnStatus();
   }

   /// <summary>
   /// With both masks zero it returns the input list itself, not a copy. Otherwise a plane stays
   /// when each nonzero mask holds the bit of its real code's category or nature, and order is
   /// kept.
   /// </summary>
   private List<string> FilterPlanes(List<string> planes)
   {
      var filteredPlanes = new List<string>();
      if (levelMask == 0 && typeMask == 0)
      {
         return planes;
      }
      for (var i = 0; i < planes.Count; i++)
      {
         var realPlaneCode = PlaneCodeMgr.GetRealPlaneCode(planes[i], out var _);
         var cat = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(realPlaneCode);
         var nature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(realPlaneCode);
         // A category or nature absent from its list gives IndexOf -1, and 1 << -1 is 1 << 31 in
         // C#, which no toggle bit overlaps, so such a plane is dropped while that filter is on.
         if (levelMask == 0 || (levelMask & (1 << catList.IndexOf(cat))) > 0)
         {
            if (typeMask == 0 || (typeMask & (1 << natureList.IndexOf(nature))) > 0)
            {
               filteredPlanes.Add(planes[i]);
            }
         }
      }
      return filteredPlanes;
   }

   /// <summary>
   /// Rebuilds the bound plane list on each call and picks the selection again from the parameters.
   /// </summary>
   private void ShowPlaneList()
   {
      //所有飞机
      var planes = _targetCat == PlaneCategory.ANY
         ? ProfileMgr.PlaneProfile.GetAllOwnedPlanes()
         : ProfileMgr.PlaneProfile.GetOwnedPlanes(_targetCat);
      //针对攻防战模式
      if (_gameMode == GameMode.ATTACK_PLANE_CONFIRM || _gameMode == GameMode.ATTACK_PLANE_CONFIRM_WITH_TIMER
                                                     || _gameMode == GameMode.DEFENSE_PLANE_CONFIRM)
      {
         // In attack and defense confirm modes it also adds owned planes of each category from P
         // up to, but not including, the target in enum order; with target P nothing is added.
         for (var i = PlaneCategory.P; i < _targetCat; i++)
         {
            planes.AddRange(ProfileMgr.PlaneProfile.GetOwnedPlanes(i));
         }
      }
      //限定飞机
      var seasonalVals = ProfileMgr.SeasonManualProfile.GetExperiencingPlaneList();
      // Experience planes join only when not already listed and their category matches the target,
      // or when the target is ANY.
      for (var i = 0; i < seasonalVals.Count; i++)
      {
         var cur = seasonalVals[i];
         if (!planes.Contains(cur))
         {
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(cur) == _targetCat ||
                _targetCat        == PlaneCategory.ANY)
            {
               planes.Add(cur);
            }
         }
      }
      //限定飞机
      var eggPlaneList = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetAllEggPlaneCode();
      // Egg planes are checked by their real code's category and added when usable, with no
      // duplicate check.
      foreach (var item in eggPlaneList)
      {
         if (_targetCat != PlaneCategory.ANY)
         {
            var realPlaneCode = PlaneCodeMgr.GetRealPlaneCode(item, out var _);
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(realPlaneCode) !=
                _targetCat)
               continue;
         }

         if (ProfileMgr.EggPlaneProfile.CanUseEggPlane(item))
         {
            planes.Add(item);
         }
      }
      // Scores are looked up by real code, so an egg plane ranks with its base plane.
      if (_gameMode.IsOnlyPVPMode() || _gameMode.IsInfiniteBattleMode() || _gameMode.IsChampionsLeagueMode())
      {
         planes = planes
            .OrderByDescending(x =>
            {
               var realPlaneCode = PlaneCodeMgr.GetRealPlaneCode(x, out var _);
               return ProfileMgr.PlaneProfile.GetPlaneScore(realPlaneCode);
            })
            .ToList();
      }
      // SortPlane sorts the list in place and returns the Territory used-plane list, or an empty
      // one, which InitInfo later gets as a used flag; filtering after sorting keeps this order.
      var sortPlane = SortPlane(planes);
      planes=FilterPlanes(planes);
      var invokeSelect = false;
      // When nothing is left on a first show outside Territory, the basic plane of the target
      // category, P for ANY, is listed alone with a tip naming it, and invokeSelect marks this
      // case.
      if (!IsTerritoryMode && planes.Count == 0 && needHand)
      {
         invokeSelect = true;
         var actualCat    = _targetCat == PlaneCategory.ANY ? PlaneCategory.P : _targetCat;
         var basicPlane   = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(actualCat);
         planes.Add(basicPlane);
         if (_gameMode.IsChampionsLeagueMode())
         {
            Tip = string.Empty;
         }
         else
         {
            Tip = LanguageManager.GetValue("PlaneRequired_Tip2", actualCat, LocalizeUtils.GetPlaneName(basicPlane));
         }
      }
      else if (_targetCat != PlaneCategory.ANY && needHand)
      {
         if (IsTerritoryMode)
         {
            Tip = string.Empty;
         }
         else if (_gameMode.IsChampionsLeagueMode())
         {
            Tip = string.Empty;
         }
         else
         {
            Tip = LanguageManager.GetValue("PlaneRequired_Tip1", _targetCat);
         }
      }
      else
      {
         Tip = string.Empty;
      }

      // Reset so that a matching item below sets it again through PlaneList_OnItemSelect; it then
      // decides whether the hint hand shows.
      Selected = false;
      var count = planes.Count;
      if (count == 1 && invokeSelect)
      {
         var planeChooseItem = PlaneList.GetItem(0);
         var planeCode       = planes[0];
         // The fallback plane is built without the theme flag and preselected only if it matches
         // the "code" or "plane" parameter.
         planeChooseItem.InitInfo(planeCode, sortPlane.Contains(planeCode), false, 1);
         var eggCode = planeChooseItem.eggPlaneCode;
         var isMatchEgg = _selectEggPlane == eggCode && !string.IsNullOrEmpty(eggCode);
         // A "code" match wins; the "plane" match is tried only when no code was given, and either
         // may also match the item's egg code.
         var isMatchNormal = !string.IsNullOrEmpty(_selectPlane) && (_selectPlane == planeCode || isMatchEgg);
         var isMatchInit = string.IsNullOrEmpty(_selectPlane) && !string.IsNullOrEmpty(_initPlane) &&
                           (_initPlane == planeCode || _initPlane == eggCode);
         if (isMatchNormal || isMatchInit)
         {
            Selected = true;
            PlaneList_OnItemSelect(planeChooseItem);
         }
      }
      else
      {
         for (var i = 0; i < count; i++)
         {
            var planeChooseItem = PlaneList.GetItem(i);
            var planeCode       = planes[i];
            planeChooseItem.InitInfo(planeCode, sortPlane.Contains(planeCode), CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(planeCode));
            var eggCode = planeChooseItem.eggPlaneCode;
            // Each item gets a level color: gray while overhauling, the theme color for a season
            // theme plane, else white.
            if (planeChooseItem.IsOverHauling)
            {
               planeChooseItem.LevelColor = overhaulingColor;
            }
            else if(planeChooseItem.IsThemePlane)
            {
               planeChooseItem.LevelColor = themeColor;
            }
            else
            {
               planeChooseItem.LevelColor = Color.white;
            }
            var isMatchEgg    = _selectEggPlane == eggCode && !string.IsNullOrEmpty(eggCode);
            var isMatchNormal = !string.IsNullOrEmpty(_selectPlane) && (_selectPlane == planeCode || isMatchEgg);
            var isMatchInit = string.IsNullOrEmpty(_selectPlane) && !string.IsNullOrEmpty(_initPlane) &&
                              (_initPlane == planeCode || _initPlane == eggCode);
            // If several items match, each is selected in turn and PlaneList_OnItemSelect
            // deselects the previous one, so the last match stays picked.
            if (isMatchNormal || isMatchInit)
            {
               Selected = true;
               PlaneList_OnItemSelect(planeChooseItem);
               StartCoroutine(MoveToTargetItem(planeChooseItem.PositionIndex));
            }
         }
      }

      // The empty-state animation shows only when no plane is listed.
      AnimationVisible = count == 0;
      PageHepler.RemoveMoreoutItem(count, PlaneList);
      // With no selection on a first show and a first item that is not overhauling, the hint hand
      // appears after 0.5 seconds; PlaneList_OnItemSelect and OnDismiss hide it again.
      if (!Selected && count > 0 && !PlaneList.GetItem(0).IsOverHauling && needHand)
      {
         MonoSingletonAC<Invoker>.Inst.InvokeDelay(() => { Hand = true; }, 0.5f);
         IsThemePlane = false;
      }
   }

   /// <summary>
   /// Waits 0.2 seconds, then moves the scroll toward the content child at idx over 0.2 seconds;
   /// idx must be a valid child index of the content.
   /// </summary>
   private IEnumerator MoveToTargetItem(int idx)
   {
      yield return new WaitForSeconds(0.2f);
      if (scroll != null)
      {
         scroll.Move2TargetPosition(scroll.content.GetChild(idx) as RectTransform, 0.2f);
      }
   }

   /// <summary>
   /// 按战力降序排序；领土模式下已参战的排在最后。
   /// </summary>
   private IList<string> SortPlane(List<string> planes)
   {
      if (IsTerritoryMode)
      {
         // Planes already used in this week's bid sequence go last, and among the rest higher
         // scores come first.
         var bidSeq    = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
         var usedPlane = ProfileMgr.GameEtcProfile.GetTerritoryUsedPlanes(bidSeq);
         planes.Sort((x, y) =>
         {
            var realPlaneCodeX = PlaneCodeMgr.GetRealPlaneCode(x, out var eggPlaneCodeX);
            var realPlaneCodeY = PlaneCodeMgr.GetRealPlaneCode(y, out var eggPlaneCodeY);
            // Used planes are matched by the listed code, not by the real code.
            var xUsed          = usedPlane.Contains(x);
            var yUsed          = usedPlane.Contains(y);
            if (xUsed != yUsed)
            {
               return xUsed ? 1 : -1;
            }

            var scoreX = ProfileMgr.PlaneProfile.GetPlaneScore(realPlaneCodeX);
            var scoreY = ProfileMgr.PlaneProfile.GetPlaneScore(realPlaneCodeY);
            // A real plane and its egg variant share a code, and the real plane sorts first.
            if (realPlaneCodeX == realPlaneCodeY)
            {
               // With x plain and y an egg variant, false.CompareTo(true) gives -1, so x comes
               // first.
               return string.IsNullOrEmpty(eggPlaneCodeY).CompareTo(string.IsNullOrEmpty(eggPlaneCodeX));
            }

            // Equal scores compare as equal, so List.Sort may order ties in either way.
            return scoreY.CompareTo(scoreX);
         });

         // The used list is returned so ShowPlaneList can flag those items.
         return usedPlane;
      }

      // Outside Territory: higher score first, with the same real-code rule for a plane and its
      // egg variant; an empty list is returned so no item is flagged as used.
      planes.Sort((x, y) =>
      {
         var realPlaneCodeX = PlaneCodeMgr.GetRealPlaneCode(x, out var eggPlaneCodeX);
         var realPlaneCodeY = PlaneCodeMgr.GetRealPlaneCode(y, out var eggPlaneCodeY);
         var scoreX         = ProfileMgr.PlaneProfile.GetPlaneScore(realPlaneCodeX);
         var scoreY         = ProfileMgr.PlaneProfile.GetPlaneScore(realPlaneCodeY);
         if (realPlaneCodeX == realPlaneCodeY)
         {
            return string.IsNullOrEmpty(eggPlaneCodeY).CompareTo(string.IsNullOrEmpty(eggPlaneCodeX));
         }

         return scoreY.CompareTo(scoreX);
      });
      return new List<string>();
   }

   /// <summary>
   /// Shows one item's details and reports it to a parent PopPage_Choose; in Territory an
   /// overhauling item only raises a tip and changes nothing else.
   /// </summary>
   private void PlaneList_OnItemSelect(ItemContext itemContext)
   {
      NeedLastInfo = true;

      var planeItem = itemContext as PlaneChooseItem;
      if (planeItem != null)
      {
         if (IsTerritoryMode && planeItem.IsOverHauling)
         {
            TipsMgr.Inst.Create("SelectOtherPlanesTip");
         }
         else
         {
            var planeCode    = planeItem.planeCode;
            var eggPlaneCode = planeItem.eggPlaneCode;
            planeItem.Selected = true;
            if (!Selected)
            {
               Selected = true;
            }

            // Only the previous item is deselected, so at most the newest pick stays Selected.
            if (planeItem != _lastPlaneChooseItem)
            {
               if (_lastPlaneChooseItem != null)
                  _lastPlaneChooseItem.Selected = false;
            }

            if (ParentPage is PopPage_Choose popPage)
            {
               // The parent gets the egg code when the item has one, else the plane code.
               popPage.SelectInfo(0, string.IsNullOrEmpty(planeItem.eggPlaneCode) ? planeItem.planeCode : planeItem.eggPlaneCode);
            }

            _lastPlaneChooseItem     = planeItem;
            // Class and type come from the plane code, while the name also uses the egg code.
            var planeEtcInfo         = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            PlaneIcon                = _lastPlaneChooseItem.PlaneIcon;
            PlaneName                = LocalizeUtils.GetPlaneName(planeCode, eggPlaneCode);
            if (string.IsNullOrEmpty(eggPlaneCode))
            {
               EggActIcon = "";
               IsThemePlane = _lastPlaneChooseItem.IsThemePlane;
            }
            else
            {
               var eggPlaneAttrAddCfgData = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneCode);
               EggActIcon               = eggPlaneAttrAddCfgData.Icon;
               // Egg planes never show the theme marker.
               IsThemePlane = false;
            }
            PlaneShortName           = LocalizeUtils.GetPlaneShortName(planeCode);
            Level                    = LanguageManager.GetAddColonValue(nameof(LanguageKey.Level)) + planeItem.PlaneLevel;
            Class                    = LanguageManager.GetAddColonValue(nameof(LanguageKey.Class)) + planeEtcInfo.Category.ToString();
            Type                     = LocalizeUtils.GetPlaneNature(planeEtcInfo.Nature);
            Score                    = planeItem.Score;
            TypeIcon                 = planeItem.TypeIcon;
         }
      }


      // Clears the collection's own selection, since each item's Selected tracks the pick, and
      // hides the hint hand in both branches.
      PlaneList.SelectedItem = null;
      Hand = false;
   }

   /// <summary>
   /// A forbidden plane raises a tip and returns before the parent confirms; otherwise the callback
   /// gets the plane code, never the egg code, and the parent confirms even when nothing is picked.
   /// </summary>
   public void OnTapConfirm()
   {
      if (_lastPlaneChooseItem != null)
      {
         if (_lastPlaneChooseItem.IsForbid)
         {
            TipsMgr.Inst.Create(LanguageManager.GetValue("该{0}已被队长限制使用",
               LanguageManager.GetValue(nameof(LanguageKey.Plane))));
            return;
         }
         _onConfirm?.Invoke(_lastPlaneChooseItem.planeCode);
      }

      if (ParentPage is PopPage_Choose popPage)
      {
         popPage.ConfirmSelect();
      }
   }

   public void OnTapTheme()
   {
      // Without a picked plane there is nothing to show a bubble for.
      if (_lastPlaneChooseItem == null)
         return;
      PageHepler.ShowThemePlaneBubble(_lastPlaneChooseItem.planeCode);
   }

   public void OnTapCategory()
   {
      CategoryBgVisible = !CategoryBgVisible;
   }

   /// <summary>
   /// Clears both filters and the first-show hints, then rebuilds the full list.
   /// </summary>
   public void OnTapOK()
   {
      needHand = false;
      typeMask    = 0;
      levelMask    = 0;
      RefreshBtnStatus();
   }

   /// <summary>
   /// In a friendly-battle group, each listed item reads its forbid state again; other groups leave
   /// the flags untouched.
   /// </summary>
   private void OnGroupUpdate()
   {
      if (MonoSingleton<GroupMgr>.Inst.CurrentGroup?.IsFriendlyBattle ?? false)
      {
         for (int i = 0; i < PlaneList.Count; i++)
         {
            var item =  PlaneList.GetItem(i);
            item.RefreshForbid();
         }
      }
   }
    }
}
