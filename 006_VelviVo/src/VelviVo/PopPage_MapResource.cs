/*
 * Shows details for a resource-producing map building: its name, hint, icons, production rate and
 * storage, with extra figures while a production boost is active. The building arrives as
 * "BuildingData" in Param. OnBringIn disables map finger input and calls Refresh, and OnDismiss
 * restores input and clears Param.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_MapResource : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly Property<string> _privateIconProperty = new Property<string>();

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }


        private readonly Property<string> _privateResIconProperty = new Property<string>();

        public string ResIcon
        {
            get => _privateResIconProperty.GetValue();
            set => _privateResIconProperty.SetValue(value);
        }


        private readonly Property<string> _privateSpeedStrProperty = new Property<string>();

        public string SpeedStr
        {
            get => _privateSpeedStrProperty.GetValue();
            set => _privateSpeedStrProperty.SetValue(value);
        }


        private readonly Property<string> _privateStorageStrProperty = new Property<string>();

        public string StorageStr
        {
            get => _privateStorageStrProperty.GetValue();
            set => _privateStorageStrProperty.SetValue(value);
        }


        private readonly Property<string> _privateTipProperty = new Property<string>();

        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value);
        }


        private readonly Property<string> _privateAccTipProperty = new Property<string>();

        public string AccTip
        {
            get => _privateAccTipProperty.GetValue();
            set => _privateAccTipProperty.SetValue(value);
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            UGUIMapController.IgnoreFinger(true);
            Refresh();
        }

        private void Refresh()
        {
            // A missing or null "BuildingData" entry hides the page instead of showing empty
            // fields.
            MapBuilding_Boss building = Param.ContainsKey("BuildingData") ? (MapBuilding_Boss)Param["BuildingData"] : null;
            if (building != null)
            {
                // Production interval and capacity come from config, keyed by the building's
                // MatchLevel.
                var produceData = CfgDataCollection.GetMapResourceProduceMgr().GetResourcesProduceData(building.MatchLevel);
                Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetResourceBaseName(building.PosId));
                Tip = LocalizeUtils.GetResourceBaseHint(building.PosId);
                Icon = UIDataUtils.GetResourceBaseBuildingIcon_Big(building.PosId);
                ResIcon = UIDataUtils.GetCostSprite(building.ResourceType);
                // Boost state is checked against the server timestamp, using the accelerate id
                // mapped from the resource type.
                int accelerateId = ProgressAccProfile.GetAccelerateId(building.ResourceType);
                double nowTimestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                bool isAccState = ProfileMgr.ProgressAccProfile.IsAccelerating(accelerateId, nowTimestamp);
                float addRate = CfgDataCollection.GetMiscCfgData().AccPRAdd;
                if (isAccState)
                {
                    // addRate is multiplied by 100 for the text, so 0.2 gives 20.
                    AccTip = LanguageManager.GetValue("ProductionAmount", LocalizeUtils.FormatFloat(addRate * 100));
                }
                else
                {
                    AccTip = string.Empty;
                }

                // The rate is expressed per whole hours: hour rounds the interval up to hours, and
                // speedValue counts intervals per that span by integer division. An interval of
                // 1800 gives hour 1 and speedValue 2, shown as "2/1 Hours"; an interval of 5400
                // gives hour 2 and speedValue 1.
                int hour = Mathf.CeilToInt(produceData.interval / 3600f);
                int speedValue = hour * 3600 / produceData.interval;
                string sumSpeedAdd = string.Empty;
                string resSpeedAddStr = string.Empty;
                if (isAccState)
                {
                    // Bonus amounts are the base values times addRate, wrapped in rich-text color
                    // tags; speedValue 2 with addRate 0.5 appends "(+1)".
                    resSpeedAddStr = "<color=#00FF00FF>(+" + (speedValue * addRate) + ")</color>";
                    sumSpeedAdd = "<color=#00FF00FF>(+" + (produceData.capacity * addRate) + ")</color>";
                }

                SpeedStr = $"{speedValue}{resSpeedAddStr}/{hour}{LanguageManager.GetAddSpaceValue("Hours")}";
                StorageStr = $"{produceData.capacity}{sumSpeedAdd}";
            }
            else
            {
                Hide();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            UGUIMapController.IgnoreFinger(false);
            // Param is cleared so a later open without fresh BuildingData hides instead of reusing
            // this building.
            Param.Clear();
            base.OnDismiss(destroyed);
        }
    }
}
