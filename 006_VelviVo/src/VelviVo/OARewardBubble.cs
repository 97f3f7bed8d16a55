/*
 * Shows a small reward bubble whose text comes from a newline-separated "content" parameter and
 * hides itself once a set time has passed since the given show time.
 */
using System;
using Dravinix;
using UIBinding;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace VelviVo
{
    public class OARewardBubble : AbstractBubble
    {
        private string content;
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        private readonly Property<string> _privateOwnProperty = new Property<string>();
        public string Own
        {
            get { return _privateOwnProperty.GetValue(); }
            set { _privateOwnProperty.SetValue(value); }
        }
        private readonly Property<string> _privateTipProperty = new Property<string>();
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        private double _showTime;
        private float _hideGap;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            content = Param.TryPopGet("content", string.Empty);
            _showTime = Param.GetDouble("showTime", 0d);
            _hideGap = Param.GetFloat("hideGap", 0f);
            if (!string.IsNullOrEmpty(content))
            {
                // Lines map in order to Title, Tip and Own, and missing lines become empty.
                // Example: "A\nB" gives Title A, Tip B and an empty Own. With empty content the
                // earlier texts stay.
                string[] words = content.Split('\n');
                Title = words[0];
                Tip = words.Length > 1 ? words[1] : string.Empty;
                Own = words.Length > 2 ? words[2] : string.Empty;
            }
        }

        void Update()
        {
            // A showTime of 0 turns off auto-hide. Otherwise the bubble hides as soon as the
            // trusted client Unix time is at least hideGap past showTime, which is checked every
            // frame.
            if (_showTime != 0 && TimeManager.Inst.ClientTrustyNowTimeUnix - _showTime >= _hideGap)
            {
                Hide(true);
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Clears the parameters so the next bring-in starts from the defaults.
            Param.Clear();
        }
    }
}
