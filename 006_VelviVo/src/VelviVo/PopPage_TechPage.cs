/*
 * Drives the technology page for the plane currently selected in the hangar. OnBringIn subscribes
 * to profile and egg-plane messages and fills the model's ownership, trial and egg-plane fields.
 * It then starts OnFirstOpenUIFrom, which builds the 25 tech items and runs OnTechnologyUpdate.
 * OnTechnologyUpdate is the central refresh: it updates the items, the progress and score, the
 * path lines, the character slots, the chip counter and the egg-plane state. Timers started with
 * InvokeRepeating keep the trial countdown, the rental countdown and the slot effects current, and
 * OnDismiss removes every listener and cancels those timers.
 */
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class PopPage_TechPage : AbstractPage<PopPage_TechPageModel>
    {
        private string curPlane;
        private string curEggPlane;
        /// <summary>
        /// True until the first OnFirstOpenUIFrom run finishes, so the tech items are built at
        /// least once.
        /// </summary>
        private bool isFirstBring = true;
        public GameObject realLinesRoot;
        public ScrollRect scroll;
        public Transform techItemRoot;
        public SimpleSequenceImageAnim upgradeAnim;

        private System.Collections.Generic.Dictionary<string, float> dragAmountDic =
            new System.Collections.Generic.Dictionary<string, float>();

        public Transform PlaneCharUnlockedAniTrans;
        /// <summary>
        /// Plane shown at the previous open; a different current plane forces the tech items to be
        /// rebuilt.
        /// </summary>
        private string lastPlane;
        /// <summary>
        /// Effect shown on a slot item by ShowParticleInSlot, which clears it again after 2
        /// seconds.
        /// </summary>
        private string particleId = "UIEfx_unlockAttrSlot";
        /// <summary>
        /// True only for the duration of OnBringIn. RefreshPage reads it to skip the score-change
        /// tip while the page is being filled.
        /// </summary>
        private bool _isBringIn = false;

        public override void OnBringIn()
        {
            _isBringIn = true;
            Messenger.AddListener("UserProfileUpdate", OnTechnologyUpdate);
            Messenger<int>.AddListener("MSG_ActiveTechSlot", ShowParticleInSlot);
            Messenger.AddListener("MSG_EggEndChangeToProtoPlane", OnEggEndChangeToProtoPlane);

            // StartCoroutine runs the coroutine body up to its first yield right away, and its
            // only yield is at the end. So the items are built and RefreshPage runs while
            // _isBringIn is still true, and no score tip appears on opening.
            StartCoroutine(OnFirstOpenUIFrom());

            var h = MonoSingleton<Han>.Inst.CurrentPlaneCode;
            bool owned = ProfileMgr.PlaneProfile.IsPlaneOwned(h);

            StandardModel.ShareVisible = CfgDataCollection.GetMiscCfgData().NewChatFeatureOpen == 1;

            StandardModel.IsThemePlane = CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(h);
            var experiencing = ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(h);
            StandardModel.Tip = string.Empty;
            StandardModel.ThemePlaneTime = string.Empty;
            // A plane on trial gets a countdown refreshed every second, starting at once. An
            // unowned plane that is not on trial gets the not-purchased tip instead.
            if (experiencing)
            {
                InvokeRepeating("RefreshThemeTime", 0, 1);
            }
            else if (!owned)
            {
                StandardModel.Tip = LanguageManager.GetValue("NotPurchasedPlane");
            }

            // Only when this page sits inside PopPage_Alteration does it ask that parent to
            // correct its sub-page button state.
            var alt = ParentPage as PopPage_Alteration;
            if (alt != null)
                alt.StandardModel.CorrectSubPageBtnState(1);

            var haveEggPlane = ProfileMgr.EggPlaneProfile.HasDisplayableEggPlane(h);
            if (haveEggPlane)
            {
                StandardModel.IsEggPlane = true;
                var isUsingEggPlane = ProfileMgr.LocalUserProfile.GetShownEggPlane(h, false);
                // EggIndex is 1 when the local profile names a shown egg variant for this plane,
                // and 0 when that name is blank.
                StandardModel.EggIndex = isUsingEggPlane.IsNullOrWhiteSpace() ? 0 : 1;
                if (StandardModel.EggIndex == 1)
                {
                    var curEgg = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(isUsingEggPlane);
                    StandardModel.EggActIcon = curEgg.Icon;
                    StandardModel.EggActName = LanguageManager.GetValue(curEgg.ActName);
                    var curActInfo = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    if (curActInfo != null && curActInfo.EggPlaneCode == isUsingEggPlane)
                    {
                        // Builds the event window as "(MM.dd~MM.dd)" from the active config's
                        // start and end times. Outside the China region it appends " (UTC +0)".
                        StandardModel.EggActTime = $"({curActInfo.StartTime:MM.dd}~{curActInfo.EndTime:MM.dd}){(GameConfigExtensions.IsChinaRegion() ? "" : " (UTC +0)")}";
                    }
                    else
                    {
                        StandardModel.EggActTime = string.Empty;
                    }
                }

                if (StandardModel.EggIndex == 1)
                {
                    // Clears any not-purchased tip, because the egg variant in use has its own
                    // ownership rules.
                    StandardModel.Tip = null;
                    RefreshEggPlaneState();
                }
                // Runs every second even when EggIndex is 0. RefreshEggPlaneTime then only clears
                // EggPlaneTime and returns while no variant is shown.
                InvokeRepeating("RefreshEggPlaneTime", 0, 1);
            }
            else
            {
                StandardModel.IsEggPlane = false;
                StandardModel.EggPlaneTime = null;
                StandardModel.EggIndex = 0;
            }

            // Ownership is judged on the base plane for EggIndex 0, and on the current egg plane
            // code otherwise.
            StandardModel.IsOwner = (StandardModel.EggIndex == 0)
                ? ProfileMgr.PlaneProfile.IsPlaneOwned(h)
                : ProfileMgr.EggPlaneProfile.CanUseEggPlane(MonoSingleton<Han>.Inst.CurrentEggPlaneCode);
            // From here on, refreshes driven by messages can show the score-change tip.
            _isBringIn = false;
        }

        private void ShowParticleInSlot(int slot)
        {
            // Only the item whose index equals slot is touched, so a slot outside the list does
            // nothing.
            for (int i = 0; i < StandardModel.PlaneCharList.Count; i++)
            {
                if (i == slot)
                {
                    var item = UIBindingHelper.GetItem<PlaneCharSloatItem>(i, StandardModel.PlaneCharList);
                    item.ParticleId = particleId;
                    MonoSingletonAC<Invoker>.Inst.InvokeDelay(() => { item.ParticleId = string.Empty; }, 2);
                    UnitsAudioHelper
                        .PlayUIClip(
                            "Light0215");
                }
            }
        }

        private void ShowExclusiveActiveParticle()
        {
            var item = UIBindingHelper.GetItem<PlaneCharSloatItem>(0, StandardModel.PlaneCharList);
            // Slot 0 gets its own effect, and only if that slot is already active for curPlane.
            if (ProfileMgr.PlaneCharacterProfile.IsSloatActive(curPlane, 0))
            {
                item.ParticleId = "UIEfx_unlockAttrSlotzhuanshu";
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(() => { item.ParticleId = string.Empty; }, 2);
                UnitsAudioHelper
                    .PlayUIClip(
                        "Light0215");
            }
        }

        /// <summary>
        /// Flies a copy of slot 0's icon and quality art from the local origin onto slot 0, moving
        /// for 1 second while it shrinks from twice its size to normal.
        /// </summary>
        public void ShowPlaneExclusiveCharUnlockedAni()
        {
            var item = UIBindingHelper.GetItem<PlaneCharSloatItem>(0, StandardModel.PlaneCharList);
            StandardModel.PlaneCharUnlockedAniIcon = item.Icon;
            StandardModel.PlaneCharUnlockedAniQualityBg = item.CharQualityBg;
            StandardModel.PlaneCharUnlockedAniQualityIcon = item.CharQualityIcon;
            PlaneCharUnlockedAniTrans.transform.localPosition = Vector3.zero;
            // Transform.Find returns null if this hierarchy path changes, and reading .transform
            // on it then throws.
            Vector3 targetVec = transform.Find("PlaneCharArea/PlaneCharList/PlaneCharSloatItem_0").transform.position;
            PlaneCharUnlockedAniTrans.DOMove(targetVec, 1.0f).OnComplete(() =>
            {
                // Clearing the icon hides the flying copy. Then the slot effect plays and
                // GameWatchdog is notified.
                StandardModel.PlaneCharUnlockedAniIcon = "";
                ShowExclusiveActiveParticle();
                GameWatchdog.SeekEvent_PlayerUpgrade();
            });
            PlaneCharUnlockedAniTrans.localScale = Vector3.one * 2;
            PlaneCharUnlockedAniTrans.DOScale(Vector3.one, 1);
        }

        private void RefreshThemeTime()
        {
            double leftSec;
            var h = MonoSingleton<Han>.Inst.CurrentPlaneCode;
            var status = ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(h, out leftSec);
            // The countdown matters only while neither the base plane nor the current egg plane
            // can be used. Once either is usable, the timer stops and the text is cleared.
            if (!ProfileMgr.PlaneProfile.IsPlaneOwned(h) &&
                !ProfileMgr.EggPlaneProfile.CanUseEggPlane(MonoSingleton<Han>.Inst.CurrentEggPlaneCode))
            {
                // Status 2 shows the seconds left from CheckExperiencePlaneStatus, and status 3
                // shows the expired text. Every status other than 2 stops the timer.
                if (status == 2)
                {
                    StandardModel.ThemePlaneTime = LanguageManager.GetAddColonValue("TestPeriodLeft")
                                                   + TimeFormatter.FormatTime(leftSec);
                }
                else if (status == 3)
                {
                    CancelInvoke("RefreshThemeTime");
                    StandardModel.ThemePlaneTime = LanguageManager.GetAddColonValue("TestPeriodLeft")
                                                   + LanguageManager.GetValue("AlreadyExpired");
                }
                else
                {
                    CancelInvoke("RefreshThemeTime");
                    StandardModel.ThemePlaneTime = string.Empty;
                }
            }
            else
            {
                CancelInvoke("RefreshThemeTime");
                StandardModel.ThemePlaneTime = string.Empty;
            }
        }

        public override void OnCreate()
        {
            // Seeds the displayed chip count from resource "T1", so OnTechnologyUpdate's tween
            // starts from a real value.
            StandardModel.ChipAmount = Dravinix.ResHelper.GetResAmount("T1");
        }

        System.Collections.IEnumerator OnFirstOpenUIFrom()
        {
            curPlane = MonoSingleton<Han>.Inst.CurrentPlaneCode;
            curEggPlane = MonoSingleton<Han>.Inst.CurrentEggPlaneCode;
            // The title uses the egg variant's full name when one is current, and the base plane's
            // otherwise.
            StandardModel.PlaneName = curEggPlane.IsNullOrWhiteSpace()
                ? LocalizeUtils.GetPlaneFullName(curPlane)
                : LocalizeUtils.GetPlaneFullName(curEggPlane);
            
            if (isFirstBring || lastPlane != curPlane)
            {
                // Tech positions are 1-based for SetUp, while list indices are 0-based, hence i -
                // 1.
                for (int i = 1; i <= 25; ++i)
                {
                    var techItem = UIBindingHelper.GetItem<TechItem>(i - 1, StandardModel.TechItemList);
                    techItem.SetUp(i);
                    techItem.Refresh();
                }
            }

            OnTechnologyUpdate();

            // Restarted on every bring-in; OnDismiss cancels it.
            InvokeRepeating("RefreshEffect", 0f, 2f);
            StartCoroutine(FocusDelay());
            isFirstBring = false;
            lastPlane = curPlane;
            yield return Yielders.EndOfFrame;
        }

        public override void OnDismiss(bool destroyed)
        {
            // Each removal matches an AddListener in OnBringIn, so no handler outlives the page.
            Messenger.RemoveListener("UserProfileUpdate", OnTechnologyUpdate);
            Messenger<int>.RemoveListener("MSG_ActiveTechSlot", ShowParticleInSlot);
            Messenger.RemoveListener("MSG_EggEndChangeToProtoPlane", OnEggEndChangeToProtoPlane);

            base.OnDismiss(destroyed);
            // The object behind MonoSingleton<Han> may already be gone on teardown, so visibility
            // is restored only when it exists.
            if (MonoSingleton<Han>.Exist())
                MonoSingleton<Han>.Inst.SetVisibility(true);

            CancelInvoke("RefreshThemeTime");
            CancelInvoke("RefreshEffect");
            CancelInvoke("RefreshEggPlaneTime");
        }

        private void OnTechnologyUpdate()
        {
            // Item and page refreshes need curPlane, which OnFirstOpenUIFrom sets. Before that,
            // only the chip counter and egg state update.
            if (!string.IsNullOrEmpty(curPlane))
            {
                for (int i = 0; i < StandardModel.TechItemList.Count; i++)
                    StandardModel.TechItemList.GetItem(i).Refresh();
                RefreshPage();
            }

            int tmpMoney = Dravinix.ResHelper.GetResAmount("T1");
            int tmpChip = StandardModel.ChipAmount;
            if (tmpChip != tmpMoney)
            {
                // Counts the displayed chips toward the real amount over 1 second. For example,
                // 100 shown and 160 owned ticks up through the values in between.
                var goTmp = DOTween.To(() => tmpChip, (x) =>
                {
                    StandardModel.ChipAmount = x;
                }, tmpMoney, 1f);
            }
            RefreshEggPlaneState();
        }

        /// <summary>
        /// techPos is the 1-based tech position. The shared upgrade animation is moved under that
        /// item's child and reset there.
        /// </summary>
        public void OnTechUpgrade(int techPos)
        {
            if (techItemRoot != null && upgradeAnim != null)
            {
                int itemIndex = techPos - 1;
                // Positions past the number of children leave the animation where it is.
                if (itemIndex < techItemRoot.childCount)
                {
                    Transform parent = techItemRoot.GetChild(itemIndex);
                    upgradeAnim.transform.SetParent(parent, false);
                    upgradeAnim.transform.localPosition = Vector3.zero;
                    upgradeAnim.transform.localRotation = Quaternion.identity;
                    upgradeAnim.transform.localScale = Vector3.one;
                    // Becoming the last sibling makes the animation draw above the item's other
                    // children.
                    upgradeAnim.transform.SetAsLastSibling();
                    upgradeAnim.PlayAnim();
                }
            }
        }

        public void RefreshPage()
        {
            StandardModel.TecnologyIntro = LocalizeUtils.GetPlaneName(curPlane);
            float progress = Dravinix.ProfileMgr.TechProfile.CaclTechProgress(curPlane);
            StandardModel.Progress = progress;
            // The "0%" format rounds the fraction to a whole percent; for example, 0.456 shows as
            // "46%".
            StandardModel.ProgressLabel = string.Format("{0:0%}", progress);
            var showEgg = Dravinix.ProfileMgr.LocalUserProfile.GetShownEggPlane(curPlane, false);
            var score = Dravinix.ProfileMgr.PlaneProfile.GetPlaneScore(
                DravinixExtensions.IsNullOrWhiteSpace(showEgg) ? curPlane : showEgg);

            if (!_isBringIn && score != StandardModel.PlaneScore)
            {
                // The tip receives the old and new scores under the keys "last" and "new" before
                // the model takes the new score.
                PageParam param = PageParam.Hash("last", StandardModel.PlaneScore, "new", score);
                PageMgr.ShowTipPage<PlaneScoreUpdateTip>(param);
            }

            StandardModel.PlaneScore = score;
            RefreshPathLine();
            RefershPlaneChar();
        }

        private void RefreshEffect()
        {
            PlaneEtcInfo planeEtcInfo = Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(this.curPlane);
            // Every 2 seconds, slots with CharState 2 replay their can-activate effect. The
            // configured slot count is then handed to PageHepler.RemoveMoreoutItem with the slot
            // list.
            for (int i = 0; i < planeEtcInfo.PlaneCharCnt; i++)
            {
                var item = UIBindingHelper.GetItem<PlaneCharSloatItem>(i, StandardModel.PlaneCharList);
                if (item.CharState == 2)
                {
                    item.ShowCanActivateEffect();
                }
            }

            PageHepler.RemoveMoreoutItem(planeEtcInfo.PlaneCharCnt, StandardModel.PlaneCharList);
        }

        /// <summary>
        /// The attribute lets this refresh be run from the component's context menu in the editor.
        /// </summary>
        [ContextMenu("刷新节点")]
        void RefreshPathLine()
        {
            RefreshPathLine(realLinesRoot, false);
        }

        /// <summary>
        /// Each child of lineRoot is a line whose object name lists tech ids separated by '|'. A
        /// line is lit at alpha 1 when the plane is usable and any listed tech is at max level, and
        /// dimmed to 0.2 otherwise. For example, a child named "3|7" lights once tech 3 or tech 7
        /// is maxed. reverse inverts the result.
        /// </summary>
        void RefreshPathLine(GameObject lineRoot, bool reverse)
        {
            var gotPlane = Dravinix.ProfileMgr.PlaneProfile.IsPlaneOwned(curPlane) ||
                           Dravinix.ProfileMgr.EggPlaneProfile.CanUseEggPlane(curEggPlane);
            
            if (!gotPlane)
            {
                // A trial plane counts as usable, so its path lines light like an owned plane's.
                gotPlane = Dravinix.ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(curPlane);
            }

            for (int i = 0, num = lineRoot.transform.childCount; i < num; ++i)
            {
                var child = lineRoot.transform.GetChild(i);
                bool isReach = false;
                Image img;
                if (gotPlane)
                {
                    string[] idStr = child.gameObject.name.Split('|');
                    for (int k = 0; k < idStr.Length; ++k)
                    {
                        string str = idStr[k];
                        // Parts that are not numbers are skipped, and an id above the item count
                        // ends the scan for that line.
                        int id = 0;
                        if (int.TryParse(str, out id))
                        {
                            if (id > StandardModel.TechItemList.Count) break;
                            var techItem = StandardModel.TechItemList.GetItem(id - 1);
                            if (techItem != null && techItem.IsMaxLevel)
                            {
                                isReach = true;
                                break;
                            }
                        }
                    }
                }

                isReach = reverse ? !isReach : isReach;
                img = child.GetComponent<Image>();
                if (img != null)
                {
                    var color = img.color;
                    color.a = isReach ? 1f : 0.2f;
                    img.color = color;
                }
            }
        }

        void RefershPlaneChar()
        {
            // The profile data is read for the hangar's current plane code, but the slot count
            // comes from curPlane's config.
            var _planecode = MonoSingleton<Han>.Inst.CurrentPlaneCode;
            var planeChars = ProfileMgr.PlaneCharacterProfile.GetPlaneChar(_planecode);
            var planeInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(curPlane);
            for (int i = 0; i < planeInfo.PlaneCharCnt; i++)
            {
                var item = UIBindingHelper.GetItem<PlaneCharSloatItem>(i, StandardModel.PlaneCharList);
                if (planeChars != null && planeChars.Count > i)
                {
                    // Slots with profile data are filled from it, and the remaining configured
                    // slots are initialised empty.
                    item.InitInfo(planeChars[i], i, _planecode);
                }
                else
                {
                    item.Init(i, _planecode);
                }
            }

            PageHepler.RemoveMoreoutItem(planeInfo.PlaneCharCnt, StandardModel.PlaneCharList);
        }

        System.Collections.IEnumerator FocusDelay()
        {
            // Waiting to the end of the frame lets the freshly refreshed items report their state
            // before the scroll target is picked.
            yield return Yielders.EndOfFrame;
            int techIndex = -1;
            for (int i = 0; i < StandardModel.TechItemList.Count; ++i)
            {
                TechItem techItem = StandardModel.TechItemList.GetItem(i);
                if (techItem.IsOpen && !techItem.IsFull)
                {
                    techIndex = i;
                    break;
                }
            }

            if (techIndex == -1)
            {
                // When no item is open and not full, the list scrolls to the top (1).
                scroll.verticalNormalizedPosition = 1;
            }
            else
            {
                // h is the vertical span from the first to the last item, and each y is mapped
                // into 0..1. For example, with a first y of 500 and a last y of -500, h is 1000.
                // An item at y 0 then gives 0.5, and one at y 500 gives 1.
                float h = TechItem.Position[0].y - TechItem.Position.Last().y;
                float normalY = (TechItem.Position[techIndex].y + h / 2) / h;
                scroll.DOVerticalNormalizedPos(normalY, 0.4f);
            }
        }

        private void RefreshEggPlaneState()
        {
            var curShowingEggPlane = Dravinix.ProfileMgr.LocalUserProfile.GetShownEggPlane(
                MonoSingleton<Han>.Inst.CurrentPlaneCode,
                false);
            // EggPlaneState is 2 when the shown egg plane is owned or rented past the event's end
            // time (or with no event active), and 1 for a rental that ends before the event does.
            // It is 0 otherwise.
            if (Dravinix.ProfileMgr.EggPlaneProfile.OwnEggPlane(curShowingEggPlane))
            {
                StandardModel.EggPlaneState = 2;
            }
            else if (Dravinix.ProfileMgr.EggPlaneProfile.IsRentingEggPlane(curShowingEggPlane))
            {
                // The stored rental value is converted to a server time, and that time is compared
                // with the active event's end.
                var expired = MonoSingleton<TimeManager>.Inst.GetServerTime(
                    int.Parse(Dravinix.ProfileMgr.EggPlaneProfile.RentDic[curShowingEggPlane].ToString()));
                var actTime = Dravinix.CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                StandardModel.EggPlaneState = actTime == null || expired >= actTime.EndTime ? 2 : 1;
            }
            else
            {
                // The variant is neither owned nor rented. If it had a state before, its use has
                // just ended, so the pages that edit it are closed.
                if (StandardModel.EggPlaneState != 0)
                {
                    ClosePageWhenEggEnd();
                }
                StandardModel.EggPlaneState = 0;
            }
        }

        private void RefreshEggPlaneTime()
        {
            var curShowingEggPlane = Dravinix.ProfileMgr.LocalUserProfile.GetShownEggPlane(
                MonoSingleton<Han>.Inst.CurrentPlaneCode,
                false);
            // Leaves the timer running, so a variant chosen later starts its countdown without
            // reopening the page.
            if (curShowingEggPlane.IsNullOrWhiteSpace())
            {
                StandardModel.EggPlaneTime = null;
                return;
            }

            if (Dravinix.ProfileMgr.EggPlaneProfile.OwnEggPlane(curShowingEggPlane))
            {
                StandardModel.EggPlaneTime = null;
                // An owned variant has no countdown, so the timer stops for the rest of this
                // opening.
                CancelInvoke("RefreshEggPlaneTime");
                return;
            }

            var leftSec = Dravinix.ProfileMgr.EggPlaneProfile.GetRentingEggPlaneLeftTime(curShowingEggPlane);
            if (leftSec > 0)
            {
                StandardModel.EggPlaneTime = LanguageManager.GetValue("RemainingUseTime",
                    Dravinix.TimeFormatter.FormatTime(leftSec));
                RefreshEggPlaneState();
            }
            else
            {
                // A leftSec of -1 blanks the text, and any other value of 0 or less shows the
                // expired text. The full update then lets RefreshEggPlaneState react to the ended
                // rental.
                StandardModel.EggPlaneTime = leftSec == -1
                    ? string.Empty
                    : LanguageManager.GetValue("RemainingUseTime", LanguageManager.GetValue("AlreadyExpired"));
                OnTechnologyUpdate();
            }
        }

        private void ClosePageWhenEggEnd()
        {
            string[] pagesName = new[]
            {
                "PopPage_PlaneCharDev",
                "PopPage_TechUpgrade"
            };
            foreach (var pageName in pagesName)
            {

                var existedPage = PageMgr.GetExistedPage(pageName);
                if (existedPage != null && existedPage.isActiveAndEnabled)
                {
                    // Hides only pages that already exist and are active.
                    existedPage.Hide(true);
                }
            }
        }

        private void OnEggEndChangeToProtoPlane()
        {
            ClosePageWhenEggEnd();
            // Switches the model back to variant "0" and clears the egg flags and event text.
            StandardModel.OnTapEggPlaneSwitch("0");
            StandardModel.IsEggPlane = false;
            StandardModel.EggActTime = string.Empty;
        }

        /// <summary>
        /// Returns the PositionIndex of the first open tech that is not at max level, or 0 when
        /// none is found. It checks IsMaxLevel, while FocusDelay checks IsFull.
        /// </summary>
        public int GetFirstUpgradableTechItemIndex()
        {
            for (int i = 1; i <= 25; ++i)
            {
                var techItem = UIBindingHelper.GetItem<TechItem>(i - 1, StandardModel.TechItemList);
                if (techItem.IsOpen && !techItem.IsMaxLevel)
                    return techItem.PositionIndex;
            }

            return 0;
        }
    }
}
