/*
 * Lists the account's unused coupons, soonest expiring first, and lets the user pick one for an
 * order worth OrderValue. Refresh fetches coupons from the SDK and reuses pooled CouponItem
 * objects. It enables a coupon's select toggle only when the order meets that coupon's minimum.
 * OnTapSubmit passes the selected CouponInfo, or null if none is selected, to OnCouponSelected and
 * then closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Serilog;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class LanviRoPopupCouponList : LanviRoBasePopup
    {
    	
        public CouponItem CouponItemPrefab;
        public Transform Content;

        /// <summary>
        /// Pool of created items; entries beyond the current coupon count stay hidden after a
        /// Refresh.
        /// </summary>
        public List<CouponItem> CouponList = new List<CouponItem>();

        public Action<CouponInfo> OnCouponSelected;

        public GameObject NoVoucherAvailable;

        public GameObject LoadingCircle;

        public decimal OrderValue;
        public ToggleGroup ToggleGroup;

        private bool _isLoading = false;

        private void Start()
        {
            NoVoucherAvailable.SetActive(false);
            Refresh();
        }

        /// <summary>
        /// Setting the value also shows or hides the loading spinner, which is skipped once the
        /// component has been destroyed.
        /// </summary>
        private bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                if (this == null) // 检查 MonoBehaviour 是否已被销毁
                {
                    Debug.Log("LanviRoSubOrderList 已被销毁，无法继续操作。");
                    return;
                }
                LoadingCircle.SetActive(value);
            }
        }

        public async void Refresh()
        {
            // Hides every pooled item first so that entries from an earlier, longer list don't
            // stay visible.
            foreach (var item in CouponList)
            {
                item.gameObject.SetActive(false);
            }

            try
            {
                IsLoading = true;
                await OneSDKMgr.Inst.UpdateCouponInfo();
                // The await can outlast the popup; Unity's overloaded == makes a destroyed
                // component compare equal to null.
                if (this == null) // 检查 MonoBehaviour 是否已被销毁
                {
                    Debug.Log("LanviRoPopupCouponList 已被销毁，无法继续操作。");
                    return;
                }

                Log.Debug("Coupons: {@Coupons}", OneSDKAccountMgr.Coupons);
                var couponInfos = OneSDKAccountMgr.Coupons.FindAll(o => o.State == (int)CouponState.Unused);
                couponInfos = couponInfos.OrderBy(o => o.ExpireAt).ToList();
                // The finally block still clears the spinner after this early return.
                if (couponInfos.Count == 0)
                {
                    NoVoucherAvailable.SetActive(true);
                    return;
                }


                for (var i = 0; i < couponInfos.Count; i++)
                {
                    // Grows the pool by one item only when the index reaches its end.
                    if (CouponList.Count == i)
                    {
                        var item = Instantiate(CouponItemPrefab, Content).GetComponent<CouponItem>();
                        CouponList.Add(item);
                    }

                    CouponList[i].UpdateItem(couponInfos[i], ToggleGroup);

                    // Example: a coupon with MinOrderAmount 50 on an order worth 30 is listed but
                    // cannot be selected.
                    CouponList[i].SelectToggle.gameObject.SetActive(couponInfos[i].MinOrderAmount <= OrderValue);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        public CouponItem GetSelectedCoupon()
        {
            foreach (var item in CouponList)
            {
                if (item.IsSelect()) return item;
            }

            return null;
        }

        public void OnTapSubmit()
        {
            var couponItem = GetSelectedCoupon();
            
            OnCouponSelected?.Invoke(couponItem?.CouponInfo);
            
            Close();
        }
    }
}
