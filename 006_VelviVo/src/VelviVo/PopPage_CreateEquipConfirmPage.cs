/*
 * Shows a confirm popup for creating a piece of equipment from a given type and rarity, charges
 * the cost, then shows the item the server made. The page's OnBringIn copies the caller's Param
 * entries into its model. The model's OnTapPurchase runs the purchase, asks for the equipment, and
 * hands the returned id to Refresh, which switches the view from its buy state to a result state.
 * A shared Purchasing flag blocks a second purchase and blocks closing while a purchase is
 * underway. On dismiss, the page runs the caller's callback once and clears Param for the next
 * showing.
 */
using System;
using UnityEngine;
using UGUIBinding;
using UIBinding;
using Newtonsoft.Json;

using Dravinix;

namespace VelviVo
{
    public class PopPage_CreateEquipConfirmPage : AbstractPage<PopPage_CreateEquipConfirmPageModel>
    {      
        /// <summary>
        /// Caller-supplied action run once when the page finishes dismissing; reset on every
        /// OnBringIn so a callback from an earlier showing never carries over.
        /// </summary>
        private Action onCloseCallback = null;
        public override void OnCreate()
        {

        }

        /// <summary>
        /// Every Param read is a direct cast, so a value of the wrong type throws
        /// InvalidCastException; a missing key falls back to a default or leaves the model's
        /// current value.
        /// </summary>
        public override void OnBringIn()
        {
            if (Param.ContainsKey("title"))
            {
                StandardModel.Title = LanguageManager.GetValue(Param["title"].ToString()).ToTitleUpper();
            }
            else
            {
                StandardModel.Title = LanguageManager.GetValue("CreateEquipment").ToTitleUpper();
            }
            
            // Without a Price entry the model's Price keeps whatever it last held.
            if (Param.ContainsKey("Price"))
            {
                StandardModel.Price.Refresh((ResCost)Param["Price"]);
            }
            if (Param.ContainsKey("Type"))
            {
                StandardModel.EquipmentType = (EquipmentType)Param["Type"];
            }
            if (Param.ContainsKey("Rarity"))
            {
                StandardModel.EquipmentRarity = (EquipmentRarity)Param["Rarity"];
            }
            // Set to null when absent so a callback from a previous showing is not reused.
            if (Param.ContainsKey("onCloseCallback"))
            {
                onCloseCallback = (Action)Param["onCloseCallback"];
            }
            else
            {
                onCloseCallback = null;
            }

            // Starts the page in its buy state; Refresh clears this once equipment has been
            // created.
            StandardModel.IsBuy = true;

            // The preview icon comes from the model's type and rarity, so a missing Type or Rarity
            // uses the field defaults (W, Leader) or the values left from an earlier showing.
            StandardModel.Icon = UIDataUtils.GetEquipmentIcon(StandardModel.EquipmentType, (int)StandardModel.EquipmentRarity, 0);
            
        }

        /// <summary>
        /// Runs after the page is gone: advance the tutorial if it waits here, fire the callback,
        /// then clear Param.
        /// </summary>
        public override void OnFinishDismiss(bool destroyed)
        {
            base.OnFinishDismiss(destroyed);
            // Only completes the tutorial step while the guider exists, sits on this exact step
            // and the lab is open.
            if (HangarGuider.Exist && HangarGuider.Inst.Step == TutorialStep.WaitForCreateEquipConfirm && GameFuncMgr.IsLabOpened())
            {
                HangarGuider.Inst.CompleteCurrentState();
            }
            
            if (onCloseCallback != null)
            {
                onCloseCallback();
                // Cleared after the call so a second dismiss cannot run it again.
                onCloseCallback = null;
            }
            
            // OnBringIn tests keys with ContainsKey, so stale entries would otherwise leak into
            // the next showing.
            Param.Clear();
        }
    }
    
    
    /// <summary>
    /// Bindable state for the confirm page: cost, preview icon, and after creation the item's icon,
    /// background, nature icon, name, attribute line and reclaim reward.
    /// </summary>
    public class PopPage_CreateEquipConfirmPageModel : BaseCostModel
    {
        /// <summary>
        /// 装备属性列表
        /// </summary>
        public Collection<NameValueItem> AttrItemList { get { return _privateAttrItemList; } }

        /// <summary>
        /// 装备icon
        /// </summary>
        public string Icon { get { return _privateIconProperty.GetValue(); } set { _privateIconProperty.SetValue(value); } }

        /// <summary>
        /// 自然属性icon路径
        /// </summary>
        public string NatureIcon { get { return _privateNatureIconProperty.GetValue(); } set { _privateNatureIconProperty.SetValue(value); } }

        /// <summary>
        /// 自然属性icon是否激活
        /// </summary>
        public bool NatureIconActive { get { return _privateNatureIconActiveProperty.GetValue(); } set { _privateNatureIconActiveProperty.SetValue(value); } }

        /// <summary>
        /// 装备名称
        /// </summary>
        public string Name { get { return _privateNameProperty.GetValue(); } set { _privateNameProperty.SetValue(value); } }

        /// <summary>
        /// 背景icon
        /// </summary>
        public string TabIcon { get { return _privateTabIconProperty.GetValue(); } set { _privateTabIconProperty.SetValue(value); } }

        /// <summary>
        /// page title
        /// </summary>
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }

        /// <summary>
        /// 是否购买？
        /// </summary>
        public bool IsBuy { get { return _privateIsBuyProperty.GetValue(); } set { _privateIsBuyProperty.SetValue(value); } }

