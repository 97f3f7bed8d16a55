/*
 * Page listing every cannon as a bound item, tracking the active one and scrolling the horizontal
 * strip to a chosen item. It follows the same refresh and switch-tween flow as the bomb page.
 * OnBringIn also starts a scroll to the active item right after Refresh, and MoveTo lets a caller
 * scroll to any cannon code. IsMoveEnd goes false when a scroll is requested and true when its
 * tween completes, so callers can poll it to know the strip has settled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dravinix;

namespace VelviVo
{
    public class Weapon_Cannon : AbstractPage
    {
        #region varaible
        [Header("动画参数")]
        public float moveDuration = 0.5f;
        public float switchDuration = 0.85f;
        public AnimationCurve switchEase = AnimationCurve.Linear(0, 0, 1, 1);

        public HorizontalLayoutGroup layout;

        private int _count;
        private List<string> _cannonList = new List<string>();
        private int _activeIndex;
        private bool _finishBringIn;
        private int _switchTweenLeftNum;

        private readonly UIBinding.Collection<UGUIWeaponItemModel> _privateWeaponList = new UIBinding.Collection<UGUIWeaponItemModel>();
        public UIBinding.Collection<UGUIWeaponItemModel> WeaponList { get { return _privateWeaponList; } }

        /// <summary>
        /// Stays false if the layout is missing or has no children, because no tween then runs to
        /// set it.
        /// </summary>
        public bool IsMoveEnd { get; private set; } 
        #endregion

        #region life circle
        public override void OnCreate()
        {
            _cannonList = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Cannon);
            _count = _cannonList.Count;

            for (int i = 0; i < _count; i++)
            {
                UGUIWeaponItemModel item = UIBinding.UIBindingHelper.GetItem<UGUIWeaponItemModel>(i, WeaponList);
                string code = _cannonList[i];
                item.BindWeapon(code);
            }
        }

        public override void OnBringIn()
        {
            if (StatusManager.Exist())
            {
                StatusManager.Inst.CanPlaySwitchWeaponTween = true;
            }
            Refresh();
            // Uses the active index Refresh just set. The scroll itself starts a frame later
            // inside DoFocus.
            FocusWeaponItem(_activeIndex);
            Messenger.AddListener("SwitchActiveWeapon", Refresh);
            Messenger.AddListener("CannonLeftAmountUpdate", Refresh);
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.AddListener("WeaponConfirmPageFinishDismiss", PlaySwitchTween);
            _finishBringIn = true;
        }
        #endregion
        public override void OnDismiss(bool destroyed)
        {
            if (StatusManager.Exist())
            {
                StatusManager.Inst.CanPlaySwitchWeaponTween = false;
            }
            _finishBringIn = false;
            Messenger.RemoveListener("SwitchActiveWeapon", Refresh);
            Messenger.RemoveListener("CannonLeftAmountUpdate", Refresh);
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.RemoveListener("WeaponConfirmPageFinishDismiss", PlaySwitchTween);
            base.OnDismiss(destroyed);
        }
        #region 业务逻辑函数

        void Refresh()
        {
            var tmpCode = MainPage.NewWeaponCode;
            for (int i = 0; i < WeaponList.Count; i++)
            {
                var model = WeaponList.GetItem(i);
                model.RefreshDynamic();

                // The active item is matched by NewWeaponCode when set, otherwise by its IsActive
                // flag. With no match, _activeIndex keeps its old value.
                if ((tmpCode == null && model.IsActive)
                    || (tmpCode != null && model.weaponCode == tmpCode))
                {
                    if (_finishBringIn && _activeIndex != i)
                    {
                        _switchTweenLeftNum = 1;
                    }
                    _activeIndex = i;
                }
            }
            PlaySwitchTween();
        }

        private void PlaySwitchTween()
        {
            // An armed tween waits while the flag is off and is played later by the
            // WeaponConfirmPageFinishDismiss message.
            if (StatusManager.Inst.CanPlaySwitchWeaponTween && _switchTweenLeftNum > 0 && _activeIndex < WeaponList.Count)
            {
                var model = WeaponList.GetItem(_activeIndex);
                DOTween.To(() => 0f, x =>
                {
                    model.IconScale = Vector3.one * x;
                }, 1f, switchDuration).SetEase(switchEase).SetAutoKill(true);

                _switchTweenLeftNum = 0;
            }
        }

        /// <summary>
        /// Handle of the latest focus coroutine, so MoveTo can cancel one that has not yet started
        /// its tween.
        /// </summary>
        Coroutine _co;
        private IEnumerator DoFocus(int idx)
        {
            yield return null;
            if (layout != null && layout.transform.childCount > 0)
            {
                float itemWidth = layout.transform.GetChild(0).GetComponent<RectTransform>().rect.size.x;
                int leftPadding = layout.padding.left;
                float spacing = layout.spacing;
                RectTransform layoutTransform = layout.GetComponent<RectTransform>();
                // The offset lines the item's left edge up with the view, clamped to the
                // scrollable range. For example, width 200, spacing 20, padding 10 and idx 2 give
                // 450.
                float endValue = Mathf.Clamp((itemWidth + spacing) * idx + leftPadding, 0, layoutTransform.rect.width - GetComponent<RectTransform>().rect.width);
                layoutTransform.DOAnchorPosX(-endValue, moveDuration).OnComplete(() =>
                {
                    IsMoveEnd = true;
                });
            }
        }

        private void FocusWeaponItem(int index)
        {
            _co = StartCoroutine(DoFocus(index));
            // Set after StartCoroutine. The coroutine yields before doing anything, so its
            // completion callback cannot run before this false is written.
            IsMoveEnd = false;
        }

        void  RefreshDiscount()
        {
            for (int i = 0; i < WeaponList.Count; i++)
            {
                WeaponList.GetItem(i).RefreshDiscountInfo();
            }
        }
        #endregion

        private void OnUserProfileUpdate()
        {
            RefreshDiscount();
            Refresh();
        }

        public int MoveTo(string weaponCode)
        {
            if (_co != null)
            {
                // Only stops a coroutine still waiting for its frame; a scroll tween already
                // running is not killed here.
                StopCoroutine(_co);
                _co = null;
            }
            // An unknown code gives -1, which is returned to the caller. Its offset, leftPadding
            // minus (itemWidth+spacing), clamps to 0 when padding is smaller than one step, so the
            // strip scrolls to the start.
            int index = _cannonList.IndexOf(weaponCode);
            FocusWeaponItem(index);
            return index;
        }
    }
}
