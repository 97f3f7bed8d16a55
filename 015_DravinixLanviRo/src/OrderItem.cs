/*
 * Fills one order row in a list with its creation date, price, name and optional status, and hands
 * its order back through OnTapInfoAction when tapped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using Debug = UnityEngine.Debug;

namespace Dravinix.LanviRo
{
    public class OrderItem : MonoBehaviour
    {
        private DisplayOrderData _orderData;

        public Text TState;
        public Text Price;
        public Text ItemName;
        public Text PayTime;
        
        /// <summary>
        /// Invoked with this row's order on tap; nothing happens if unset.
        /// </summary>
        public Action<DisplayOrderData> OnTapInfoAction;

        public void SetOrderData(DisplayOrderData orderData)
        {
            this._orderData = orderData;
            UpdateItem();
        }

        public void UpdateItem()
        {
            // Uses CreateAt, not PayAt, and shows the date only.
            PayTime.text = TimeUtils.ConvertTimestampToLocalDateTime(_orderData.CreateAt).ToString("yyyy/MM/dd");
            Price.text =LocalizeUtils.GetPriceString(_orderData.Currency, _orderData.Price);
            ItemName.text = _orderData.ProductName;

            
            if (_orderData.IsTest)
            {
                ItemName.text = _orderData.ProductName + " [Test]"; 
            }
            

            // TState is optional, so rows without a status label still fill; unpaid shows red and
            // every other status gray.
            if (TState!=null)
            {
                TState.text = LocalizeUtils.GetPayStatus(_orderData.PayStatus);

                if (_orderData.PayStatus == PayStatus.Unpaid)
                {
                    TState.color = Color.red;
                }
                else
                {
                    TState.color = Color.gray;
                }
            }
            gameObject.SetActive(true);
        }

        public void OnTapInfo()
        {
            OnTapInfoAction?.Invoke(_orderData);
        }

    }
}
