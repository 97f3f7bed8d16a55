/*
 * Holds the bindable values for one cell of the turntable board: reward icon, amount, board
 * position, received flag and the arrow rotation shown on empty cells. SpringFestAct_Turntable
 * fills these values and the inherited rewardItem, and tapping the cell shows that reward in an
 * upward bubble.
 */
using UnityEngine;
using Dravinix;
namespace VelviVo
{
    public class SpringFestActTurntableRewardItem : ActivityRewardModel
    {
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateAmountProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<Vector2> _privatePositionProperty = new UIBinding.Property<Vector2>();
        private readonly UIBinding.Property<bool> _privateIsReceivedProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<Vector3> _privateArrowRotationProperty = new UIBinding.Property<Vector3>();

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }

        public int Amount
        {
            get { return _privateAmountProperty.GetValue(); }
            set { _privateAmountProperty.SetValue(value, false); }
        }

        public Vector2 Position
        {
            get { return _privatePositionProperty.GetValue(); }
            set { _privatePositionProperty.SetValue(value, false); }
        }

        public bool IsReceived
        {
            get { return _privateIsReceivedProperty.GetValue(); }
            set { _privateIsReceivedProperty.SetValue(value, false); }
        }

        public Vector3 ArrowRotation
        {
            get { return _privateArrowRotationProperty.GetValue(); }
            set { _privateArrowRotationProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Uses rewardItem from ActivityRewardModel. The turntable page sets it only on cells that
        /// carry a reward, so a tap on an empty cell passes whatever the base class holds.
        /// </summary>
        private void ClickItem()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.Up);
        }
    }
}
