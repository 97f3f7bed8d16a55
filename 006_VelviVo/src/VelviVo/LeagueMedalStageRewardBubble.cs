/*
 * Reward bubble showing an icon name and an amount, both read from the page parameters on each
 * bring-in. They default to an empty string and 0.
 */
using DG.Tweening;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class LeagueMedalStageRewardBubble : AbstractBubble
    {
        protected readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon { get { return _privateIconProperty.GetValue(); } set { _privateIconProperty.SetValue(value); } }

        protected readonly UIBinding.IntProperty _privateAmtProperty = new UIBinding.IntProperty();
        public int Amt { get { return _privateAmtProperty.GetValue(); } set { _privateAmtProperty.SetValue(value); } }

        public override void OnBringIn()
        {
            base.OnBringIn();

            Icon = Param.TryPopGet("icon", string.Empty);
            Amt = Param.TryPopGet("amt", 0);
        }

        /// <summary>
        /// Empty override: this bubble does no arrow or body placement.
        /// </summary>
        public override void PlaceArrowAndBody()
        {

        }
    }
}
