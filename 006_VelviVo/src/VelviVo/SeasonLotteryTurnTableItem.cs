/*
 * One slot on the season lottery turntable, bound to a SeasonLotteryGoodsCfgItem. SetUp places it
 * at an anchor position, fills icon and amount, and resets its rotation to zero. KeepEuler is then
 * fed the turntable's Z angle so the item turns the opposite way by the same amount.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class SeasonLotteryTurnTableItem : ItemContext
    {
        public Vector2 AnchorPos
        { get => _privateAnchorPosProperty.GetValue(); 
          set => _privateAnchorPosProperty.SetValue(value, ignoreEvent: false); 
        }

        public Vector3 ItemEuler { get => _privateItemEulerProperty.GetValue(); set => _privateItemEulerProperty.SetValue(value, ignoreEvent: false); }

        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value, ignoreEvent: false); }

        public int Amt { get => _privateAmtProperty.GetValue(); set => _privateAmtProperty.SetValue(value, ignoreEvent: false); }

        public SeasonLotteryGoodsCfgItem CfgItem { get; private set; }

        public void SetUp(SeasonLotteryGoodsCfgItem cfgItem, Vector2 anchorPos)
        {
            CfgItem = cfgItem;
            AnchorPos = anchorPos;
            KeepEuler(0);
            Icon = UIDataUtils.GetRewardIcon(cfgItem.rewardItem);
            Amt = cfgItem.rewardItem.amount;
        }

        /// <summary>
        /// Reused buffer; only z is ever written, so x and y stay 0.
        /// </summary>
        private Vector3 tmpEuler;
        public void KeepEuler(float turnTableEulerZ)
        {
            // A table at 30 degrees gives the item -30, cancelling the table's turn when the item
            // sits inside it.
            tmpEuler.z = -turnTableEulerZ;
            ItemEuler = tmpEuler;
        }

        private readonly Property<Vector2> _privateAnchorPosProperty = new Property<Vector2>();
        private readonly Property<Vector3> _privateItemEulerProperty = new Property<Vector3>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly IntProperty _privateAmtProperty = new IntProperty();
    }
}
