/*
 * Carries one marker line on a progress bar. MainMedalLadderContext.RefreshLines fills it in: Icon
 * is set to "Mask", AnchorPos to the node's x offset along the bar with y at 0, and LineSize to
 * the inspector's lineSize, which defaults to 1 by 16.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    public class ProgressDisperseLineContext : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Vector2Property _privateAnchorPosProperty = new Vector2Property();
        private readonly Vector2Property _privateLineSizeProperty = new Vector2Property();

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }
        
        public Vector2 AnchorPos
        {
            get { return _privateAnchorPosProperty.GetValue(); }
            set { _privateAnchorPosProperty.SetValue(value, false); }
        }
        
        public Vector2 LineSize
        {
            get { return _privateLineSizeProperty.GetValue(); }
            set { _privateLineSizeProperty.SetValue(value, false); }
        }
    }
}
