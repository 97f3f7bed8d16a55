/*
 * Describes one tappable dot in an indexed row. Idx is its position, and OnTapPageIdx passes that
 * number to the handler assigned to TapPageIdxEvt; the null-conditional call does nothing when no
 * handler is set. Selected, Col and Scale are bindable properties, and the static sizes and
 * colours are ready-made values that can be given to Scale and Col.
 */
using System;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    
    public class IdxDotModel : ItemContext
    {
        public static readonly Vector3 DotSize = Vector3.one;
        /// <summary>
        /// DotChoseSize is 1.5 times DotSize on every axis, so a dot given this scale grows by
        /// half.
        /// </summary>
        public static readonly Vector3 DotChoseSize = new Vector3(1.5f, 1.5f, 1.5f);
        /// <summary>
        /// Each colour multiplies its hex channel bytes by UIDataUtils.CX and sets alpha directly.
        /// BLUE and BLUE_BUY share the same channels and differ only in alpha, 0.32 against 0.67.
        /// </summary>
        public static readonly Color BLUE = new Color(0xFF * UIDataUtils.CX, 0xFF * UIDataUtils.CX, 0xFF * UIDataUtils.CX, 0.32f);
        public static readonly Color BLUE_BUY = new Color(0xFF * UIDataUtils.CX, 0xFF * UIDataUtils.CX, 0xFF * UIDataUtils.CX, 0.67f);
        public static readonly Color Purple = new Color(0xC5 * UIDataUtils.CX, 0x58 * UIDataUtils.CX, 0xFF * UIDataUtils.CX, 0.78f);
        public static readonly Color YELLOW = new Color(0xFF * UIDataUtils.CX, 0xC5 * UIDataUtils.CX, 0x02 * UIDataUtils.CX, 1f);
        public static readonly Color GRAY = new Color(0xAA * UIDataUtils.CX, 0xB4 * UIDataUtils.CX, 0xB4 * UIDataUtils.CX, 1f);

        private readonly BoolProperty _privateSelectedProperty = new BoolProperty();
        private readonly ColorProperty _privateColProperty = new ColorProperty();
        private readonly Vector3Property _privateScaleProperty = new Vector3Property();
        public int Idx;

        public Action<int> TapPageIdxEvt;

        public bool Selected
        {
            get { return _privateSelectedProperty.GetValue(); }
            set { _privateSelectedProperty.SetValue(value, false); }
        }

        public Color Col
        {
            get { return _privateColProperty.GetValue(); }
            set { _privateColProperty.SetValue(value, false); }
        }
        
        public Vector3 Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value, false); }
        }

        public void OnTapPageIdx()
        {
            TapPageIdxEvt?.Invoke(Idx);
        }
    }
}
