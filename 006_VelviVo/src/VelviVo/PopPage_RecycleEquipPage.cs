/*
 * Confirmation popup for reclaiming one piece of equipment. The caller passes the equipment's full
 * index string under the "equipFullIdx" parameter. OnBringIn stores it, and Refresh dissects it
 * into a detail record. From that record Refresh fills the bound name, icon, background, nature
 * icon, level-dependent tip and attribute line, plus the reclaim reward looked up in the
 * synthesize config. Level 3 equipment gets a three-second countdown, ticked by RefreshCDTime
 * through Unity's InvokeRepeating, and OnTapOK does nothing until it ends. OnTapOK closes the page
 * and sends the reclaim request; on success it broadcasts "ReclaimEquipmentSuccess" and shows a
 * tip naming the gained resource.
 */
using Effect;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_RecycleEquipPage:AbstractPage
    {
        public string equipFullIdx
        {
            get => _privateequipFullIdxProperty.GetValue();
            set => _privateequipFullIdxProperty.SetValue(value);
        }

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public string CostIcon
        {
            get => _privateCostIconProperty.GetValue();
            set => _privateCostIconProperty.SetValue(value);
        }

        public int CostValue
        {
            get => _privateCostValueProperty.GetValue();
            set => _privateCostValueProperty.SetValue(value);
        }

        public string Attr
        {
            get => _privateAttrProperty.GetValue();
            set => _privateAttrProperty.SetValue(value);
        }

        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value);
        }

        public string EquipmentBKG
        {
            get => _privateEquipmentBKGProperty.GetValue();
            set => _privateEquipmentBKGProperty.SetValue(value);
        }

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        public string NatureIcon
        {
            get => _privateNatureIconProperty.GetValue();
            set => _privateNatureIconProperty.SetValue(value);
        }

        public bool NatureIconActive
        {
            get => _privateNatureIconActiveProperty.GetValue();
            set => _privateNatureIconActiveProperty.SetValue(value);
        }

        public int CDTime
        {
            get => _privateCDTimeProperty.GetValue();
            set => _privateCDTimeProperty.SetValue(value);
        }

        /// <summary>
        /// Each public property above reads and writes one of these Property objects, so a value
        /// set here goes through the UIBinding wrapper rather than a plain field.
        /// </summary>
        private readonly Property<string> _privateequipFullIdxProperty = new Property<string>();

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        private readonly Property<string> _privateCostIconProperty = new Property<string>();

        private readonly IntProperty _privateCostValueProperty = new IntProperty();

        private readonly Property<string> _privateAttrProperty = new Property<string>();

        private readonly Property<string> _privateTipProperty = new Property<string>();

        private readonly Property<string> _privateEquipmentBKGProperty = new Property<string>();

        private readonly Property<string> _privateIconProperty = new Property<string>();

        private readonly Property<string> _privateNatureIconProperty = new Property<string>();

        private readonly BoolProperty _privateNatureIconActiveProperty = new BoolProperty();

        private readonly IntProperty _privateCDTimeProperty = new IntProperty();

        /// <summary>
        /// Reclaim reward for the current equipment, set by Refresh and read again in the OnTapOK
        /// success callback to name the gained resource type.
        /// </summary>
        private ResCost _gainPrice;

        public override void OnBringIn()
        {
            // Without the index there is nothing to show, so the page only logs an error against
            // its own game object and keeps whatever it displayed before.
            if (Param.ContainsKey("equipFullIdx"))
            {
                equipFullIdx = (string) Param["equipFullIdx"];
                Refresh();
            }
            else
            {
                Debug.LogError("错误调用!", gameObject);
            }
        }

        public override void OnCreate()
        {
        }

      

        public override void OnDismiss(bool destroyed)
        {
            // Stops a countdown that may still be running when the page closes before CDTime
            // reaches zero.
            CancelInvoke("RefreshCDTime");
        }

        public void Refresh()
        {
            var detail = EquipmentRecordIndexDetail.DissectToDetail(equipFullIdx);
            // CDTime is reset first so equipment below level 3 can be confirmed at once; level 3
            // starts at 3 and the first tick comes one second later, so OK stays blocked for three
            // seconds (3, 2, 1, then 0).
            CDTime = 0;
            if (detail.level == 3)
            {
                CDTime = 3;
                InvokeRepeating("RefreshCDTime", 1, 1);
            }
            Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetEquipmentName(detail));
            Icon = UIDataUtils.GetEquipmentIcon(equipFullIdx);
            EquipmentBKG = UIDataUtils.GetEquipmentBgSprite1(detail.level);
            var natureIcon = UIDataUtils.GetEquipmentNatureIcon(detail.nature);
            // The nature icon is shown only when a sprite name came back; otherwise NatureIcon
            // keeps its previous value but is hidden.
            NatureIconActive = !string.IsNullOrEmpty(natureIcon);
            if (NatureIconActive)
            {
                NatureIcon = natureIcon;
            }

            string tip;
            // Levels 1 and 2 use fixed intro texts; every other level uses the third text filled
            // with the equipment name and its localized nature.
            if (detail.level == 1)
            {
                tip = LanguageManager.GetValue("EquipmentIntro_1");
            }
            else if (detail.level == 2)
            {
                tip = LanguageManager.GetValue("EquipmentIntro_2");
            }
            else
            {
                var nature = LocalizeUtils.GetEquipmentNature(detail.nature);
                tip = LanguageManager.GetValue("EquipmentIntro_3", LocalizeUtils.GetEquipmentName(detail), nature);
            }

            Tip = tip;

            var type = EquipmentUtils.GetEquipmentType(detail.code);

            var effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(type, detail.effectIdx);
            var value = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level,
                detail.idxInLevel, detail.effectIdx);
            // The attribute value is a fraction turned into a percentage: a value of 0.5 gives the
            // effect name followed by " +50%".
            Attr = LocalizeUtils.GetEquipmentEffect(effect) + " +" + (value * 100) + "%";

            // The reclaim reward depends on the equipment type and level, and supplies both the
            // cost sprite and the number shown.
            _gainPrice =
                CfgDataCollection.GetEquipmentSynthesizeCfgData().GetReclaim(type, detail.level);
            CostIcon = UIDataUtils.GetCostSprite(_gainPrice.CostType, false);
            CostValue = _gainPrice.CostValue;
        }


        private void RefreshCDTime()
        {
            // Called once per second by InvokeRepeating; it cancels itself once the counter
            // reaches zero or less.
            CDTime--;
            if (CDTime <= 0)
            {
                CancelInvoke("RefreshCDTime");
            }
        }

        public void OnTapOK()
        {
            // Taps during the level 3 countdown are ignored.
            if (CDTime > 0)
            {
                return;
            }

            // The page is closed before the request is sent, so the success callback only
            // broadcasts, shows the tip and logs the analytics event; it does not touch this
            // page's display.
            OnTapClose();
            ProfileMgr.EquipProfile.ReclaimEquipment(equipFullIdx).OnRequestSuccess(t =>
            {
                Messenger.Broadcast("ReclaimEquipmentSuccess");
                var costName = LocalizeUtils.GetCostTypeName(_gainPrice.CostType);
                var str = LanguageManager.GetValue("YouGotThe",
                    costName);
                MonoSingletonAC<TipsMgr>.Inst.Create(str, UIDataUtils.GREEN_TXT_COLOR);
                GA.GameAnalysis.ReclaimEquipment(equipFullIdx);
            });
        }
    }
}
