/*
 * Page listing every bomb weapon as a bound item and tracking which one is active. OnCreate binds
 * one item per configured bomb code. OnBringIn refreshes and subscribes to four messages, and
 * OnDismiss removes exactly those subscriptions. Refresh finds the active item and arms a one-shot
 * icon pop when the active index changes after bring-in. PlaySwitchTween plays that pop once the
 * shared status flag allows, either at once or when the confirm page finishes dismissing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dravinix;

namespace VelviVo
{
    public class Weapon_Bomb : AbstractPage
    {
        #region varaible
        [Header("动画参数")]
        public float moveDuration = 0.5f;
        public float switchDuration = 0.85f;
        public AnimationCurve switchEase = AnimationCurve.Linear(0, 0, 1, 1);

        public HorizontalLayoutGroup layout;

        private readonly UIBinding.Collection<UGUIWeaponItemModel> _privateWeaponList = new UIBinding.Collection<UGUIWeaponItemModel>();
        public UIBinding.Collection<UGUIWeaponItemModel> WeaponList { get { return _privateWeaponList; } }

        private int count = 0;
        private List<string> bombList = new List<string>();
        /// <summary>
        /// Index in WeaponList of the item treated as active. It keeps its old value when no item
        /// matches.
        /// </summary>
        private int activeIndex;
        /// <summary>
        /// True from the end of OnBringIn until OnDismiss. While false, a change of active index
        /// does not arm the tween.
        /// </summary>
        private bool finishBringIn;
        private int switchTweenLeftNum;
        #endregion

        #region life circle
        public override void OnCreate()
        {
            bombList = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Bomb);
            count = bombList.Count;

            for (int i = 0; i < count; i++)
            {
                UGUIWeaponItemModel item = UIBinding.UIBindingHelper.GetItem<UGUIWeaponItemModel>(i, WeaponList);
                string code = bombList[i];
                item.BindWeapon(code);
            }
        }

        public override void OnBringIn()
        {
            StatusManager.Inst.CanPlaySwitchWeaponTween = true;
            Refresh();
            Messenger.AddListener("SwitchActiveWeapon", Refresh);
            Messenger.AddListener("BombLeftAmountUpdate", Refresh);
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.AddListener("WeaponConfirmPageFinishDismiss", PlaySwitchTween);
            // Set last, so the Refresh above only records the starting active item without arming
            // a tween.
            finishBringIn = true;
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
        }

        #endregion
        public override void OnDismiss(bool destroyed)
        {
            Param.Clear();
            if (StatusManager.Exist())
            {
                StatusManager.Inst.CanPlaySwitchWeaponTween = false;
            }
            finishBringIn = false;
            Messenger.RemoveListener("SwitchActiveWeapon", Refresh);
            Messenger.RemoveListener("BombLeftAmountUpdate", Refresh);
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.RemoveListener("WeaponConfirmPageFinishDismiss", PlaySwitchTween);
            base.OnDismiss(destroyed);
        }
        #region 业务逻辑函数

        private void Refresh()
        {
            string tmpCode = MainPage.NewWeaponCode;
            for (int i = 0; i < WeaponList.Count; i++)
            {
                UGUIWeaponItemModel model = WeaponList.GetItem(i);
                model.RefreshDynamic();

                // NewWeaponCode, when set, decides the active item by code; otherwise each item's
                // own IsActive flag does. If several items match, the last one wins.
                if ((tmpCode == null && model.IsActive)
                    || (tmpCode != null && model.weaponCode == tmpCode))
                {
                    if (finishBringIn && activeIndex != i)
                    {
                        switchTweenLeftNum = 1;
                    }
                    activeIndex = i;
                }
            }
            PlaySwitchTween();
        }

        private void PlaySwitchTween()
        {
            // A pending tween waits here while the status flag is off. The counter stays 1, so the
            // WeaponConfirmPageFinishDismiss message plays it later.
            if (StatusManager.Exist() && StatusManager.Inst.CanPlaySwitchWeaponTween && switchTweenLeftNum > 0 && activeIndex < WeaponList.Count)
            {
                UGUIWeaponItemModel model = WeaponList.GetItem(activeIndex);
                // Scales the active icon from 0 up to full size over switchDuration, following
                // switchEase.
                DOTween.To(() => 0f, x =>
                {
                    model.IconScale = Vector3.one * x;
                }, 1f, switchDuration).SetEase(switchEase).SetAutoKill(true);

                switchTweenLeftNum = 0;
            }
        }

        private IEnumerator FocusActiveWeaponItem()
        {
            // Waits one frame so the layout has sized its children before their widths are read.
            yield return null;
            if (layout != null && layout.transform.childCount > 0)
            {
                float itemWidth = layout.transform.GetChild(0).GetComponent<RectTransform>().rect.size.x;
                int leftPadding = layout.padding.left;
                float spacing = layout.spacing;
                int index = activeIndex;
                RectTransform layoutTransform = layout.GetComponent<RectTransform>();
                // The offset puts the item's left edge at the view's left, clamped so the strip
                // never scrolls past its end. Example: width 200, spacing 20, padding 10 and index
                // 3 give 670; with a 1000-wide strip in a 500-wide view it clamps to 500.
                float endValue = Mathf.Clamp((itemWidth + spacing) * index + leftPadding, 0, layoutTransform.rect.width - GetComponent<RectTransform>().rect.width);
                layoutTransform.DOAnchorPosX(-endValue, moveDuration);
            }
        }

        private void RefreshDiscount()
        {
            for (int i = 0; i < WeaponList.Count; i++)
            {
                WeaponList.GetItem(i).RefreshDiscountInfo();
            }
        }
        #endregion

        private void OnUserProfileUpdate()
        {
            // Discount info is refreshed before Refresh re-reads each item's dynamic state.
            RefreshDiscount();
            Refresh();
        }
    }
}
