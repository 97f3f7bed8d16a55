/*
 * Drives a 30-level anniversary reward track. The page shows a level and progress bar, a
 * horizontally scrolling strip of reward items, a detail bubble for the selected reward and a
 * pinned "display" copy of a milestone reward. Refresh derives the level from the profile's Exp,
 * rebuilds every RewardList item's state and sizes the progress line from fixed layout constants.
 * With refreshFocus it also calls OnItemSelected(null), which scrolls to and selects a reward.
 * OnBringIn starts RefreshPerSec on a repeating schedule, OnDismiss cancels it, and every
 * page-level tap handler first calls CheckValid, which stops the action with a tip once the event
 * is closed.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
namespace VelviVo
{
    public partial class Anniversary_Manual : AbstractPage
    {
        /// <summary>
        /// Countdown text for the event end, rewritten by RefreshPerSec on each tick.
        /// </summary>
        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

        public UIBinding.Collection<AnniversaryManualRewardItem> RewardList
        {
            get
            {
                return _privateRewardList;
            }
            
        }
        private readonly UIBinding.Collection<AnniversaryManualRewardItem> _privateRewardList = new UIBinding.Collection<AnniversaryManualRewardItem>();

        public UIBinding.Collection<AnniversaryManualRewardItem> DisplayRwd
        {
            get
            {
                return _privateDisplayRwd;
            }
            
        }
        private readonly UIBinding.Collection<AnniversaryManualRewardItem> _privateDisplayRwd = new UIBinding.Collection<AnniversaryManualRewardItem>();

        /// <summary>
        /// Lower bound of the level bar; at the top level Refresh pins this to 29 and NextLevel to
        /// 30, so the bar shows the last step as full.
        /// </summary>
        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();

        public int NextLevel
        {
            get => _privateNextLevelProperty.GetValue();
            set => _privateNextLevelProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int> _privateNextLevelProperty = new UIBinding.Property<int>();

        public string Status
        {
            get => _privateStatusProperty.GetValue();
            set => _privateStatusProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateStatusProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Fraction of the current level's Exp, from 0 up to 1, set by Refresh.
        /// </summary>
        public float Progress
        {
            get => _privateProgressProperty.GetValue();
            set => _privateProgressProperty.SetValue(value);
        }

        private readonly UIBinding.Property<float> _privateProgressProperty = new UIBinding.Property<float>();

        public bool MaxLevel
        {
            get => _privateMaxLevelProperty.GetValue();
            set => _privateMaxLevelProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateMaxLevelProperty = new UIBinding.Property<bool>();

        public string RwdIcon
        {
            get => _privateRwdIconProperty.GetValue();
            set => _privateRwdIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateRwdIconProperty = new UIBinding.Property<string>();

        public string RawRwdIcon
        {
            get => _privateRawRwdIconProperty.GetValue();
            set => _privateRawRwdIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateRawRwdIconProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Picks how the selected reward's icon is shown: 1 for FJ rewards uses RawRwdIcon, 2 for
        /// BQ rewards uses Dynamic, and 0 for everything else uses RwdIcon.
        /// </summary>
        public int RwdIconType
        {
            get => _privateRwdIconTypeProperty.GetValue();
            set => _privateRwdIconTypeProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int> _privateRwdIconTypeProperty = new UIBinding.Property<int>();

        public string Dynamic
        {
            get => _privateDynamicProperty.GetValue();
            set => _privateDynamicProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateDynamicProperty = new UIBinding.Property<string>();

        public string RwdDes
        {
            get => _privateRwdDesProperty.GetValue();
            set => _privateRwdDesProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateRwdDesProperty = new UIBinding.Property<string>();

        public string RwdTitle
        {
            get => _privateRwdTitleProperty.GetValue();
            set => _privateRwdTitleProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateRwdTitleProperty = new UIBinding.Property<string>();

        public string PlaneName
        {
            get => _privatePlaneNameProperty.GetValue();
            set => _privatePlaneNameProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Chooses the bubble layout: ShowRewardContent sets 0 for a plain title and description,
        /// and SetUpChestDes's path sets 1 for the chest breakdown.
        /// </summary>
        public int RwdType
        {
            get => _privateRwdTypeProperty.GetValue();
            set => _privateRwdTypeProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int> _privateRwdTypeProperty = new UIBinding.Property<int>();

        /// <summary>
        /// Three rows filled by SetUpChestDes at indexes 0, 1 and 2 with the gold range, the T1
        /// range and the blueprint count.
        /// </summary>
        public UIBinding.Collection<Infobar> BubbleInfoItemList
        {
            get
            {
                return _privateBubbleInfoItemList;
            }
            
        }
        private readonly UIBinding.Collection<Infobar> _privateBubbleInfoItemList = new UIBinding.Collection<Infobar>();

        /// <summary>
        /// One entry per blueprint category that a chest guarantees; entries are reused across
        /// chests and hidden when unused.
        /// </summary>
        public UIBinding.Collection<LeastBpItem> BlueprintItem
        {
            get
            {
                return _privateBlueprintItem;
            }
            
        }
        private readonly UIBinding.Collection<LeastBpItem> _privateBlueprintItem = new UIBinding.Collection<LeastBpItem>();

        public bool IsAdvanced
        {
            get => _privateIsAdvancedProperty.GetValue();
            set => _privateIsAdvancedProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateIsAdvancedProperty = new UIBinding.Property<bool>();

        public int BPCardState
        {
            get => _privateBPCardStateProperty.GetValue();
            set => _privateBPCardStateProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int> _privateBPCardStateProperty = new UIBinding.Property<int>();

        public bool BpActive
        {
            get => _privateBpActiveProperty.GetValue();
            set => _privateBpActiveProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateBpActiveProperty = new UIBinding.Property<bool>();

        public string PlaneShortName
        {
            get => _privatePlaneShortNameProperty.GetValue();
            set => _privatePlaneShortNameProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privatePlaneShortNameProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Scale applied to the plane view, chosen once in OnCreate from the screen height.
        /// </summary>
        public UnityEngine.Vector3 PlaneSize
        {
            get => _privatePlaneSizeProperty.GetValue();
            set => _privatePlaneSizeProperty.SetValue(value);
        }

        private readonly UIBinding.Property<UnityEngine.Vector3> _privatePlaneSizeProperty = new UIBinding.Property<UnityEngine.Vector3>();

        /// <summary>
        /// RectSize1 to RectSize3 and LinePos are all derived in Refresh from the current level and
        /// the strip's layout constants.
        /// </summary>
        public UnityEngine.Vector2 RectSize1
        {
            get => _privateRectSize1Property.GetValue();
            set => _privateRectSize1Property.SetValue(value);
        }

        private readonly UIBinding.Property<UnityEngine.Vector2> _privateRectSize1Property = new UIBinding.Property<UnityEngine.Vector2>();

        public UnityEngine.Vector2 RectSize2
        {
            get => _privateRectSize2Property.GetValue();
            set => _privateRectSize2Property.SetValue(value);
        }

        private readonly UIBinding.Property<UnityEngine.Vector2> _privateRectSize2Property = new UIBinding.Property<UnityEngine.Vector2>();

        public UnityEngine.Vector2 RectSize3
        {
            get => _privateRectSize3Property.GetValue();
            set => _privateRectSize3Property.SetValue(value);
        }

        private readonly UIBinding.Property<UnityEngine.Vector2> _privateRectSize3Property = new UIBinding.Property<UnityEngine.Vector2>();

        public UnityEngine.Vector2 LinePos
        {
            get => _privateLinePosProperty.GetValue();
            set => _privateLinePosProperty.SetValue(value);
        }

        private readonly UIBinding.Property<UnityEngine.Vector2> _privateLinePosProperty = new UIBinding.Property<UnityEngine.Vector2>();

        /// <summary>
        /// True when at least one reward is in the receivable state (1); OnTapReceiveAll checks it
        /// before sending a request.
        /// </summary>
        public bool CanReceive
        {
            get => _privateCanReceiveProperty.GetValue();
            set => _privateCanReceiveProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateCanReceiveProperty = new UIBinding.Property<bool>();
    }

    public partial class Anniversary_Manual : AbstractPage
    {
        public override void OnBringIn()
        {
            // The names come from the fixed DisplayPlane code. Refresh(true) also focuses a
            // reward, and the repeating call starts at once and then runs every 0.5 seconds, not
            // every second.
            PlaneName = LocalizeUtils.GetPlaneName(DisplayPlane); PlaneShortName = LocalizeUtils.GetPlaneShortName(DisplayPlane); Refresh(true); InvokeRepeating(nameof(RefreshPerSec), 0,0.5f);
        }
        public override void OnCreate()
        {
            // Screens taller than 1080 pixels get a 0.9 scale instead of 1.
            PlaneSize = new Vector3(1,1,1); if (Screen.height > 1080) {PlaneSize = new Vector3(0.9f,0.9f,0.9f);}
        }
        public override void OnDismiss(bool destroyed)
        {
            // Stops the schedule that OnBringIn started; the next OnBringIn starts a new one.
            CancelInvoke(nameof(RefreshPerSec));
        }
        private void OnTapLevelUp()
        {
            // At the top level only a tip is shown. Otherwise the popup gets Refresh as an
            // Action<bool>, so it can redraw this page after an upgrade.
            if(!CheckValid())return; else if (MaxLevel) { MonoSingletonAC<TipsMgr>.Inst.Create("MaxGuideBookLevelTip"); } else { PageMgr.ShowPopPage("PopPage_AnniversaryManualUpgrade", PageParam.Hash("refresh", (Action<bool>) Refresh));}
        }
        private void OnTapTask()
        {
            if (!CheckValid()) return; else { PageMgr.ShowPopPage("PopPage_AnniversaryManualTask", PageParam.Hash("refresh", (Action<bool>) Refresh)); }
        }
        private void OnTapTeam()
        {
            // Switches tabs only when an AnniversaryPage exists and is active and enabled;
            // otherwise the tap does nothing.
            if (!CheckValid()) return; else if (PageMgr.GetExistedPage("AnniversaryPage") is AnniversaryPage { isActiveAndEnabled: true } page) { page.OnTapBtn((int)AnniversaryPage.TabType.Anniversary_Week); }
        }
        private void OnTapShowPlane()
        {
            if (!CheckValid()) return; else { PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash("planeCode", DisplayPlane, "IsViewMode", true)); }
        }
        private void OnTapAdvance()
        {
            if (!CheckValid()) return; else { PageHepler.ToStore(PageHepler.StoreType.AnniversaryManual); }
        }
        public void OnTapTip()
        {
            // The rule and reward texts are single localized strings split on newlines into one
            // entry per line.
            if (!CheckValid()) return; else { PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("AnniversaryPassTitle"), LanguageManager.GetValue("ActivityTime"),CfgDataCollection.GetAnniversaryManualCfgData().GetActiveTimeString(), LanguageManager.GetValue("ActivityRule"),LanguageManager.GetValue("ManualRuleDes").Split('\n'),LanguageManager.GetValue("ActivityRewards"), LanguageManager.GetValue("ManualRewardsDes").Split('\n')); }
        }
        private void OnTapReceiveAll()
        {
            // When nothing is receivable only a tip is shown. Otherwise the claim-all request
            // runs, and Refresh(true) afterwards rebuilds states and moves the focus.
            if(!CheckValid())return; else if (!CanReceive) { MonoSingletonAC<TipsMgr>.Inst.Create("NoRewardsAvailable"); } else
            {
                Client.BlockedRequest("AnniversaryEventLogic:ReceiveAllManualReward").OnRequestCompleted(_ => { Refresh(true); });
            }
        }
        /// <summary>
        /// Turns a reward's k1 category and k2 id into a localization key plus format arguments,
        /// then splits the resulting text into title and description. Chests take a separate path
        /// through SetUpChestDes. Any exception is logged with the item, and the bound title and
        /// description are left as they were.
        /// </summary>
        private void ShowRewardContent(RewardContentItem item)
        {
            try
            {
                // A null reward returns before anything is bound. By default the key is k2 itself
                // with no arguments.
                string content = string.Empty; if (item == null) {return;}string contentKey = item.k2;List<object> parameter = new List<object>();
                switch (item.k1)
                {
                    case "R":
                        switch (item.k2)
                        {
                            case "diamond":
                                contentKey = "R-ZS";break;
                            case "gold":
                                contentKey = "R-JB";break;
                            case "T1":
                                contentKey = "R-XP";break;
                            case "CKey":
                                // This key takes the configured CKey maximum as its only argument.
                                contentKey = "CKey";parameter.Add(CfgDataCollection.GetMiscCfgData().CKeyMax);break;
                            default:
                                // The id after the prefix becomes the argument: "LTJZ_X" gives key
                                // "LTJZ" with argument "X", because the prefix is 5 characters
                                // long ("LTZHK_" is 6).
                                if (item.k2.StartsWith("LTJZ_")) {contentKey = "LTJZ";parameter.Add(item.k2.Substring(5));break;}
                                else if (item.k2.StartsWith("LTZHK_")) {contentKey = "LTZHK";parameter.Add(item.k2.Substring(6));break;}
                                else { contentKey = item.k2; break; }
                        }
                        break;
                    case "MK":
                        // An MK reward without an id uses a level-based key; with an id, the
                        // module's name is passed as the argument.
                        if (string.IsNullOrEmpty(item.k2)) {contentKey = "MK-LV";break;}
                        contentKey = "MK-ID"; parameter.Add(LocalizeUtils.GetPrototypeModuleName(item.k2)); break;
                    case "LJ":
                        // A one-character k2 is read as a gear tier. "1" to "3" map to their gear
                        // keys; any other single character leaves both keys empty, and they are
                        // looked up as empty strings.
                        if (item.k2.Length == 1)
                        {
                            string lv = item.k2; string lvKey = string.Empty; string listKey = string.Empty;
                            switch (lv)
                            {
                                case "1": lvKey = "CommonGear"; listKey = "RandomCommonGear"; break;
                                case "2": lvKey = "CompositeGear"; listKey = "RandomCompositeGear"; break;
                                case "3": lvKey = "SuperGear"; listKey = "RandomSuperGear"; break;
                            }
                            // Builds the text directly, so the bubble lookup below is skipped for
                            // this case.
                            content = LanguageManager.GetValue("ActRwd_LJ-LV", LanguageManager.GetValue(listKey), LanguageManager.GetValue(lvKey),
                                LanguageManager.GetValue("engine_" + lv), LanguageManager.GetValue("armor_" + lv), LanguageManager.GetValue("radar_" + lv),
                                LanguageManager.GetValue("crane_" + lv));
                            break;
                        }

                        content = LanguageManager.GetValue("ActRwd_LJ-ID", LocalizeUtils.GetPartsName(item.k2), LocalizeUtils.GetLJCreate(item.k2)); break;
                    case "LT":
                    {
                        // A one-character k2 is a blueprint category for a random plane. A longer
                        // k2 is a plane code, whose category and name both become arguments.
                        if (item.k2.Length == 1)
                        {
                            contentKey = "LT-LV-RND"; parameter.Add(LanguageManager.GetValue("BpType", item.k2)); break;
                        }

                        contentKey = "LT-ID"; var type = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(item.k2);
                        parameter.Add(LanguageManager.GetValue("BpType", type));
                        parameter.Add(LocalizeUtils.GetPlaneName(item.k2, ""));
                        break;
                    }
                    case "BX":
                    case "chest":
                        // k2 must be a numeric chest id; otherwise int.Parse throws, and the catch
                        // below logs it.
                        int chestId = int.Parse(item.k2);
                        int medal = Singleton<UserProfile>.Inst.Medal;
                        // The chest contents depend on the league that the user's current medal
                        // count maps to.
                        int leagueLv = CfgDataCollection.GetRankEtcCfgData().GetRank(medal);
                        // Returns before the title split, so RwdType stays 1 and the title comes
                        // from SetUpChestDes.
                        SetUpChestDes(chestId, leagueLv); RwdType = 1; return;
                    case "JP":
                        contentKey = "Weapon"; parameter.Add(LanguageManager.GetValue("Cannon")); parameter.Add(LocalizeUtils.GetWeaponName(item.k2));
                        break;
                    case "DD":
                        contentKey = "Weapon"; parameter.Add(LanguageManager.GetValue("Missile")); parameter.Add(LocalizeUtils.GetWeaponName(item.k2));
                        break;
                    case "VIP":
                        contentKey = "VIP"; parameter.Add(item.k2); break;
                    case "BQ":
                        string skinKey = item.k2;
                        // Only the part before the first '-' is used: "A-B" gives key "BQ-A".
                        string[] parts = skinKey.Split('-');
                        contentKey = "BQ-" + parts[0];
                        break;
                    // FJ changes nothing, so its key stays k2 with no arguments.
                    case "FJ":
                        break;
                }
                // Only reached when no case above built the text itself.
                if (string.IsNullOrEmpty(content)) {content = LocalizeUtils.GetOARewardBubbleContent(contentKey, parameter.ToArray());}
                // The first line becomes the title and the second the description; any further
                // lines are dropped.
                string[] contents = content.Split('\n');
                RwdTitle = contents[0];
                RwdDes = contents.Length > 1 ? contents[1] : string.Empty;
                RwdType = 0;
            }
            catch (Exception e)
            {
                Debug.LogError(item);
                Debug.LogException(e);
            }
        }
        /// <summary>
        /// Fills the chest bubble for one chest id at one league level: the three info rows come
        /// first, then the list of blueprint categories the chest guarantees. A category key that
        /// isn't a PlaneCategory name makes Enum.Parse throw; ShowRewardContent's catch handles it.
        /// </summary>
        private void SetUpChestDes(int chestId, int leagueLevel)
        {
            ChestLeagueCfgData chestLeagueCfgData = CfgDataCollection.GetLeagueBattleChestCfgData();
            IntValueRange goldRange = chestLeagueCfgData.GetRewardGoldAmountRangeByLeague(leagueLevel, chestId);
            IntValueRange T1Range = chestLeagueCfgData.GetRewardChipAmountRangeByLeague(leagueLevel, chestId);
            int bpCount = chestLeagueCfgData.GetRewardBlueprintAmountByLeague(leagueLevel,chestId);
            // info
            UIBinding.UIBindingHelper.GetItem<Infobar>(0, BubbleInfoItemList).SetUp(goldRange,LanguageManager.GetValue("Gold"),"RW_Icon_Gold");
            UIBinding.UIBindingHelper.GetItem<Infobar>(1, BubbleInfoItemList).SetUp(T1Range,LanguageManager.GetValue("CostName_T1"),"RW_Icon_Chip");
            UIBinding.UIBindingHelper.GetItem<Infobar>(2, BubbleInfoItemList).SetUp(bpCount,LanguageManager.GetValue("Blueprint"),"RW_Icon_Blueprint_Gray");

            //Blueprint
            Dictionary<string, int> bpInfoList = CfgDataCollection.GetChestCfgData().CalcAtLeastRewardBlueprint(chestId,leagueLevel);
            // BPCardState takes the chest config's answer, which also depends on whether blueprint
            // props are unlocked.
            BPCardState = CfgDataCollection.GetChestCfgData().HasBpCardProb(chestId, leagueLevel, GameFuncMgr.IsBlueprintPropUnlock);
            RwdTitle = LocalizeUtils.GetChestName(chestId);
            BpActive = bpInfoList.Count > 0;
            // Every existing entry is hidden first, so entries left over from a chest with more
            // categories stay hidden when this one has fewer.
            foreach (var t in BlueprintItem.Items)
            {
                t.Active = false;
            }

            int index = 0;
            foreach (var item in bpInfoList)
            {
                // Slots are filled in dictionary order from index 0, reusing items where they
                // exist and adding them where they don't.
                var bpItem = BlueprintItem.GetOrAddItem(index);
                bpItem.BpNum = "x" + item.Value;
                var category = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), item.Key);
                bpItem.BpName = LocalizeUtils.GetBpTypeName(category);
                bpItem.BpIcon = UIDataUtils.GetFreeChestBlueprintIcon(category);
                bpItem.BpColor = UIDataUtils.GetBlueprintCategoryIconColor(category);
                index++;
                bpItem.Active = true;
            }
        }
        //--------------custom-----------------
        private const string DisplayPlane = "S122";

        [SerializeField] private ScrollRect _scrollRect;

        /// <summary>
        /// The strip layout is a left padding, then 30 items of ItemWidth separated by 29 gaps of
        /// ItemSpace: 26 + 30*200 + 29*30.5 = 6910.5, which is TotalWidth.
        /// </summary>
        private const float PaddingLeft = 26;
        private const float ItemWidth = 200;
        private const float ItemSpace = 30.5f;
        private const float TotalWidth = 6910.5f;

        /// <summary>
        /// Level from 1 to 30 as computed in Refresh, unlike the displayed Level, which stops at
        /// 29. RefreshRewardList and the auto-focus depend on it.
        /// </summary>
        private int _curLevel;
        /// <summary>
        /// Held so the previous reward can be deselected when another one is chosen.
        /// </summary>
        private AnniversaryManualRewardItem _lastSelectedItem;
        private float _timer;

        private void Refresh(bool refreshFocus = false)
        {
            var cfg = CfgDataCollection.GetAnniversaryManualCfgData();
            int exp = cfg.ExpPerLv;
            // Each ExpPerLv of Exp is one level, starting at 1 and capped at 30. With ExpPerLv 100
            // and Exp 250, level is 3, Status is "50/100" and Progress is 0.5.
            int level = Mathf.Min(30,ProfileMgr.AnniversaryEventProfile.Exp / exp + 1);
            if (level < 30)
            {
                Level = level;
                NextLevel = level + 1;
                int displayExp = ProfileMgr.AnniversaryEventProfile.Exp % exp;
                Status = $"{displayExp}/{exp}";
                Progress = (float)displayExp / exp;
                MaxLevel = false;
            }
            else
            {
                // At level 30 the bar shows the step from 29 to 30 as complete, because there is
                // no next level.
                Level = 29;
                NextLevel = 30;
                Status = $"{exp}/{exp}";
                Progress = 1;
                MaxLevel = true;
            }

            // This must be set before RefreshRewardList, which compares each reward's level
            // against it.
            _curLevel = level;

            RefreshRewardList();
            if (refreshFocus)
            {
                // A null selection makes OnItemSelected choose the focus by itself.
                OnItemSelected(null);
            }

            IsAdvanced = ProfileMgr.AnniversaryEventProfile.Advanced;

            // leftWidth reaches the middle of the gap after the current level's item. For level 3:
            // 26 + 2.5*30.5 + 3*200 = 702.25, which leaves rightWidth 6208.25.
            var leftWidth = PaddingLeft + (level - 0.5f) * ItemSpace + level * ItemWidth;
            var rightWidth = TotalWidth - leftWidth;

            // The x position is measured from the centre of the strip: 702.25 - 3455.25 = -2753
            // for level 3.
            LinePos = new Vector2(leftWidth - TotalWidth/2,-6);
            RectSize1 = new Vector2(leftWidth, 16);
            RectSize2 = new Vector2(rightWidth, 16);
            RectSize3 = new Vector2(rightWidth, 308);
        }

        /// <summary>
        /// Rebuilds all 30 items: index i shows the reward for level i+1. It also counts the
        /// rewards that can be claimed now.
        /// </summary>
        private void RefreshRewardList()
        {
            int curCount = 0;
            for (var i = 0; i < 30; i++)
            {
                var level = i + 1;
                var rewardItem = CfgDataCollection.GetAnniversaryManualCfgData().GetRewardData(level);
                var item = UIBinding.UIBindingHelper.GetItem<AnniversaryManualRewardItem>(i, RewardList);
                
                item.Level = $"{level}";
                // The type picks which icon field is bound: 1 for FJ uses RawIconRwd, 2 for BQ and
                // 0 for the rest use IconRwd.
                item.RwdType = rewardItem.Res.k1 == "FJ" ? 1 : rewardItem.Res.k1 == "BQ" ? 2 : 0;
                if (item.RwdType == 0 || item.RwdType == 2)
                {
                    item.IconRwd = UIDataUtils.GetRewardIcon(rewardItem.Res);
                }
                else if (item.RwdType == 1)
                {
                    item.RawIconRwd = UIDataUtils.GetRewardIcon(rewardItem.Res);
                }

                item.RwdAmount = $"x{rewardItem.Res.amount}";
                item.Res = rewardItem.Res;
                item.Advanced = rewardItem.ResType == 2;
                // Advanced-tier rewards (ResType 2) stay locked until the profile has bought the
                // advanced tier.
                item.Locked = item.Advanced && !ProfileMgr.AnniversaryEventProfile.Advanced;
                bool canReceive = ProfileMgr.AnniversaryEventProfile.CanReceiveManualReward(i);
                item.Received = !canReceive;
                // The states are checked in this order: 0 means the level isn't reached yet, 3
                // means already claimed or not claimable, 1 means claimable now, and 2 means
                // reached but locked.
                item.State = _curLevel < level ? 0 : !canReceive ? 3 : !item.Locked ? 1 : 2;
                item.Index = i;
                item.CurLevel = level == _curLevel;
                // The item calls back here when tapped; ReceiveReward calls it with null to move
                // the focus.
                item.OnClick = OnItemSelected;
                if (item.State == 1)
                {
                    curCount++;
                }
            }

            CanReceive = curCount > 0;
        }

        /// <summary>
        /// Marks one reward as selected and fills the header icon and the bubble for it. With null,
        /// it chooses the target itself and scrolls the strip to it.
        /// </summary>
        private void OnItemSelected(AnniversaryManualRewardItem item)
        {
            if (item == null)
            {
                // The first claimable reward wins; when there is none, the focus falls back to the
                // item of the current level.
                int firstCanReceiveIndex = -1;
                for (int i = 0; i < 30; i++)
                {
                    if (RewardList.GetItem(i).State == 1)
                    {
                        firstCanReceiveIndex = i;
                        break;
                    }
                }
                if (firstCanReceiveIndex != -1)
                {
                    // The item's left offset divided by the scrollable width, capped at 1. With a
                    // 1920-wide viewport, index 10 gives 2305 / 4990.5 ≈ 0.46, and the scroll
                    // tweens there over half a second.
                    float targetNormalizedPos = Mathf.Min(1,firstCanReceiveIndex * (ItemWidth + ItemSpace)/(TotalWidth - _scrollRect.viewport.Width()));
                    _scrollRect.DOHorizontalNormalizedPos(targetNormalizedPos, 0.5f);
                    item = UIBinding.UIBindingHelper.GetItem<AnniversaryManualRewardItem>(firstCanReceiveIndex, RewardList);
                }
                else
                {
                    // _curLevel is 1-based, so the item for level 30 is at index 29.
                    int curLevel = _curLevel - 1;
                    float targetNormalizedPos = Mathf.Min(1, curLevel * (ItemWidth + ItemSpace) / (TotalWidth - _scrollRect.viewport.Width()));
                    _scrollRect.DOHorizontalNormalizedPos(targetNormalizedPos, 0.5f);
                    item = UIBinding.UIBindingHelper.GetItem<AnniversaryManualRewardItem>(curLevel, RewardList);
                }
            }
            
            // The old selection is cleared only when it is a different item, so reselecting the
            // same item leaves it selected.
            if (_lastSelectedItem != null && _lastSelectedItem != item)
            {
                _lastSelectedItem.Selected = false;
            }

            item.Selected = true;
            _lastSelectedItem = item;
            RwdIconType = item.Res.k1 == "FJ" ? 1 : item.Res.k1 == "BQ" ? 2 : 0;
            if (RwdIconType == 1)
            {
                RawRwdIcon = UIDataUtils.GetRewardIcon(item.Res);
            }
            else if (RwdIconType == 0)
            {
                RwdIcon = UIDataUtils.GetRewardIcon(item.Res);
            }
            else
            {
                // Every BQ reward gets this same fixed value.
                Dynamic = "BQ_209|24";
            }
            
            ShowRewardContent(item.Res);
        }

        /// <summary>
        /// Runs on the InvokeRepeating schedule. It updates the countdown text, then keeps the
        /// pinned display item in step with the scroll position.
        /// </summary>
        private void RefreshPerSec()
        {
            var leftTime = CfgDataCollection.GetAnniversaryManualCfgData().GetLeftTime();
            // A negative remaining time shows the "ended" text instead of a countdown.
            Time = leftTime < 0
                ? LanguageManager.GetValue("ActivityEnds")
                : LanguageManager.GetValue("GuideBookEndsIn") + ":" +
                  TimeFormatter.FormatTime(leftTime);

            int index = GetDisplayedRewardIndex();
            AnniversaryManualRewardItem display = DisplayRwd.GetOrAddItem(0);
            // The copy is made only when the target index changes. The index is at least 9, so an
            // item still holding the default Index of 0 gets filled on its first tick.
            if (index != display.Index)
            {
                AnniversaryManualRewardItem rewardItem = RewardList.GetItem(index);
                display.CopyFrom(rewardItem);
                // Marks the copy, so tapping it opens the reward bubble instead of claiming.
                display.IsDisplay = true;
            }
        }

        /// <summary>
        /// Steps back from the last item 10 at a time (29, 19, 9 for 30 items). It finds the
        /// rightmost of these whose centre lies left of the viewport's bottom-right corner
        /// (corners[3]) and returns the milestone 10 further on. If item 9 is in view but item 19
        /// is not, the result is 19. If item 29 is in view, 39 is clamped to 29, and if none is in
        /// view, the result is 9.
        /// </summary>
        private int GetDisplayedRewardIndex()
        {
            int index = 9;
            Vector3[] corners = new Vector3[4];
            _scrollRect.viewport.GetWorldCorners(corners);
            for(int i = RewardList.Count - 1; i >= 0; i -= 10)
            {
                float pos = (ItemWidth + ItemSpace) * i + (ItemWidth / 2);
                if (_scrollRect.content.TransformPoint(pos, 0, 0).x < corners[3].x)
                {
                    index = i + 10;
                    break;
                }
            }
            return Mathf.Clamp(index, 9, RewardList.Count - 1);
        }

        /// <summary>
        /// Shows the "ended" tip as a side effect when the event is closed, so callers only need to
        /// return on false.
        /// </summary>
        private bool CheckValid()
        {
            bool isOpen = CfgDataCollection.GetAnniversaryManualCfgData().IsOpen();
            if (!isOpen)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
            }
            return isOpen;
        }
    }
    
    public partial class AnniversaryManualRewardItem : UIBinding.ItemContext
    {
        public int RwdType
        {
            get => _privateRwdTypeProperty.GetValue();
            set => _privateRwdTypeProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int> _privateRwdTypeProperty = new UIBinding.Property<int>();

        public string IconRwd
        {
            get => _privateIconRwdProperty.GetValue();
            set => _privateIconRwdProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateIconRwdProperty = new UIBinding.Property<string>();

        public string RawIconRwd
        {
            get => _privateRawIconRwdProperty.GetValue();
            set => _privateRawIconRwdProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateRawIconRwdProperty = new UIBinding.Property<string>();

        public string RwdAmount
        {
            get => _privateRwdAmountProperty.GetValue();
            set => _privateRwdAmountProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateRwdAmountProperty = new UIBinding.Property<string>();

        public string Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateLevelProperty = new UIBinding.Property<string>();

        public bool Advanced
        {
            get => _privateAdvancedProperty.GetValue();
            set => _privateAdvancedProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateAdvancedProperty = new UIBinding.Property<bool>();

        public bool Selected
        {
            get => _privateSelectedProperty.GetValue();
            set => _privateSelectedProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateSelectedProperty = new UIBinding.Property<bool>();

        public bool Received
        {
            get => _privateReceivedProperty.GetValue();
            set => _privateReceivedProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateReceivedProperty = new UIBinding.Property<bool>();

        /// <summary>
        /// Claim state set by the page: 0 means not reached, 1 means claimable, 2 means reached but
        /// locked, and 3 means received.
        /// </summary>
        public int State
        {
            get => _privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int> _privateStateProperty = new UIBinding.Property<int>();

        public bool Locked
        {
            get => _privateLockedProperty.GetValue();
            set => _privateLockedProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateLockedProperty = new UIBinding.Property<bool>();

        public bool CurLevel
        {
            get => _privateCurLevelProperty.GetValue();
            set => _privateCurLevelProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool> _privateCurLevelProperty = new UIBinding.Property<bool>();
    }

    public partial class AnniversaryManualRewardItem : UIBinding.ItemContext
    {
        /// <summary>
        /// 0-based position in the list; the reward's level is Index + 1, and this value is sent
        /// with the claim request.
        /// </summary>
        public int Index;
        public RewardContentItem Res;
        public Action<AnniversaryManualRewardItem> OnClick;
        /// <summary>
        /// True only on the pinned copy that RefreshPerSec keeps in DisplayRwd.
        /// </summary>
        public bool IsDisplay;

        /// <summary>
        /// A display copy only opens the reward bubble. A claimable reward is claimed while the
        /// event is open and only selected once it has closed. A locked reward shows the upgrade
        /// tip and is selected, and any other state is just selected.
        /// </summary>
        private void OnClickRwd()
        {
            if (IsDisplay)
            {
                MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(Res,BubbleDirection.Left);
                return;
            }
            if (State == 1)
            {
                if (!CfgDataCollection.GetAnniversaryManualCfgData().IsOpen())
                {
                    OnClick(this);
                    return;
                }
                ReceiveReward();
            }
            else if (State == 2)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("UpgradeAdvanceVersionToReceive");
                OnClick(this);
            }
            else
            {
                OnClick(this);
            }
        }

        private void ReceiveReward()
        {
            // The claim request is sent only through the callback that CheckExceedBeforeAdd
            // receives for this resource and amount.
            PageHepler.CheckExceedBeforeAdd(Res.resId,Res.amount,() => {
                Client.BlockedRequest("AnniversaryEventLogic:ReceiveManualReward", Index).OnRequestCompleted(
                    _ =>
                {
                    // Received and State are recomputed from the profile after the request rather
                    // than assumed. OnClick(null) then makes the page pick a new focus.
                    Received = !ProfileMgr.AnniversaryEventProfile.CanReceiveManualReward(Index);
                    State = Received ? 3 : 1;
                    GA.GameAnalysis.GA_ReceiveManualReward(Index + 1, Advanced);
                    OnClick(null);
                });
            }, ResAddType.Receive);
        }

        /// <summary>
        /// Copies the visible fields of another item into this one. Only the icon field matching
        /// RwdType is copied, and Selected, CurLevel, OnClick and IsDisplay keep this item's own
        /// values.
        /// </summary>
        public void CopyFrom(AnniversaryManualRewardItem item)
        {
            RwdType = item.RwdType;
            if (RwdType == 0 || RwdType == 2)
            {
                IconRwd = item.IconRwd;
            }
            else if (RwdType == 1)
            {
                RawIconRwd = item.RawIconRwd;
            }
            
            RwdAmount = item.RwdAmount;
            Level = item.Level;
            Advanced = item.Advanced;
            Received = item.Received;
            State = item.State;
            Res = item.Res;
            Index = item.Index;
            Locked = item.Locked;
        }
    }
}

#pragma warning restore
