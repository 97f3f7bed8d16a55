/*
 * A popup that shows one technology slot of one plane (current and max level, the bonus at the
 * next level, its icon and the cost of that level) and runs the upgrade purchase for it. Refresh
 * reads the plane name and slot position from the page parameters and rebuilds every bound field;
 * it runs on bring-in and again on each "UserProfileUpdate" message while the page is up. Tapping
 * upgrade hands the cost cached in _price to the purchase workflow, and its success callback asks
 * the tech profile to upgrade and then sets _upgraded. The tech page is told about the upgrade
 * only when _upgraded and IsFull are both true, either after this popup has finished dismissing or
 * straight away if the popup is already hidden when the upgrade completes.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_TechUpgrade : AbstractPage
    {
        /// <summary>
        /// Cost of the next level, set by RefreshPage only while the slot is below max level;
        /// OnTapUpgrade spends it and OnPurchaseSuccess reports it to analytics.
        /// </summary>
        private TechPrice _price;
        /// <summary>
        /// Set by the upgrade callback and cleared only by PlayUpgradeAnimIfNeed once it has acted,
        /// so a completed upgrade below max level keeps the flag set.
        /// </summary>
        private bool _upgraded;

        /// <summary>
        /// Copied from the page parameters by Refresh so the purchase callback still knows which
        /// plane and slot it is upgrading.
        /// </summary>
        private string _planeName;
        private int _techPos;

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTechIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTechAttrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLevStatusProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateUpgradedExpProperty = new UIBinding.Property<string>();
        /// <summary>
        /// Rows are reused by index across refreshes; RefreshPage trims any rows past the current
        /// cost count.
        /// </summary>
        private readonly UIBinding.Collection<CostResModel> _privateCostList = new UIBinding.Collection<CostResModel>();
        private readonly UIBinding.Property<string> _privateUpgradeCompletedProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsFullProperty = new UIBinding.BoolProperty();

        /// <summary>
        /// Optional; when assigned it plays on every upgrade tap that gets past the max-level
        /// check.
        /// </summary>
        public SimpleSequenceImageAnim upgradeAnim;
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value, false);
        }


        public string TechIcon
        {
            get => _privateTechIconProperty.GetValue();
            set => _privateTechIconProperty.SetValue(value, false);
        }


        public string TechAttr
        {
            get => _privateTechAttrProperty.GetValue();
            set => _privateTechAttrProperty.SetValue(value, false);
        }


        public string LevStatus
        {
            get => _privateLevStatusProperty.GetValue();
            set => _privateLevStatusProperty.SetValue(value, false);
        }


        public string UpgradedExp
        {
            get => _privateUpgradedExpProperty.GetValue();
            set => _privateUpgradedExpProperty.SetValue(value, false);
        }


        public UIBinding.Collection<CostResModel> CostList => _privateCostList;
        public string UpgradeCompleted
        {
            get => _privateUpgradeCompletedProperty.GetValue();
            set => _privateUpgradeCompletedProperty.SetValue(value, false);
        }


        public bool IsFull
        {
            get => _privateIsFullProperty.GetValue();
            set => _privateIsFullProperty.SetValue(value, false);
        }
        public override void OnCreate()
        {

        }

        /// <summary>
        /// The listener is added before the first Refresh, so later profile changes redraw the
        /// levels and the enough-resource flags on the cost rows.
        /// </summary>
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Refresh();
        }

        /// <summary>
        /// Removes the listener added in OnBringIn; the two calls must stay paired or Refresh would
        /// keep running for a dismissed page.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        /// <summary>
        /// Runs after the base dismissal finishes, which is the point at which an upgrade made
        /// while the popup was shown is passed on to the tech page.
        /// </summary>
        public override void OnFinishDismiss(bool destroyed)
        {
            base.OnFinishDismiss(destroyed);
            PlayUpgradeAnimIfNeed();
        }

        /// <summary>
        /// Both conditions are required: the tech page is notified only for an upgrade that reached
        /// max level, and only when it is still registered and shown, but the flag is cleared
        /// either way.
        /// </summary>
        private void PlayUpgradeAnimIfNeed()
        {
            if (_upgraded && IsFull)
            {
                PopPage_TechPage techPage = PageMgr.GetExistedPage("PopPage_TechPage") as PopPage_TechPage;
                if (techPage != null && techPage.Shown)
                {
                    techPage.OnTechUpgrade(_techPos);
                }
                _upgraded = false;
            }
        }

        /// <summary>
        /// Missing parameters become an empty name and position 0, which RefreshPage treats as
        /// nothing to show, so the bound fields keep their previous values.
        /// </summary>
        private void Refresh()
        {
            _planeName = Param.ContainsKey("curUpgradePlane") ? (string) Param["curUpgradePlane"] : string.Empty;
            _techPos = Param.ContainsKey("techPos") ? (int) Param["techPos"] : 0;
            RefreshPage(_planeName, _techPos);
        }

        /// <summary>
        /// Example: level 3 of max 5 shows "3/5", and the exp, bonus and cost are those of level 4.
        /// At level 5 or above, both levels are clamped to 5, so the page shows "5/5" with the
        /// level-5 values and the completed text.
        /// </summary>
        private void RefreshPage(string planeName, int techPos)
        {
            if (string.IsNullOrEmpty(planeName) || techPos <= 0)
            {
                return;
            }
            int curLev = ProfileMgr.TechProfile.GetTechLevel(planeName, techPos);
            int maxLev = CfgDataCollection.GetTechCfgData().GetTechMaxLev(techPos);
            int nextLev = curLev + 1;
            if (curLev >= maxLev)
            {
                curLev = maxLev;
                nextLev = maxLev;
                UpgradeCompleted = LanguageManager.GetValue("UpgradeCompleted");
                IsFull = true;
            }
            else
            {
                IsFull = false;
            }
            LevStatus = curLev + "/" + maxLev;
            // Level 0 is below any positive max, so a slot not yet learned shows the exp of level
            // 1.
            UpgradedExp = LanguageManager.GetValue("ExpValue", CfgDataCollection.GetTechCfgData().GetTechExp(planeName, _techPos, nextLev));

            PlaneNature nature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(planeName);
            TechProperty techProperty = CfgDataCollection.GetTechPropertyCfgData().GetTechProperty(nature, techPos);
            TechEtc techEtc = CfgDataCollection.GetTechCfgData().GetTechEtc(nature, _techPos);
            // The bonus is stored as a fraction and shown as a percent, e.g. 0.5 becomes "+50%".
            string propertyName = LocalizeUtils.GetTechPropertyType(techProperty.TpType) + " +" + (techProperty.GetPropertyValue(nextLev) * 100) + "%";

            TechAttr = propertyName;
            TechIcon = techEtc.TechIcon;

            // At max level there is no next price, so _price and the cost rows are left as they
            // were.
            if (!IsFull)
            {
                _price = CfgDataCollection.GetTechCfgData().GetTechPrice(planeName, techPos, nextLev);
                var costCount = _price.costList.Count;
                for (int index = 0; index < costCount; index++)
                {
                    var costRes = UIBinding.UIBindingHelper.GetItem<CostResModel>(index, CostList);
                    var res = _price.costList[index];
                    costRes.Icon = UIDataUtils.GetCostSprite(res.CostType);
                    costRes.Val = res.CostValue;
                    costRes.Scale = Vector3.one;
                    costRes.MoneyEnough = ResHelper.IsResEnough(res);
                    // Cost type "T1" is drawn at 70% size; every other type stays at full scale.
                    if (res.CostType == "T1")
                    {
                        costRes.Scale = new Vector3(0.7f, 0.7f, 0.7f);
                    }
                    else
                    {
                        costRes.Scale = Vector3.one;
                    }
                }
                // Drops rows left over from an earlier, longer cost list.
                PageHepler.RemoveMoreoutItem(costCount, CostList);
            }
            Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetTechName(techEtc.TechName));
        }

        /// <summary>
        /// At max level only a tip is shown. If the resources fall short, the page hides itself
        /// before the purchase starts, but the animation and the purchase request still go ahead.
        /// </summary>
        public void OnTapUpgrade()
        {
            if (IsFull)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TechLevelFull"), Color.white);
                return;
            }
            List<ResCost> needCost = _price.costList;
            if (!ResHelper.IsResEnough(needCost))
            {
                Hide(true);
            }

            if (upgradeAnim != null)
            {
                upgradeAnim.PlayAnim();
            }

            Singleton<PurchaseWorkflow>.Inst.StartPurchase(needCost, OnPurchaseSuccess);
        }

        /// <summary>
        /// The level is raised through the tech profile, and everything below runs only in its
        /// completion callback.
        /// </summary>
        private void OnPurchaseSuccess()
        {
            ProfileMgr.TechProfile.UpgradeTechnology(_planeName, _techPos, () =>
            {
                _upgraded = true;
                GA.GameAnalysis.GA_UpgradeTech(_price.costList, _planeName, _techPos);
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TechUpgradeSuccess"), Color.white);
                // If the page is already hidden (for example, hidden on a tap without enough
                // resources), OnFinishDismiss has already run. IsFull is therefore recomputed from
                // the fresh level here, and the notification is tried right away. While the page
                // is shown, this is left to OnFinishDismiss.
                if (!Shown)
                {
                    int curLev = ProfileMgr.TechProfile.GetTechLevel(_planeName, _techPos);
                    int maxLev = CfgDataCollection.GetTechCfgData().GetTechMaxLev(_techPos);
                    if (curLev >= maxLev)
                    {
                        IsFull = true;
                    }
                    else
                    {
                        IsFull = false;
                    }
                    PlayUpgradeAnimIfNeed();
                }
                // Upgrading during either tech tutorial step completes that step.
                if (HangarGuider.Inst.CurStateIs(TutorialStep.tech) || HangarGuider.Inst.CurStateIs(TutorialStep.tech_2))
                {
                    HangarGuider.Inst.CompleteCurrentState();
                }
                UnitsAudioHelper.PlayUIClip(nameof(AudioEventConstants.UISE.UpgradeTech));
                Messenger.Broadcast("MSG_HanPlaneSort");
            });
        }
    }
}
