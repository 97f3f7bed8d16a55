/*
 * Page that shows creation tiles for one of four equipment types chosen by tab index. OnBringIn
 * takes "tabIndex" from Param and routes it through OnTapTopBtn, which hides the creation guide,
 * stores ActiveIndex and refreshes. Refresh then feeds the first three ItemList entries the type
 * at ActiveIndex, and each tile derives its rarity from its own position. WarnEquipmentStorageFull
 * is static so that EquipmentItem can call it from its tap handler.
 */
using Newtonsoft.Json.Linq;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class Equipment_Create : AbstractPage
    {

        public void OnTapTopBtn(object[] param)
        {
            NewbieTaskUtils.HideEquipmentCreateGuide();

            // param[0] must be a boxed int from 0 to 3, because Refresh uses it to index typeList.
            ActiveIndex = (int)param[0];
            Refresh();
        }

        public void ShowInfoPage()
        {
            PageMgr.ShowPopPage("PopPage_EquipmentHelpPage");
        }

        private readonly IntProperty _privateActiveIndexProperty = new IntProperty();

        public int ActiveIndex
        {
            get
            {
                return this._privateActiveIndexProperty.GetValue();
            }

            set
            {
                this._privateActiveIndexProperty.SetValue(value);
            }
        }


        private readonly Collection<EquipmentItem> _privateItemList = new Collection<EquipmentItem>();

        public Collection<EquipmentItem> ItemList
        {
            get
            {
                return this._privateItemList;
            }
        }

        #region PageFunction

        /// <summary>
        /// Maps tab index to type: 0 is armor, 1 is engine, 2 is crane and 3 is radar.
        /// </summary>
        private EquipmentType[] typeList = new[]
        {
            EquipmentType.armor,
            EquipmentType.engine,
            EquipmentType.crane,
            EquipmentType.radar
        };

        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            // The first fill happens here, before the subscription below, with 0 passed as the
            // fallback tab index.
            OnTapTopBtn(new object[] { Param.TryPopGet("tabIndex", 0) });
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            base.OnDismiss(destroyed);
        }

        void Refresh()
        {
            // Exactly three tiles are filled, so EquipmentItem.Refresh assigns rarity values 1 to
            // 3.
            for (int i = 0; i < 3; i++)
            {
                var tmpData = UIBindingHelper.GetItem(i, ItemList);
                tmpData.Refresh(typeList[ActiveIndex]);
            }
        }

        #endregion

        /// <summary>
        /// Opens a dialog whose button leads to the equipment page in the alteration popup, passing
        /// subIndex 3.
        /// </summary>
        public static void WarnEquipmentStorageFull()
        {
            DialogPage.Show(LanguageManager.GetValue("CantPurchase"),
                            LanguageManager.GetValue("EquipStorageLimitHint"),
                            "",
                            LanguageManager.GetValue("EquipStorage"), () =>
                            {
                                PageMgr.ShowBasePage("PopPage_Alteration").ShowTabPage("PopPage_EquipmentPage", PageParam.Hash("subIndex", 3));
                            });
        }
    }
}
