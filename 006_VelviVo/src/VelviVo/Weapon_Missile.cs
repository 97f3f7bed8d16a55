/*
 * Page listing every missile as a bound item, tracking the active one and scrolling the horizontal
 * strip to it. Besides the refresh and switch-tween flow it shares with the other weapon pages,
 * OnBringIn reads an optional gratia entry from the page parameters. When that code is present and
 * found, it overrides which item any focus scroll targets. The first scroll is deferred to
 * OnFinishBringIn, and MoveTo lets a caller scroll to another missile code. IsMoveEnd reports
 * whether the latest scroll tween has completed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class Weapon_Missile : AbstractPage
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
        private List<string> missileList = new List<string>();
        private int activeIndex;
        /// <summary>
        /// Code taken from the gratia parameter, or empty. While non-empty and present in
        /// WeaponList, it wins over any index passed to DoFocus.
        /// </summary>
        private string weekendWeaponCode;
        private bool finishBringIn;
        private int switchTweenLeftNum;
        public bool IsMoveEnd { get; private set; } 
        #endregion

        #region life circle
        public override void OnCreate()
        {
            missileList = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Missile);
            count = missileList.Count;

            for (int i = 0; i < count; i++)
            {
                UGUIWeaponItemModel item = UIBinding.UIBindingHelper.GetItem<UGUIWeaponItemModel>(i, WeaponList);
                string code = missileList[i];
                item.BindWeapon(code);
            }
        }

        public override void OnBringIn()
        {
            object weapon;
            // A missing parameter gives an empty string, which disables the override. OnDismiss
            // clears Param, so a later showing sees the entry only if it is supplied again.
            weekendWeaponCode = Param.TryGetValue("gratia", out weapon) ? weapon.ToString() : string.Empty;
            StatusManager.Inst.CanPlaySwitchWeaponTween = true;
            Refresh();
            Messenger.AddListener("SwitchActiveWeapon", Refresh);
            Messenger.AddListener("MissileLeftAmountUpdate", Refresh);
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.AddListener("WeaponConfirmPageFinishDismiss", PlaySwitchTween);
            // Set last, so the initial Refresh records the active item without arming a tween.
            finishBringIn = true;
        }

        public override void OnFinishBringIn()
        {
            // The focus scroll waits until bring-in has finished and uses the index Refresh chose
            // in OnBringIn.
            FocusWeaponItem(activeIndex);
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
            Messenger.RemoveListener("MissileLeftAmountUpdate", Refresh);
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

                // Matches by NewWeaponCode when set, otherwise by IsActive. The last matching item
                // wins, and no match leaves activeIndex unchanged.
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
            // An armed tween that cannot play yet keeps switchTweenLeftNum at 1 and is played on
            // the WeaponConfirmPageFinishDismiss message.
            if (StatusManager.Exist() && StatusManager.Inst.CanPlaySwitchWeaponTween && switchTweenLeftNum > 0 && activeIndex < WeaponList.Count)
            {
                UGUIWeaponItemModel model = WeaponList.GetItem(activeIndex);
                DOTween.To(() => 0f, x =>
                {
                    model.IconScale = Vector3.one * x;
                }, 1f, switchDuration).SetEase(switchEase).SetAutoKill(true);

                switchTweenLeftNum = 0;
            }
        }

        Coroutine _co;
        private IEnumerator DoFocus(int idx)
        {
            yield return null;
            if (layout != null && layout.transform.childCount > 0)
            {
                float itemWidth = layout.transform.GetChild(0).GetComponent<RectTransform>().rect.size.x;
                int leftPadding = layout.padding.left;
                float spacing = layout.spacing;
                int index = idx;
                // The gratia code overrides idx when found. For example, with it at position 4,
                // both the first focus and any MoveTo scroll to item 4, while MoveTo still returns
                // the index it looked up.
                if (!string.IsNullOrEmpty(weekendWeaponCode))
                {
                    for (int i = 0, count = WeaponList.Count; i < count; i++)
                    {
                        if (WeaponList.GetItem(i).weaponCode == weekendWeaponCode)
                        {
                            index = i;
                            break;
                        }
                    }
                }

                RectTransform layoutTransform = layout.GetComponent<RectTransform>();
                // Aligns the item's left edge with the view, clamped to 0..(strip width minus view
                // width). For example, width 200, spacing 20, padding 10 and index 4 give 890.
                float endValue = Mathf.Clamp((itemWidth + spacing) * index + leftPadding, 0, layoutTransform.rect.width - GetComponent<RectTransform>().rect.width);
                layoutTransform.DOAnchorPosX(-endValue, moveDuration).OnComplete(() =>
                {
                    IsMoveEnd = true;
                });
            }
        }

        private void FocusWeaponItem(int index)
        {
            _co = StartCoroutine(DoFocus(index));
            // Written after the coroutine starts. The coroutine yields first, so the completion
            // callback always comes after this false.
            IsMoveEnd = false;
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
            RefreshDiscount();
            Refresh();
        }

        public int MoveTo(string weaponCode)
        {
            if (_co != null)
            {
                // Cancels only a focus still waiting for its frame; a running scroll tween
                // continues.
                StopCoroutine(_co);
                _co = null;
            }
            // An unknown code gives -1. Unless the gratia override applies, the offset for -1
            // clamps to 0 when padding is less than one item step.
            int index = missileList.IndexOf(weaponCode);
            FocusWeaponItem(index);
            return index;
        }
    }

}
