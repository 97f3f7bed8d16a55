/*
 * Login reward cell that adds a title and a last-day flag to ActivityRewardModel. When the cell is
 * ready to collect, it sends the claim for its PositionIndex instead of running the base click.
 */
using UnityEngine;
using Dravinix;
namespace VelviVo
{
    public class SpringFestActLoginItem : ActivityRewardModel
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsLastProperty = new UIBinding.BoolProperty();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        public bool IsLast
        {
            get { return _privateIsLastProperty.GetValue(); }
            set { _privateIsLastProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Only the ReadyToReceive state is handled here, and analytics fire only after the server
        /// accepts. Every other state falls through to base.Click.
        /// </summary>
        public override void Click()
        {
            if(State == (int)SpringFestActFireworkState.ReadyToReceive)
            {
                Client.BlockedRequest("SpringFestActLogic:ReceiveLoginReward", this.PositionIndex).OnRequestSuccess(result =>
                {
                    GA.GameAnalysis.GA_SpringFest_Login(this.PositionIndex);
                });
                return;
            }
            base.Click();
        }
    }
}