        /// <summary>
        /// 分解资源icon
        /// </summary>
        public string RecycleIcon { get { return _privateRecycleIconProperty.GetValue(); } set { _privateRecycleIconProperty.SetValue(value); } }

        /// <summary>
        /// 分解资源数量
        /// </summary>
        public int RecycleValue { get { return _privateRecycleValueProperty.GetValue(); } set { _privateRecycleValueProperty.SetValue(value); } }

        /// <summary>
        /// Public defaults used by OnBringIn's icon lookup and by the create request when Param
        /// gives no Type or Rarity.
        /// </summary>
        public EquipmentType EquipmentType = EquipmentType.W;

        public EquipmentRarity EquipmentRarity = EquipmentRarity.Leader;
        
        /// <summary>
        /// Id string of the created equipment, set by Refresh and split into its parts for display.
        /// </summary>
        private string _equipIdx;

        private readonly Collection<NameValueItem> _privateAttrItemList = new Collection<NameValueItem>();
        private readonly BoolProperty _privateNatureIconActiveProperty = new BoolProperty();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateNatureIconProperty = new Property<string>();
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Property<string> _privateTabIconProperty = new Property<string>();
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly BoolProperty _privateIsBuyProperty = new BoolProperty();
        private readonly Property<string> _privateRecycleIconProperty = new Property<string>();
        private readonly IntProperty _privateRecycleValueProperty = new IntProperty();
        
        public PopPage_CreateEquipConfirmPageModel(AbstractPage basePage) : base(basePage) { }

        /// <summary>
        /// True from a tap until the purchase fails or is cancelled, or until Refresh runs after a
        /// successful create; guards OnTapPurchase and OnTapClose.
        /// </summary>
        private bool Purchasing { get; set; }
        
        public void OnTapPurchase()
        {
            if (Purchasing)
            {
                return;
            }

            Purchasing = true;
            // The first callback runs after payment and sends the create request; the two later
            // callbacks both release the Purchasing lock.
            PurchaseWorkflow.Inst.StartPurchase(Price.Cost, () =>
            {
                int rarity = (int)EquipmentRarity;
                ProfileMgr.EquipProfile.CreateEquipment(EquipmentType, rarity)
                    .OnRequestSuccess(t =>
                {
                    // The server reply carries the new item's id under "NewCreatedEquipment"; only
                    // on success does Refresh run and release Purchasing.
                    string equipIdx = t["NewCreatedEquipment"].ToString();
                    Refresh(equipIdx);
                });
                
                // Analytics is sent right after the request is issued, not after its reply
                // arrives.
                GA.GameAnalysis.GA_CreateEquipment(Price.Cost, EquipmentType, rarity);

            }, () =>
            {
                Purchasing = false;
            }, () =>
            {
                Purchasing = false;
            });
        }

        /// <summary>
        /// Fills the result view from an equipment id by splitting it into level, nature, code,
        /// effect index and index within level, then looking each part up in the config tables.
        /// </summary>
        public void Refresh(string id)
        {
            IsBuy = false;
            UnitsAudioHelper.PlayUIClip("EquipCreate");
            _equipIdx = id;
            Icon = UIDataUtils.GetEquipmentIcon(_equipIdx);
            
            //背景icon
            var indexDetail = EquipmentRecordIndexDetail.DissectToDetail(_equipIdx);
            // The background sprite depends only on the item's level.
            TabIcon = UIDataUtils.GetEquipmentBgSprite1(indexDetail.level);

            //自然属性icon
            switch (indexDetail.level)
            {
                // Levels 1 and 2 hide the nature icon and level 3 shows it; any other level leaves
                // NatureIconActive as it was.
                case 1:
                    NatureIconActive = false;
                    break;
                case 2:
                    NatureIconActive = false;
                    break;
                case 3:
                    NatureIconActive = true;
                    NatureIcon = UIDataUtils.GetEquipmentNatureIcon(indexDetail.nature);
                    break;
            }
            
            //装备名称
            var equipmentIndex = EquipmentRecordIndexDetail.DissectToDetail(_equipIdx);
            Name = LocalizeUtils.GetEquipmentName(equipmentIndex);
            
            //装备属性
            var equipType = EquipmentUtils.GetEquipmentType(indexDetail.code);
            var effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(equipType, indexDetail.effectIdx);
            var attrValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(indexDetail.code, indexDetail.level, indexDetail.idxInLevel, indexDetail.effectIdx);
            // The attribute value is a fraction shown as a percent, e.g. 0.5 gives " +50%".
            string attrValueStr = " +" + (attrValue * 100f) + "%";
            // Only slot 0 of the attribute list is filled or created.
            AttrItemList.GetOrAddItem(0).SetUp(LocalizeUtils.GetEquipmentEffect(effect), attrValueStr);
            
            //分解奖励
            var recycleCost = CfgDataCollection.GetEquipmentSynthesizeCfgData().GetReclaim(equipType, equipmentIndex.level);
            // Reclaim reward for this type and level, shown as a cost icon and an amount.
            RecycleIcon = UIDataUtils.GetCostSprite(recycleCost.CostType);
            RecycleValue = recycleCost.CostValue;

            // Releases the lock set in OnTapPurchase, so the page can close again.
            Purchasing = false;

        }
        
        /// <summary>
        /// While a purchase is underway, taps on close are ignored.
        /// </summary>
        protected override void OnTapClose()
        {
            if (Purchasing)
            {
                return;
            }
            
            base.OnTapClose();
        }
    }
}
