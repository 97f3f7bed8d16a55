/*
 * Bubble with an optional action button: OnBringIn reads the button flag, callback and image
 * number from Param, and OnTapExchange runs the callback and then hides the current bubble.
 */
using System;
using Dravinix;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class PartsBubble : GeneralBubble
    {
        private System.Action _action;
        public string ImgBg
        {
            get { return _privateImgBgProperty.GetValue(); }
            set { _privateImgBgProperty.SetValue(value, false); }
        }

        public string ImgArrow
        {
            get { return _privateImgArrowProperty.GetValue(); }
            set { _privateImgArrowProperty.SetValue(value, false); }
        }

        public bool ButtonActive
        {
            get { return _privateButtonActiveProperty.GetValue(); }
            set { _privateButtonActiveProperty.SetValue(value, false); }
        }

        public override void OnBringIn()
        {
            base.OnBringIn();

            // The defaults are no button, no action and image number 3, which give background
            // "bubble_3" and arrow "bubble_4"; the arrow always uses the next number.
            ButtonActive = Param.TryPopGet("buttonActive", false);
            _action = Param.TryPopGet<System.Action>("action", null);
            var imgBucketId = Param.TryPopGet<int>("imgId", 3);
            ImgBg = string.Format("bubble_{0}", imgBucketId);
            ImgArrow = string.Format("bubble_{0}", imgBucketId + 1);
        }

        public void OnTapExchange()
        {
            // A missing action is skipped, but the bubble still closes.
            _action?.Invoke();
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
        }

        private readonly Property<string> _privateImgBgProperty = new Property<string>();
        private readonly Property<string> _privateImgArrowProperty = new Property<string>();        
        private readonly BoolProperty _privateButtonActiveProperty = new BoolProperty();
    }
}
