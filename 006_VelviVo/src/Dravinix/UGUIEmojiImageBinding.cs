/*
 * Extends an image binding so that a resource id of the form BQ_<id> whose emoji has more than one
 * configured frame plays a looping animation. The animation repeatedly applies BQ_<id>_<frame>
 * through the base binding. Any other id, or a single-frame emoji, stops the running tween and
 * applies the id unchanged.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Dravinix {
    public class UGUIEmojiImageBinding : UGUIImageBinding {
        private Tweener _anim;
        private int _emojiFrame;
        
        protected override void ApplyNewValue(string resId) {
            string[] strArray = resId?.Split('_');
            if (strArray != null && (strArray[0] == "BQ")) {
                // Assumes a BQ id carries a numeric second segment. int.Parse throws if it is
                // missing or not a number.
                int emojiId = int.Parse(strArray[1]);
                _emojiFrame = CfgDataCollection.GetEmojiFrameData().GetEmojiCountById(emojiId);
                if (_emojiFrame > 1) {
                    SetAnimation(emojiId);
                }
                else {
                    KillAni();
                    base.ApplyNewValue(resId);
                }
            }
            else {
                KillAni();
                base.ApplyNewValue(resId);
            }

        }

        
        private void KillAni()
        {
            if (_anim != null && _anim.IsActive())
                _anim.Kill();
        }

        [InspectorButton(InspectorDiplayMode.Always, "")]
        void SetAnimation(int emojiId) {
            KillAni();
            // The tween drives an int from 1 to the frame count over 2.2 s after a 0.15 s delay.
            // SetUpdate(true) runs it on unscaled time, and SetLoops(-1) repeats it until KillAni
            // runs.
            _anim = DOTween.To(()=> 1, val => { base.ApplyNewValue($"BQ_{emojiId}_{val}"); }, _emojiFrame, 2.2f).
                SetDelay(0.15f).SetEase(Ease.Linear).SetUpdate(true).SetLoops(-1);
            _anim.Play();
        }
    }
}
