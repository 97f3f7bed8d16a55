/*
 * Confirm pop-up for creating several equipment pieces at once. It shows a count picker and the
 * total cost, charges through the purchase workflow, asks the server to create the pieces, and
 * then switches to a result view of what was made. OnBringIn reads title, price, type, rarity and
 * a close callback from Param only on a fresh opening, so a returning page keeps its chosen count.
 * OnTapChuckChange and DisplayResCost keep curNum, the cost and the limit flags in step.
 * OnTapPurchase ends in Refresh, which can also be called from outside with created ids.
 * OnFinishDismiss runs the callback once and clears Param.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class PopPage_BatchCreateEquipConfirmPage: AbstractPage
    {
        #region binding
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public bool IsBuy
        {
            get { return _privateIsBuyProperty.GetValue(); }
            set { _privateIsBuyProperty.SetValue(value); }
        }

        public string TabIcon
        {
            get { return _privateTabIconProperty.GetValue(); }
            set { _privateTabIconProperty.SetValue(value); }
        }

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }

        public string NatureIcon
        {
            get { return _privateNatureIconProperty.GetValue(); }
            set { _privateNatureIconProperty.SetValue(value); }
        }

        public bool NatureIconActive
        {
            get { return _privateNatureIconActiveProperty.GetValue(); }
            set { _privateNatureIconActiveProperty.SetValue(value); }
        }

        public int ChuckNum
        {
            get { return _privateChuckNumProperty.GetValue(); }
            set { _privateChuckNumProperty.SetValue(value); }
        }

        public bool IsMax
        {
            get { return _privateIsMaxProperty.GetValue(); }
            set { _privateIsMaxProperty.SetValue(value); }
        }

        public bool IsMin
        {
            get { return _privateIsMinProperty.GetValue(); }
            set { _privateIsMinProperty.SetValue(value); }
        }

        public string CostIcon
        {
            get { return _privateCostIconProperty.GetValue(); }
            set { _privateCostIconProperty.SetValue(value); }
        }

        public int CostValue
        {
            get { return _privateCostValueProperty.GetValue(); }
            set { _privateCostValueProperty.SetValue(value); }
        }

        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value); }
        }

        public bool IsEnough
        {
            get { return _privateIsEnoughProperty.GetValue(); }
            set { _privateIsEnoughProperty.SetValue(value); }
        }

        public bool IsNormalIcon
        {
            get { return _privateIsNormalIconProperty.GetValue(); }
            set { _privateIsNormalIconProperty.SetValue(value); }
        }

        public string GotTips
        {
            get { return _privateGotTipsProperty.GetValue(); }
            set { _privateGotTipsProperty.SetValue(value); }
        }

        public bool IsSpecialEquip {
            get { return _privateIsSpecialEquipProperty.GetValue(); }
            set { _privateIsSpecialEquipProperty.SetValue(value); }
        }

        public UIBinding.Collection<NameValueItem> AttrItemList
        {
            get { return _privateAttrItemList; }
        }

        private readonly UIBinding.Property<string>        _privateTitleProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty        _privateIsBuyProperty = 
            new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string>        _privateTabIconProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<string>        _privateIconProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<string>        _privateNatureIconProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty        _privateNatureIconActiveProperty = 
            new UIBinding.BoolProperty();
        private readonly UIBinding.IntProperty        _privateChuckNumProperty = 
            new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty        _privateIsMaxProperty = 
            new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty        _privateIsMinProperty = 
            new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string>        _privateCostIconProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty        _privateCostValueProperty = 
            new UIBinding.IntProperty();
        private readonly UIBinding.Property<string>        _privateNameProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty        _privateIsEnoughProperty = 
            new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty        _privateIsNormalIconProperty = 
            new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string>        _privateGotTipsProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool>       _privateIsSpecialEquipProperty =
            new UIBinding.Property<bool>();
        private readonly UIBinding.Collection<NameValueItem>    _privateAttrItemList = 
            new UIBinding.Collection<NameValueItem>();
        #endregion

        /// <summary>
        /// Defaults used when Param carries no Type or Rarity. The rarity's integer value serves as
        /// the equipment level for the icon and the create request.
        /// </summary>
        public EquipmentType EquipmentType = EquipmentType.AMS;
        public EquipmentRarity EquipmentRarity = EquipmentRarity.Secret;
        public override void OnCreate()
        {
        }

        /// <summary>
        /// Unit cost per piece, set only when Param has "Price"; DisplayResCost and OnTapPurchase
        /// multiply it by the count.
        /// </summary>
        private ResCost resCost;
        private System.Action onCloseCallback;
        /// <summary>
        /// Blocks a second purchase while one is in progress; it is reset by the non-success
        /// callbacks or by Refresh.
        /// </summary>
        private bool Purchasing { get; set; }
        public override void OnBringIn()
        {
            // A returning page skips this block, keeping its earlier parameters and curNum.
            if(!IsReturning)
            {
                if (Param.ContainsKey("title"))
                    Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(Param["title"].ToString()));
                else
                    Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("CreateEquipment"));
                // Without a price, the page is in non-buy mode and DisplayResCost does nothing.
                if(Param.ContainsKey("Price"))
                {
                    IsBuy = true;
                    resCost = (ResCost)Param["Price"];
                }
                else
                {
                    IsBuy = false;
                }

                if (Param.ContainsKey("Type"))
                {
                    EquipmentType = (EquipmentType)Param["Type"];
                }

                if (Param.ContainsKey("Rarity"))
                {
                    EquipmentRarity = (EquipmentRarity)Param["Rarity"];
                }

                // Set to null when missing, so a callback from an earlier opening is not run
                // again.
                if (Param.ContainsKey("onCloseCallback")) {
                    onCloseCallback = (System.Action)Param["onCloseCallback"];
                } else {
                    onCloseCallback = null;
                }

                curNum = 1;
            }
            // These run on every opening, returns included, so the count range is always 1 to 10
            // and IsSpecialEquip is cleared.
            Purchasing = false;
            Icon = UIDataUtils.GetEquipmentIcon(EquipmentType, (int)EquipmentRarity, 0);
            minNum = 1;
            maxNum = 10;
            IsSpecialEquip = false;
            DisplayResCost();
        }
        
        /// <summary>
        /// Finishes the LAB_CREATE_EQUIP tutorial step if it is active and the lab is open, then
        /// runs the close callback once.
        /// </summary>
        public override void OnFinishDismiss(bool destroyed)
        {
            if (HangarGuider.Exist && HangarGuider.Inst.Step == TutorialStep.LAB_CREATE_EQUIP && GameFuncMgr.IsLabOpened()) {
                HangarGuider.Inst.CompleteCurrentState();
            }
            if (onCloseCallback != null) {
                onCloseCallback();
                onCloseCallback = null;
            }
            // Emptying Param means the next fresh opening sees only the keys its caller passes.
            Param.Clear();
        }

        private int curNum;
        private int minNum;
        private int maxNum;
        /// <summary>
        /// param[0] is the signed step from the tapped button. Example: curNum 3 and +1 give 4,
        /// clamped to 1..10. If storage capacity minus spare equipment is only 3, the tip shows and
        /// curNum stays 3. Decreases skip the storage check.
        /// </summary>
        public void OnTapChuckChange(object[] param)
        {
            int incNum = (int)param[0];
            int result = UnityEngine.Mathf.Clamp(curNum + incNum, minNum, maxNum);
            if(incNum > 0 && ProfileMgr.GameEtcProfile.EquipRep - ProfileMgr.EquipProfile.GetSpareEquipmentNum() < result) {
                MonoSingletonAC<TipsMgr>.Inst.Create("ExceedStorageLimit");
                return;
            }
            curNum = result;
            DisplayResCost();
        }
        
        /// <summary>
        /// Example: curNum 4 with a unit cost of 50 gives CostValue 200. IsEnough checks that total
        /// against the player's resources, and IsMax and IsMin mark the ends of the 1..10 range.
        /// </summary>
        private void DisplayResCost()
        {
            if(!IsBuy)
                return;
            ChuckNum = curNum;
            CostIcon = UIDataUtils.GetCostSprite(resCost.CostType);
            CostValue = curNum * resCost.CostValue;
            IsEnough = ResHelper.IsResEnough(resCost.CostType, CostValue);
            IsMax = (curNum >= maxNum);
            IsMin = (curNum <= minNum);
        }
        
        /// <summary>
        /// The total cost is charged first. Only its success callback sends the create request,
        /// with the rarity as level and ChuckNum as count.
        /// </summary>
        public void OnTapPurchase()
        {
            if(Purchasing)
                return;
            Purchasing = true;       
            PurchaseWorkflow.Inst.StartPurchase(new ResCost(resCost.CostType, CostValue), () => 
            {
                int lv = (int)EquipmentRarity;                
                ProfileMgr.EquipProfile.BatchCreateEquipment(EquipmentType, lv, ChuckNum)
                    .OnRequestSuccess( t =>
                    {
                        // The server returns the created ids under "BatchCreatedEquipment"; each
                        // is converted to a string for Refresh.
                        var ids = (t["BatchCreatedEquipment"] as List<object>)?.ConvertAll(x => x.ToString());
                        Refresh(ids, false);
                    });
            }, () => {
                Purchasing = false;
            }, () => {
                Purchasing = false;
            });
        }

        /// <summary>
        /// Switches the page to its result view by turning IsBuy off. ids must hold at least one
        /// id, because its first entry decides the icon, name and attribute.
        /// </summary>
        public void Refresh(List<string> ids, bool specialEquip = false)
        {
            IsSpecialEquip = specialEquip;
            IsBuy = false;
            UnitsAudioHelper.PlayUIClip("EquipCreate");
            // More than one id shows the plain icon and a count text; a single id shows its
            // effect-specific icon and no count.
            IsNormalIcon = ids.Count > 1;
            var firstId = ids[0];
            var detail = EquipmentRecordIndexDetail.DissectToDetail(firstId);
            Icon = UIDataUtils.GetEquipmentIcon(detail.equipType, detail.level, IsNormalIcon ? 0 : detail.effectIdx);
            var schemeDetail = EquipmentRecordIndexDetail.DissectToDetail(firstId);
            TabIcon = UIDataUtils.GetEquipmentBgSprite1(schemeDetail.level);
            // Example with 3 ids: the localized "AlreadyCreated" label, then the localized name
            // for type and level, then " X3".
            GotTips = !IsNormalIcon ? string.Empty : LanguageManager.GetAddColonValue("AlreadyCreated", AppendPos.Prev) + LanguageManager.GetValue(detail.equipType + "_" + detail.level) + " X" + ids.Count;
            // Levels 1 and 2 hide the nature icon, and level 3 shows it only for a single result.
            // Any other level leaves both values as they were.
            switch (schemeDetail.level) {
                case 1:
                    NatureIconActive = false;
                    break;
                case 2:
                    NatureIconActive = false;
                    break;
                case 3:
                    NatureIconActive = !IsNormalIcon;
                    NatureIcon = UIDataUtils.GetEquipmentNatureIcon(schemeDetail.nature);
                    break;
            }

            var d = EquipmentRecordIndexDetail.DissectToDetail(firstId);
            Name = LocalizeUtils.GetEquipmentName(d, true);
                    
            var type = EquipmentUtils.GetEquipmentType(schemeDetail.code);
            var effect = CfgDataCollection.GetEquipmentAttrCfgData()
                .GetEquipmentEffect(type, schemeDetail.effectIdx);
            var value = CfgDataCollection.GetEquipmentAttrCfgData()
                .GetEquipmentAttrValue(schemeDetail.code, schemeDetail.level, schemeDetail.idxInLevel,
                    schemeDetail.effectIdx);
            // The attribute value is a fraction shown as a percent: 0.05 becomes " +5%".
            var valueStr = " +" + (value * 100f) + "%";                
            // Only the first attribute row is filled.
            AttrItemList.GetOrAddItem(0).SetUp(LocalizeUtils.GetEquipmentEffect(effect), valueStr, true);
            // Releases the purchase guard once the result is shown.
            Purchasing = false;
        }
    }
}
