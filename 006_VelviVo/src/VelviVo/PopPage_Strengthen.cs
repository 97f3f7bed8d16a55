/*
 * Shows a confirmation popup for strengthening one equipment item and sends the request when the
 * player confirms. OnBringIn reads an encoded equipment index and an optional plane code from
 * Param, then parses the index into a record detail. It takes the price, duration, effect and
 * bonus from the config tables and fills the bound text, cost and affordability properties.
 * OnTapOk checks funds again, sends the strengthen request for that plane and closes the popup,
 * and the success callback logs analytics and broadcasts "StrengthenEquipmentSuccess". OnDismiss
 * clears Param and the stored index, so OnTapOk does nothing until OnBringIn runs again.
 */
using UIBinding;
using GA;
using VelviVo;

namespace VelviVo
{
    public class PopPage_Strengthen : AbstractPage
    {
        #region UI PROPERTIES
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        private readonly Property<string> _privateMsgProperty = new Property<string>();
        public string Msg
        {
            get { return _privateMsgProperty.GetValue(); }
            set { _privateMsgProperty.SetValue(value); }
        }

        private readonly Property<string> _privateTipProperty = new Property<string>();
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }
        
        private readonly Property<string> _privateCostIconProperty = new Property<string>();
        public string CostIcon
        {
            get { return _privateCostIconProperty.GetValue(); }
            set { _privateCostIconProperty.SetValue(value); }
        }
        
        private readonly IntProperty _privateCostValProperty = new IntProperty();
        public int CostVal
        {
            get { return this._privateCostValProperty.GetValue(); }
            set { this._privateCostValProperty.SetValue(value); }
        }
        
        /// <summary>
        /// Controls whether the Tip warning appears; it is set in OnBringIn and set again in
        /// OnTapOk just before the request is sent.
        /// </summary>
        private readonly BoolProperty _privateMoneyEnoughProperty = new BoolProperty();
        public bool MoneyEnough
        {
            get { return this._privateMoneyEnoughProperty.GetValue(); }
            set { this._privateMoneyEnoughProperty.SetValue(value); }
        }
        #endregion
        
        /// <summary>
        /// The encoded equipment index also acts as a guard: when it is null or empty, OnBringIn
        /// fills nothing and OnTapOk ignores taps.
        /// </summary>
        private string _equipIdx;
        /// <summary>
        /// _price and _detail stay set after OnDismiss, and the request callback reads them when it
        /// runs.
        /// </summary>
        private Dravinix.ResCost _price;
        private Dravinix.EquipmentRecordIndexDetail _detail;
        private string _planeCode;

        public override void OnCreate()
        {

        }
        

        public override void OnBringIn()
        {
            // The key is optional, and its value may be any object because it is turned into a
            // string here.
            _equipIdx = Param.ContainsKey("equipIdx") ? Param["equipIdx"].ToString() : null;
            // When the key is missing, the current plane code from the Han singleton is passed as
            // the fallback value.
            _planeCode = Param.TryPopGet("planeCode", Dravinix.MonoSingleton<Han>.Inst.CurrentPlaneCode);
            if (!string.IsNullOrEmpty(_equipIdx))
            {
                _detail = Dravinix.EquipmentRecordIndexDetail.DissectToDetail(_equipIdx);
                _price = Dravinix.CfgDataCollection.GetEquipmentSynthesizeCfgData().GetStrengthenPrice(_detail.equipType, _detail.level);
                var sustain = Dravinix.CfgDataCollection.GetEquipmentSynthesizeCfgData()
                    .GetStrengthenSustain(_detail.equipType, _detail.level);
                var equipmentName = Dravinix.LocalizeUtils.GetEquipmentName(_detail, true, false);
                // The duration is turned into hours as a float so that partial hours survive, e.g.
                // 5400 / 3600 = 1.5.
                var sustainHour = (float)sustain / 3600;
                var effect = Dravinix.CfgDataCollection.GetEquipmentAttrCfgData()
                    .GetEquipmentEffect(_detail.equipType, _detail.effectIdx);
                var value = Dravinix.CfgDataCollection.GetEquipmentAttrCfgData()
                    .GetEquipmentAttrValue(_detail.code, _detail.level, _detail.idxInLevel, _detail.effectIdx);
                Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("StrengthenEquipment", equipmentName));
                // The format arguments are the item name, the hours, the localized effect and the
                // bonus as a percentage, e.g. a modulus of 0.2 is shown as "+20%".
                Msg = LanguageManager.GetValue("StrengthenEquipmentMsg", equipmentName, 
                    Dravinix.UIDataUtils.FormatFloat(sustainHour), Dravinix.LocalizeUtils.GetEquipmentEffect(effect), 
                    "+" + (Dravinix.CfgDataCollection.GetEquipmentAttrCfgData().GetStrengthenModulus(_detail.code, _detail.level,
                        _detail.effectIdx) * 100).ToString() + "%");
                MoneyEnough = Dravinix.ResHelper.IsResEnough(_price);
                // The "AXNotEnough" text appears only when the price cannot be paid; otherwise Tip
                // is an empty string.
                Tip = MoneyEnough ? string.Empty : LanguageManager.GetValue("AXNotEnough");
                CostIcon = Dravinix.UIDataUtils.GetCostSprite(_price.CostType);
                CostVal = _price.CostValue;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Clearing Param keeps a later opening from reading a stale "equipIdx", and setting
            // _equipIdx to null turns off OnTapOk.
            Param.Clear();
            _equipIdx = null;
            base.OnDismiss(destroyed);
        }

        public void OnTapOk()
        {
            if (!string.IsNullOrEmpty(_equipIdx))
            {
                // Funds are checked again here because resources may have changed while the popup
                // was open.
                MoneyEnough = Dravinix.ResHelper.IsResEnough(_price);
                if (MoneyEnough)
                {
                    // The plane code is copied into a local so that the callback logs the plane
                    // used at tap time, even if a later OnBringIn replaces _planeCode.
                    var planeCode = _planeCode;
                    Dravinix.ProfileMgr.EquipProfile.StrengthenEquipment(planeCode, _equipIdx).OnRequestSuccess(t =>
                    {
                        if (_detail != null)
                        {
                            // _price and _detail are read when the response arrives, not when the
                            // player tapped.
                            GameAnalysis.GA_StrengthenEquipment(_price, _detail.equipType, _detail.level, planeCode);
                        }
                        Messenger.Broadcast("StrengthenEquipmentSuccess");
                    });
                    // The popup closes right after the request is sent, without waiting for the
                    // response, so the success broadcast comes later.
                    Hide();
                }
            }
        }
    }
}
