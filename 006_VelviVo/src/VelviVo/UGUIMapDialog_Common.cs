/*
 * Drives a general-purpose map bubble with a title, an action button and optional info and
 * wipe-out buttons, all filled from page parameters on each bring-in. OnBringIn reads each value
 * from Param with a default, then places the arrow and body in the requested direction. The action
 * button runs the supplied callback and then hides the bubble, and the info button runs its own
 * callback or falls back to a battle-info tip. Hiding is refused while the tutorial is at one
 * absorb step.
 */
using UnityEngine;
using UIBinding;
using System;
using Newtonsoft.Json;
namespace VelviVo
{
    public class UGUIMapDialog_Common : AbstractBubble
    {
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
            }
        }

        public string BtnTxt
        {
            get
            {
                return _privateBtnTxtProperty.GetValue();
            }

            set
            {
                _privateBtnTxtProperty.SetValue(value);
            }
        }

        public int BtnImageIndex
        {
            get
            {
                return _privateBtnImageIndexProperty.GetValue();
            }

            set
            {
                _privateBtnImageIndexProperty.SetValue(value);
            }
        }

        public bool CanWipeOut
        {
            get
            {
                return _privateCanWipeOutProperty.GetValue();
            }

            set
            {
                _privateCanWipeOutProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBtnTxtProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateBtnImageIndexProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<bool> _privateCanWipeOutProperty = new UIBinding.Property<bool>();

        /// <summary>
        /// Set from the "btnHandle" parameter on bring-in and cleared on dismiss and on destroy.
        /// </summary>
        private Action onTapBtnCallback;
        /// <summary>
        /// Set from the "tapInfo" parameter; when it is null, tapping info opens the default
        /// battle-info tip.
        /// </summary>
        private Action onTapInfoCallback;

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            onTapBtnCallback = null;
        }

        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            Title = Param.TryPopGet<string>("title", string.Empty);
            // The defaults are an empty title, the localized Attack label, image index 0, an
            // upward arrow and the wipe-out button hidden.
            BtnTxt = Param.TryPopGet("btnTxt", LanguageManager.GetValue("Attack"));
            BtnImageIndex = Param.TryPopGet("btnImageIndex", 0);
            onTapBtnCallback = Param.TryPopGet<Action>("btnHandle", null);
            _direction = Param.TryPopGet("direction", BubbleDirection.Up);
            CanWipeOut = Param.TryPopGet("canWipeOut", false);
            onTapInfoCallback = Param.TryPopGet<Action>("tapInfo", null);
            // Runs after _direction is set, so placement uses this bubble's requested direction.
            PlaceArrowAndBody();
        }

        public override void OnDestroy()
        {
            onTapBtnCallback = null;
            base.OnDestroy();
        }

        public void OnTapAttackBtn()
        {
            if (onTapBtnCallback != null)
            {
                onTapBtnCallback();
            }
            // Hides after the callback whether or not one was set, and this call still goes
            // through the tutorial check in Hide.
            Hide(true);
        }

        public void OnTapWipeOut()
        {
            // Forwards the whole parameter set to the wipe-out popup.
            PageMgr.ShowPopPage("PopPage_WipeOut", Param);
        }

        public void OnTapInfo()
        {
            if(onTapInfoCallback != null)
            {
                onTapInfoCallback();
            }
            else
            {
                // The fallback tip copies the current title and the building icon, icon, level,
                // target and tip strings from Param.
                PageMgr.ShowTipPage("PopPage_MapBattleInfo", PageParam.Hash("title", Title, "buildingIcon", Param.TryGet<string>("buildingIcon"), "icon", Param.TryGet<string>("icon"), "level", Param.TryGet<string>("level"), "targetStr", Param.TryGet<string>("targetStr"), "tipStr", Param.TryGet<string>("tipStr")));
            }
        }

        public override void Hide(bool eraseOnPathPoint = false)
        {
            // During the tutorial's Resource_2_1_Absorb step the bubble ignores hide requests and
            // stays open.
            if(Dravinix.MonoSingletonAC<Dravinix.TutorialMgr>.Inst.IsWork)
            {
                if(Dravinix.HangarGuider.Inst.Step == Dravinix.TutorialStep.Resource_2_1_Absorb)
                {
                    return;
                }
            }
            base.Hide(eraseOnPathPoint);
        }
    }
}
