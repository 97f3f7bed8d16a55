/*
 * Represents one reward chest whose grade is shown as Score and whose reward is held as a string.
 * Refresh maps the chest's profile state to an icon, a received flag, a claimable flag and a mark
 * key. Click claims the chest by grade when it is Activated, and otherwise shows a bubble with the
 * reward. SetUp stores the pair and index and then calls Refresh, and Refresh can be called again
 * on its own to update the chest.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix;
namespace VelviVo
{
    public class ChallengeRewardItem : ItemContext
    {
        /// <summary>
        /// Key of the reward pair; shown as Score and used as the claim key.
        /// </summary>
        private int grade;

        private string rwd;

        private RewardTaskState _state;

        /// <summary>
        /// Position passed to SetUp, used only to pick the chest sprite number.
        /// </summary>
        private int idx;

        private readonly Property<string> _privateIconProperty = new Property<string>();

        public string Icon
        {
            get
            {
                return this._privateIconProperty.GetValue();
            }
            set
            {
                this._privateIconProperty.SetValue(value, false);
            }
        }
        private readonly Property<int> _privateScoreProperty = new Property<int>();

        public int Score
        {
            get
            {
                return this._privateScoreProperty.GetValue();
            }
            set
            {
                this._privateScoreProperty.SetValue(value, false);
            }
        }
        private readonly Property<bool> _privateReceivedProperty = new Property<bool>();

        public bool Received
        {
            get
            {
                return this._privateReceivedProperty.GetValue();
            }
            set
            {
                this._privateReceivedProperty.SetValue(value, false);
            }
        }
        private readonly Property<bool> _privateCanReceiveProperty = new Property<bool>();

        public bool CanReceive
        {
            get
            {
                return this._privateCanReceiveProperty.GetValue();
            }
            set
            {
                this._privateCanReceiveProperty.SetValue(value, false);
            }
        }
        private readonly Property<int> _privateMarkKeyProperty = new Property<int>();

        public int MarkKey
        {
            get
            {
                return this._privateMarkKeyProperty.GetValue();
            }
            set
            {
                this._privateMarkKeyProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Claims only in the Activated state. Every other state, including Received, opens the
        /// "ChestBubble" with the reward string.
        /// </summary>
        public override void Click()
        {
            if (this._state == RewardTaskState.Activated)
            {
                ProfileMgr.ChallengeMissionProfile.ReceivePersonReward(grade);
            }
            else
            {
                MonoSingletonAC<BubbleManager>.Inst.Show("ChestBubble", BubbleDirection.Left, PageParam.Hash(new object[] { "rwd", rwd }));
            }
        }

        public void SetUp(KeyValuePair<int, string> item, int index, ChallengeMissionCfgItem challengeMissionCfgItem)
        {
            idx = index;
            grade = item.Key;
            rwd = item.Value;
            Score = grade;
            Refresh(challengeMissionCfgItem);
        }

        public void Refresh(ChallengeMissionCfgItem challengeMissionCfgItem)
        {
            // This local idx is the grade's position in _personRwdIndex, or -1 when the grade is
            // absent, and it shadows the field. The sprite names below use the field through
            // this.idx.
            int idx = challengeMissionCfgItem._personRwdIndex.FindIndex((int x) => x == grade);
            _state = ProfileMgr.ChallengeMissionProfile.GetBoxState(grade, idx);
            this.Received = (this._state == RewardTaskState.Received);
            // Any state other than these three leaves Icon as it was.
            switch (this._state)
            {
                case RewardTaskState.Activating:
                    Icon = string.Format("BorntoFly_Chest_{0}", this.idx);
                    break;
                case RewardTaskState.Received:
                    Icon = string.Format("BorntoFly_Chest_{0}_Received", this.idx);
                    break;
                case RewardTaskState.Activated:
                    Icon = string.Format("BorntoFly_Chest_{0}_Activated", this.idx);
                    break;
            }

            this.CanReceive = (this._state == RewardTaskState.Activated);
            // The mark key is 1 only when the chest is claimable, otherwise 0.
            this.MarkKey = ((this._state == RewardTaskState.Activated) ? 1 : 0);
        }
    }
}
