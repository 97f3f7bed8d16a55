/*
 * View model for the tech pop page. It exposes bound values for the plane name, score, progress,
 * chip amount, theme and egg-plane details, plus collections of TechItem and PlaneCharSloatItem
 * cells. Its tap handlers show info bubbles, open share and renew pages, rent an egg plane through
 * a blocking server request, and switch between the base plane (index 0) and its egg plane (index
 * 1). The switch writes the choice to the local user profile, refocuses through
 * Han.Inst.FocusPlane and recomputes EggPlaneState. OnTapRentEggPlane later reads EggPlaneState to
 * decide between renting and renewing.
 */
using System;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using UIBinding;
using Dravinix;
using Dravinix.Logic;
using DG.Tweening;

namespace VelviVo
{
    public class PopPage_TechPageModel : AbstractModel
    {
        public PopPage_TechPageModel(AbstractPage basePage)
            : base(basePage)
        {
        }

        readonly Property<string> _privateTecnologyIntroProperty = new Property<string>();
        public string TecnologyIntro
        {
            get
            {
                return _privateTecnologyIntroProperty.GetValue();
            }
            set
            {
                _privateTecnologyIntroProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateProgressLabelProperty = new Property<string>();
        public string ProgressLabel
        {
            get
            {
                return _privateProgressLabelProperty.GetValue();
            }
            set
            {
                _privateProgressLabelProperty.SetValue(value, false);
            }
        }

        readonly FloatProperty _privateProgressProperty = new FloatProperty();
        public float Progress
        {
            get
            {
                return _privateProgressProperty.GetValue();
            }
            set
            {
                _privateProgressProperty.SetValue(value, false);
            }
        }

        readonly IntProperty _privateChipAmountProperty = new IntProperty();
        public int ChipAmount
        {
            get
            {
                return _privateChipAmountProperty.GetValue();
            }
            set
            {
                _privateChipAmountProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Both collections are readonly and created once per model; callers change their contents
        /// rather than replacing them.
        /// </summary>
        readonly Collection<TechItem> _privateTechItemList = new Collection<TechItem>();
        public Collection<TechItem> TechItemList
        {
            get
            {
                return _privateTechItemList;
            }
        }
        readonly Collection<PlaneCharSloatItem> _privatePlaneCharList = new Collection<PlaneCharSloatItem>();
        public Collection<PlaneCharSloatItem> PlaneCharList
        {
            get
            {
                return _privatePlaneCharList;
            }
        }
        readonly BoolProperty _privateIsThemePlaneProperty = new BoolProperty();
        public bool IsThemePlane
        {
            get
            {
                return _privateIsThemePlaneProperty.GetValue();
            }
            set
            {
                _privateIsThemePlaneProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        public string PlaneName
        {
            get
            {
                return _privatePlaneNameProperty.GetValue();
            }
            set
            {
                _privatePlaneNameProperty.SetValue(value, false);
            }
        }

        readonly IntProperty _privatePlaneScoreProperty = new IntProperty();
        public int PlaneScore
        {
            get
            {
                return _privatePlaneScoreProperty.GetValue();
            }
            set
            {
                _privatePlaneScoreProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateThemePlaneTimeProperty = new Property<string>();
        public string ThemePlaneTime
        {
            get
            {
                return _privateThemePlaneTimeProperty.GetValue();
            }
            set
            {
                _privateThemePlaneTimeProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateTipProperty = new Property<string>();
        public string Tip
        {
            get
            {
                return _privateTipProperty.GetValue();
            }
            set
            {
                _privateTipProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privatePlaneCharUnlockedAniQualityBgProperty = new Property<string>();
        public string PlaneCharUnlockedAniQualityBg
        {
            get
            {
                return _privatePlaneCharUnlockedAniQualityBgProperty.GetValue();
            }
            set
            {
                _privatePlaneCharUnlockedAniQualityBgProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privatePlaneCharUnlockedAniIconProperty = new Property<string>();
        public string PlaneCharUnlockedAniIcon
        {
            get
            {
                return _privatePlaneCharUnlockedAniIconProperty.GetValue();
            }
            set
            {
                _privatePlaneCharUnlockedAniIconProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privatePlaneCharUnlockedAniQualityIconProperty = new Property<string>();
        public string PlaneCharUnlockedAniQualityIcon
        {
            get
            {
                return _privatePlaneCharUnlockedAniQualityIconProperty.GetValue();
            }
            set
            {
                _privatePlaneCharUnlockedAniQualityIconProperty.SetValue(value, false);
            }
        }

        readonly Property<bool> _privateIsOwnerProperty = new Property<bool>();
        public bool IsOwner
        {
            get
            {
                return _privateIsOwnerProperty.GetValue();
            }
            set
            {
                _privateIsOwnerProperty.SetValue(value, false);
            }
        }

        readonly Property<bool> _privateShareVisibleProperty = new Property<bool>();
        public bool ShareVisible
        {
            get
            {
                return _privateShareVisibleProperty.GetValue();
            }
            set
            {
                _privateShareVisibleProperty.SetValue(value, false);
            }
        }

        readonly Property<bool> _privateIsEggPlaneProperty = new Property<bool>();
        public bool IsEggPlane
        {
            get
            {
                return _privateIsEggPlaneProperty.GetValue();
            }
            set
            {
                _privateIsEggPlaneProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateEggActIconProperty = new Property<string>();
        public string EggActIcon
        {
            get
            {
                return _privateEggActIconProperty.GetValue();
            }
            set
            {
                _privateEggActIconProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateEggActNameProperty = new Property<string>();
        public string EggActName
        {
            get
            {
                return _privateEggActNameProperty.GetValue();
            }
            set
            {
                _privateEggActNameProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateEggActTimeProperty = new Property<string>();
        public string EggActTime
        {
            get
            {
                return _privateEggActTimeProperty.GetValue();
            }
            set
            {
                _privateEggActTimeProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateEggPlaneTimeProperty = new Property<string>();
        public string EggPlaneTime
        {
            get
            {
                return _privateEggPlaneTimeProperty.GetValue();
            }
            set
            {
                _privateEggPlaneTimeProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Set by OnTapEggPlaneSwitch and the rent callback. 0 means neither owned nor renting, 1
        /// means a rental that can still be renewed within the active event, and 2 means owned or a
        /// rental that cannot be renewed. OnTapRentEggPlane acts only on 0 and 1.
        /// </summary>
        readonly Property<int> _privateEggPlaneStateProperty = new Property<int>();
        public int EggPlaneState
        {
            get
            {
                return _privateEggPlaneStateProperty.GetValue();
            }
            set
            {
                _privateEggPlaneStateProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// 0 selects the base plane and 1 the egg plane. It starts at 0, so a first switch tap with
        /// index 0 is ignored.
        /// </summary>
        readonly Property<int> _privateEggIndexProperty = new Property<int>();
        public int EggIndex
        {
            get
            {
                return _privateEggIndexProperty.GetValue();
            }
            set
            {
                _privateEggIndexProperty.SetValue(value, false);
            }
        }

        public void OnTapProgress()
        {
            // The progress bubble uses fixed localization keys and sits 20 units below its anchor.
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Horizontal, PageParam.Hash(
                    "title", LanguageManager.GetValue("TechUpgradeProgress"),
                    "msg", LanguageManager.GetValue("TechUpgradeProgressTip"),
                    "posOffset", new Vector2(0, -20)));
        }

        public void OnTapChip()
        {
            // The chip bubble always describes cost type "T1", with its name and description from
            // LocalizeUtils and a larger vertical offset of 77.
            var type = "T1";
            var name = LocalizeUtils.GetCostTypeName(type);
            var desc = LocalizeUtils.GetCostTypeDesc(type);
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Horizontal, PageParam.Hash(
                    "title", name,
                    "msg", desc,
                    "posOffset", new Vector2(0, -77)
                ));
        }

        public void OnTapTheme()
        {
            // Shows the theme bubble for whichever plane Han.Inst currently reports, not a value
            // stored on this model.
            var curPlane = Han.Inst.CurrentPlaneCode;
             PageHepler.ShowThemePlaneBubble(curPlane);
        }

        public void OnTapShareFighter()
        {
            PageMgr.ShowPopPage("PopPage_ShareToSocial", PageParam.Hash("type", SocialShareType.Plane));
        }

        /// <summary>
        /// Acts only when EggPlaneState is 0 (rent) or 1 (renew); state 2 falls through both
        /// branches and nothing happens.
        /// </summary>
        public void OnTapRentEggPlane()
        {
            if (EggPlaneState == 0)
            {
                // With zero blueprints, renting is refused and the dialog offers a jump to the
                // upgrade tab of the egg-plane page instead.
                if (ProfileMgr.EggPlaneProfile.BlueprintNum == 0)
                {
                    void JumpToEggPlaneUpgradePage()
                    {
                        PageMgr.ShowBasePage("EggPlanePage", PageParam.Hash("index", (int)EggPlaneTabType.Upgrade));
                    }
                    DialogPage.Show("NotEnoughEggBlueprint", "NotEnoughEggBlueprintMsg", null, "Cancel", null,
                        "ForwardNow", JumpToEggPlaneUpgradePage, true, true, null, "H_BTN_Red_S");
                    return;
                }

                // Without an active event config, there is nothing to rent and the tap returns
                // silently.
                var config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if (config == null)
                {
                    return;
                }
                var eggPlaneCode = config.EggPlaneCode;
                string title = "RentEggPlane";
                string dialogMsg =
                    LanguageManager.GetValue("RentEggPlaneConfirmMsg", LocalizeUtils.GetPlaneName(eggPlaneCode));
                // Remaining event time is clamped at 0. Below 86400 seconds (one day) the confirm
                // dialog turns into a warning. For example, 18000 seconds left is under the limit,
                // so the title becomes "Tip" and the message carries the formatted time.
                var leftSeconds = Mathf.Max(0, (float)(config.EndTime - TimeManager.Inst.ServerNowTime).TotalSeconds);
                if (leftSeconds < 86400f)
                {
                    title = "Tip";
                    dialogMsg = LanguageManager.GetValue("RentEggPlaneBeforeEndTip", 
                        TimeFormatter.FormatTime(leftSeconds, TimeFormatter.TimeUnitType.TimeSpan));
                }

                // Runs only when the dialog is confirmed. It sends the egg-plane code with 1 to
                // the server. Only on success does it mark the state as renting and store the egg
                // plane as the selection for the current plane; on failure the model is left
                // unchanged.
                void OnYesHandle()
                {
                    Client.BlockedRequest("EggPlaneLogic:RentEggPlane", eggPlaneCode, 1)
                    .OnRequestSuccess((_) =>
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("RentEggPlaneSuccessfulTip");
                        EggPlaneState = 1;
                        ProfileMgr.LocalUserProfile.SetEggPlane(Han.Inst.CurrentPlaneCode, eggPlaneCode);
                    });
                }

                DialogPage.Show(title, dialogMsg, null, "Cancel", null,
                    "Confirm", OnYesHandle, true, true, null, "H_BTN_Red_S");
            }
            else if (EggPlaneState == 1)
            {
                // A renewable rental opens the renew page, which takes no parameters.
                PageMgr.ShowPopPage("PopPage_RenewEggPlane", null);
            }
        }

        /// <summary>
        /// args[0] is parsed through ToString, so an int or numeric string both work; args must
        /// hold at least one item whose text is an integer.
        /// </summary>
        public void OnTapEggPlaneSwitch(params object[] args)
        {
            var index = int.Parse(args[0].ToString());

            // Tapping the tab that is already shown does nothing, which also skips the profile
            // writes and the refocus.
            if (EggIndex == index)
            {
                return;
            }

            var planeCode = Han.Inst.CurrentPlaneCode;
            // Switching to the base plane clears the shown and selected egg plane (empty string)
            // and refocuses on the base plane alone. The egg time is cleared and the name, score
            // and ownership are taken from the base plane.
            if (index == 0)
            {
                ProfileMgr.LocalUserProfile.SetShownEggPlane(planeCode, string.Empty);
                ProfileMgr.LocalUserProfile.SetEggPlane(planeCode, string.Empty);
                Han.Inst.FocusPlane(planeCode, string.Empty);
                if (!ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode))
                {
                    Tip = LanguageManager.GetValue("NotPurchasedPlane");
                }
                EggPlaneTime = null;
                PlaneName = LocalizeUtils.GetPlaneFullName(planeCode);
                PlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(planeCode);
                IsOwner = ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode);
            }
            else if (index == 1)
            {
                // Picks the first egg plane in the config list that is either owned or is the
                // active event's plane. Ownership is checked before the event match for each item,
                // so list order decides. If none matches, the code stays empty.
                var showEggPlaneCode = string.Empty;
                var eggPlaneList = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneCodeList(Han.Inst.CurrentPlaneCode);
                var config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                foreach (var item in eggPlaneList)
                {
                    if (ProfileMgr.EggPlaneProfile.OwnEggPlane(item.EggPlaneCode))
                    {
                        showEggPlaneCode = item.EggPlaneCode;
                        break;
                    }

                    if (config != null)
                    {
                        if (config.EggPlaneCode == item.EggPlaneCode)
                        {
                            showEggPlaneCode = item.EggPlaneCode;
                            break;
                        }
                    }
                }

                var attrAdd = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(showEggPlaneCode);
                EggActIcon = attrAdd.Icon;
                EggActName = LanguageManager.GetValue(attrAdd.ActName);
                // The event period is shown only when the chosen egg plane is the active event's,
                // as two month.day values. A UTC note is appended outside the China region.
                if (config != null && config.EggPlaneCode == showEggPlaneCode)
                {
                    EggActTime = $@"({config.StartTime:MM.dd}~{config.EndTime:MM.dd}){(GameConfigExtensions.IsChinaRegion() ? "" : " (UTC +0)")}";
                }
                else
                {
                    EggActTime = string.Empty;
                }

                // An owned egg plane shows no time. For a rental, a positive value is formatted as
                // remaining time, exactly 0 shows the expired text, and a negative value shows
                // nothing.
                if (ProfileMgr.EggPlaneProfile.OwnEggPlane(showEggPlaneCode))
                {
                    EggPlaneTime = string.Empty;
                }
                else
                {
                    var leftTime = ProfileMgr.EggPlaneProfile.GetRentingEggPlaneLeftTime(showEggPlaneCode);
                    EggPlaneTime = leftTime > 0 ? LanguageManager.GetValue("RemainingUseTime", 
                        TimeFormatter.FormatTime(leftTime, TimeFormatter.TimeUnitType.TimeSpan)):
                        leftTime == 0 ? LanguageManager.GetValue("RemainingUseTime", 
                        LanguageManager.GetValue("AlreadyExpired")) : string.Empty;
                }

                PlaneName = LocalizeUtils.GetPlaneFullName(showEggPlaneCode);
                PlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(showEggPlaneCode);
                // The shown egg plane is always recorded. The selected one is updated only when
                // CanUseEggPlane holds; otherwise the stored selection stays as it was.
                ProfileMgr.LocalUserProfile.SetShownEggPlane(planeCode, showEggPlaneCode);
                if (ProfileMgr.EggPlaneProfile.CanUseEggPlane(showEggPlaneCode))
                {
                    ProfileMgr.LocalUserProfile.SetEggPlane(planeCode, showEggPlaneCode);
                } 

                Han.Inst.FocusPlane(planeCode, showEggPlaneCode);

                // The state is decided in this order: owned gives 2, renting gives 1 or 2
                // depending on renewal, and anything else gives 0 so the rent button offers a
                // rental.
                if (ProfileMgr.EggPlaneProfile.OwnEggPlane(showEggPlaneCode))
                {
                    EggPlaneState = 2; 
                }
                else if (ProfileMgr.EggPlaneProfile.IsRentingEggPlane(showEggPlaneCode))
                {
                    // The rental end is stored in RentDic, converted to text, parsed as an int and
                    // turned into a server time for comparison with the event end.
                    var endTime = TimeManager.Inst.GetServerTime(int.Parse(
                        ProfileMgr.EggPlaneProfile.RentDic[showEggPlaneCode].ToString()));
                    // Without an active event the rental cannot be renewed.
                    if (config != null && endTime < config.EndTime)
                    {
                        EggPlaneState = 1; 
                    }
                    else
                    {
                        EggPlaneState = 2; 
                    }
                }
                else
                {
                    EggPlaneState = 0; 
                }

                // The not-purchased tip is cleared here, and IsOwner reflects whether the egg
                // plane is usable rather than bought.
                Tip = null;
                IsOwner = ProfileMgr.EggPlaneProfile.CanUseEggPlane(showEggPlaneCode);
            }

            // Recorded last, so a later tap with the same index is ignored; an index other than 0
            // or 1 changes only this value.
            EggIndex = index;
        }
    }
}
