/*
 * Shows the anniversary squad creation popup. Tapping the condition shifts a counter whose parity
 * picks one of two team types, and confirming sends that type (counter % 2) in a blocking server
 * request, closing the popup on success. The file also defines SelectPlaneContext, a list item
 * that shows a plane's icon, name, level, score and nature icon, or an unlock hint when its slot
 * is not usable.
 */
using DG.Tweening;
using Dravinix;
using Dravinix.Aot;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using System;
using GA;
using Dravinix.LanviRo;
using UObject = UnityEngine.Object;
using Dravinix.Logic;
using Dravinix.Singleton;
using ToolGood.Words;


namespace Dravinix
{
    public class PopPage_AnniversarySquadCreate : VelviVo.AbstractPage
    {
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public string Condition
        {
            get { return _privateConditionProperty.GetValue(); }
            set { _privateConditionProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateConditionProperty = new UIBinding.Property<string>();

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            Title = LanguageManager.GetValue("CreateGroup").ToTitleUpper();
            // Each open starts at team type 0.
            conditionIdx = 0;
            ShowConditionStr();
        }

        int conditionIdx;

        /// <summary>
        /// param[0] must be a boxed int, or the cast throws; a call with no params is ignored.
        /// </summary>
        public void OnTapCondition(object[] param)
        {
            if (param.Length == 0)
            {
                return;
            }

            conditionIdx += (int)param[0];
            ShowConditionStr();
        }

        private void ShowConditionStr()
        {
            // Any odd counter shows TeamType1, negatives included, because in C# -1 % 2 is -1 and
            // not 0.
            Condition = LanguageManager.GetValue(conditionIdx % 2 == 0 ? "TeamType0" : "TeamType1");
        }

        public void OnTapRightBtn()
        {
            // The type is sent as conditionIdx % 2; on success the popup closes first and then the
            // analytics event is logged.
            Client.BlockedRequest("AnniversaryEventLogic:CreateAnniversarySquad", new object[] { conditionIdx % 2 })
                .OnRequestSuccess((t) =>
                {
                    OnTapClose();

                    GA.GameAnalysis.GA_AnniversaryCreateSquad();
                });
        }

        protected override void OnTapClose()
        {
            Hide(true);
        }
    }

    public class SelectPlaneContext : UIBinding.ItemContext
    {
        public string PlaneIcon
        {
            get { return _privatePlaneIconProperty.GetValue(); }
            set { _privatePlaneIconProperty.SetValue(value); }
        }

        public string PlaneName
        {
            get { return _privatePlaneNameProperty.GetValue(); }
            set { _privatePlaneNameProperty.SetValue(value); }
        }

        public string PlaneLevel
        {
            get { return _privatePlaneLevelProperty.GetValue(); }
            set { _privatePlaneLevelProperty.SetValue(value); }
        }

        public string TypeIcon
        {
            get { return _privateTypeIconProperty.GetValue(); }
            set { _privateTypeIconProperty.SetValue(value); }
        }

        public int Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value); }
        }

        public string UnLockTips
        {
            get { return _privateUnLockTipsProperty.GetValue(); }
            set { _privateUnLockTipsProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privatePlaneIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneLevelProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTypeIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateScoreProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateUnLockTipsProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Plain fields, not binding properties, so setting them doesn't go through a UIBinding
        /// property.
        /// </summary>
        public bool CanUse = false;
        public bool IsDefense = false;

        /// <summary>
        /// An empty plane code clears only the icon; name, level, score and type icon keep whatever
        /// values they had before.
        /// </summary>
        public void Setup(string planeCode, bool canUse, bool isDefense = false)
        {
            CanUse = canUse;
            IsDefense = isDefense;

            if (!string.IsNullOrEmpty(planeCode))
            {
                PlaneIcon = UIDataUtils.GetPlaneTexturePath(planeCode, "");
                PlaneName = LocalizeUtils.GetPlaneName(planeCode);

                int displayLevel = ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(planeCode);
                PlaneLevel = LanguageManager.GetValue("Lev", displayLevel);
                Score = ProfileMgr.PlaneProfile.GetPlaneScore(planeCode);

                PlaneNature type = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(planeCode);
                TypeIcon = UIDataUtils.GetPlaneNatureIcon(type);
            }
            else
            {
                PlaneIcon = string.Empty;
            }

            if (!canUse)
            {
                AirbaseFacilityType facilityType = isDefense ? AirbaseFacilityType.AirbaseDefenseAircraftHangar : AirbaseFacilityType.AircraftCarrier;
                // Asks which facility level unlocks slot number PositionIndex + 1, for example the
                // third plane for the item at index 2, in the defense hangar or on the carrier,
                // and shows that level in red rich text.
                int unlockLevel = CfgDataCollection.GetAirbaseFacilityCfgData().GetPlaneCntNeedLevel(this.PositionIndex + 1, facilityType);
                UnLockTips = LanguageManager.GetValue(isDefense ? "DefenseHangarLevelUnlock" : "AircraftCarrierLevelUnlock", string.Format("<color=#FF0000>{0}</color>", unlockLevel));
            }
            else
            {
                UnLockTips = "";
            }
        }
    }
}
