/*
 * Models one login-reward row. It adds a bindable Title and IsLast flag to ActivityRewardModel and
 * overrides Click: in State 1 it sends a blocked receive request for PositionIndex and, on
 * success, shows rewardItem and logs analytics, while any other state falls back to the base
 * click.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class EggPlaneLoginItem : ActivityRewardModel
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public string Title
        {
            get
            {
                return this._privateTitleProperty.GetValue();
            }

            set
            {
                this._privateTitleProperty.SetValue(value);
            }
        }


        private readonly BoolProperty _privateIsLastProperty = new BoolProperty();

        public bool IsLast
        {
            get
            {
                return this._privateIsLastProperty.GetValue();
            }

            set
            {
                this._privateIsLastProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Only State 1 sends the receive request. On success it shows the reward and records
        /// PositionIndex with analytics.
        /// </summary>
        public override void Click()
        {
            if (State == 1)
            {
                Client.BlockedRequest("EggPlaneLogic:ReceiveLogin", PositionIndex).OnRequestSuccess(_ =>
                {
                    PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem> { rewardItem });
                    GA.GameAnalysis.GA_EggPlane_Login(PositionIndex);
                });
            }
            else
            {
                base.Click();
            }
        }
    }
}
