/*
 * Shows a bubble dialog for a map resource building. When brought in, it pops the building and
 * bubble direction from its parameters, fills the bound title and icon, and starts a check of the
 * building's stored amount that repeats every second. That check keeps the icon fully opaque while
 * resources are waiting and runs a looping alpha fade otherwise. Tap handlers collect the
 * resources or hide the bubble and open an info page. Dismissal lifts the finger block and stops
 * the check.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class UGUIMapDialog_Resource : AbstractBubble
    {
        [HideInInspector]
        public UGUIMapBuilding_Resource buildingItem;

        public Image icon;
        /// <summary>
        /// Looping fade started by DetectResourceAmount; kept so later checks can tell whether it
        /// is still playing and can kill it.
        /// </summary>
        private Tween iconTween;

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return this._privateTitleProperty.GetValue(); }
            set { this._privateTitleProperty.SetValue(value); }
        }

        private readonly Property<string> _privateBtnTxtProperty = new Property<string>();
        public string BtnTxt
        {
            get { return this._privateBtnTxtProperty.GetValue(); }
            set { this._privateBtnTxtProperty.SetValue(value); }
        }

        private readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get { return this._privateIconProperty.GetValue(); }
            set { this._privateIconProperty.SetValue(value); }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // TryPopGet reads and removes each entry. Without a "building" entry the title and
            // icon keep their previous values, and each later check returns early.
            buildingItem = Param.TryPopGet<UGUIMapBuilding_Resource>("building", null);
            _direction = Param.TryPopGet("direction", BubbleDirection.down);

            if (buildingItem != null)
            {
                Title = LocalizeUtils.GetResourceBaseName(buildingItem.BuildingData.PosId);
                Icon = UIDataUtils.GetCostSprite(buildingItem.ResourceType);
            }

            // Paired with IgnoreFinger(false) in OnDismiss, so finger input on the map stays
            // ignored for as long as the bubble is open.
            UGUIMapController.IgnoreFinger(true);

            // Clears any earlier schedule so that bringing the bubble in again does not stack a
            // second repeating check. A delay of 0 runs the first check at once, then once every
            // second.
            CancelInvoke();
            InvokeRepeating(nameof(DetectResourceAmount), 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            UGUIMapController.IgnoreFinger(false);

            CancelInvoke();

            base.OnDismiss(destroyed);
        }

        public void OnTapCollect()
        {
            if (buildingItem != null)
            {
                // CollectAll runs only when TryCollectRes reports success.
                if (buildingItem.TryCollectRes())
                {
                    buildingItem.CollectAll();
                }
            }
        }

        public void OnTapInfo()
        {
            // The bubble hides before the tip page opens; the page receives the building's data
            // under the "BuildingData" key.
            Hide();

            PageMgr.ShowTipPage("PopPage_MapResource", PageParam.Hash(
                                                                    new object[] {
                                                                        "BuildingData",
                                                                        buildingItem.BuildingData
                                                                    }
                                                                    ));
        }

        private void DetectResourceAmount()
        {
            float tmpAlpha;
            Color color;

            if (buildingItem == null)
            {
                return;
            }

            if (icon == null)
            {
                return;
            }

            // With an amount above zero, the fade is stopped without completing it and alpha is
            // pinned to 1, so the icon stays steady.
            if (buildingItem.GetCurrentResourceAmount() > 0)
            {
                if (IsIconTweening())
                {
                    iconTween.Kill(false);
                }

                Color c = icon.color;
                c.a = 1;
                icon.color = c;
            }
            else
            {
                // With no amount, a fade starts only if none is playing, since this check runs
                // every second. The tween drives alpha from 0 to 1 over one second and yoyo-loops
                // forever, keeping the RGB captured when it starts.
                if (!IsIconTweening())
                {
                    tmpAlpha = 0;
                    color = icon.color;
                    iconTween = DOTween.To(() => tmpAlpha, x =>
                    {
                        tmpAlpha = x;
                        color.a = tmpAlpha;
                        icon.color = color;
                    }, 1, 1).SetLoops(-1, LoopType.Yoyo);
                }
            }
        }

        /// <summary>
        /// True only when the tween exists, is still alive and is not paused; a killed or paused
        /// tween counts as not tweening.
        /// </summary>
        private bool IsIconTweening()
        {
            if (iconTween != null &&
                iconTween.IsActive() &&
                iconTween.IsPlaying())
            {
                return true;
            }

            return false;
        }
    }
}
