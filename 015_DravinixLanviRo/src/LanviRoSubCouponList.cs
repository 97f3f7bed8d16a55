/*
 * Shows the account's coupons in a pooled list. Show refreshes coupon data through OneSDKMgr while
 * a loading marker is visible, hides every existing row, and then fills rows in ascending State
 * order. A new row is cloned from the template only when there are more coupons than rows.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class LanviRoSubCouponList : MonoBehaviour
    {
        public List<CouponItem> CouponItems = new List<CouponItem>();

        public CouponItem CouponItemTemplate;
        public Transform CouponItemContent;
        public GameObject NoCouponObj;
        public GameObject LoadingObj;

        public async void Show()
        {
            NoCouponObj.SetActive(false);
            LoadingObj.SetActive(true);
            await OneSDKMgr.Inst.UpdateCouponInfo();
            // Unity's overloaded == null is true once the component has been destroyed during the
            // await; returning here avoids touching destroyed objects.
            if (this == null)
            {
                Debug.Log($"LanviRoSubCouponList 已被销毁，无法继续操作。");
                return;
            }
            LoadingObj.SetActive(false);

            foreach (var lanviRoSubCouponListItem in CouponItems)
            {
                lanviRoSubCouponListItem.gameObject.SetActive(false);
            }

            var couponInfos = OneSDKAccountMgr.Coupons;
            // OrderBy is stable, so coupons with the same State keep the order in which
            // OneSDKAccountMgr holds them.
            couponInfos = couponInfos.OrderBy(o => o.State).ToList();
            
            NoCouponObj.SetActive(couponInfos.Count == 0);

            for (var i = 0; i < couponInfos.Count; i++)
            {
                // Reuses pooled rows and adds only what is missing. For example, 3 rows and 5
                // coupons add 2 rows; with 5 rows and 3 coupons the last 2 stay hidden from the
                // loop above.
                if (i >= CouponItems.Count)
                {
                    CouponItems.Add(Instantiate(CouponItemTemplate, CouponItemContent));
                }

                CouponItems[i].UpdateItem(couponInfos[i], null);
            }
        }
    }
}
