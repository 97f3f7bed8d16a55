/*
 * Represents one rank row with its sprite, text, gold amount, emoji reward and ZSNum. Its bound
 * values are only stored here, and the three tap handlers open info bubbles. The emoji handler
 * passes rewardItem to ActivityManager's reward bubble. The diamond and gold handlers open a
 * "GeneralBubble" with a localized title and message.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ChallengeTeamRewardItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Must be assigned before OnTapEmojiInfo runs, because that handler passes it straight to
        /// the reward bubble.
        /// </summary>
        public RewardContentItem rewardItem;

        private readonly Property<string> _privateRankSpriteProperty = new Property<string>();

        public string RankSprite
        {
            get
            {
                return this._privateRankSpriteProperty.GetValue();
            }
            set
            {
                this._privateRankSpriteProperty.SetValue(value, false);
            }
        }

        private readonly IntProperty _privateRankProperty = new IntProperty();

        public int Rank
        {
            get
            {
                return this._privateRankProperty.GetValue();
            }
            set
            {
                this._privateRankProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateRankTextProperty = new Property<string>();

        public string RankText
        {
            get
            {
                return this._privateRankTextProperty.GetValue();
            }
            set
            {
                this._privateRankTextProperty.SetValue(value, false);
            }
        }

        private readonly IntProperty _privateGoldNumProperty = new IntProperty();

        public int GoldNum
        {
            get
            {
                return this._privateGoldNumProperty.GetValue();
            }
            set
            {
                this._privateGoldNumProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateEmojiIconProperty = new Property<string>();

        public string EmojiIcon
        {
            get
            {
                return this._privateEmojiIconProperty.GetValue();
            }
            set
            {
                this._privateEmojiIconProperty.SetValue(value, false);
            }
        }

        private readonly Property<int> _privateEmojiNumProperty = new Property<int>();

        public int EmojiNum
        {
            get
            {
                return this._privateEmojiNumProperty.GetValue();
            }
            set
            {
                this._privateEmojiNumProperty.SetValue(value, false);
            }
        }

        private readonly Property<int> _privateZSNumProperty = new Property<int>();

        public int ZSNum
        {
            get
            {
                return this._privateZSNumProperty.GetValue();
            }
            set
            {
                this._privateZSNumProperty.SetValue(value, false);
            }
        }


        public void OnTapEmojiInfo()
        {
            // Opens the bubble pointing down, with zero for both of the last two arguments.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.Down, 0.0, 0f);
        }

        public void OnTapDiamondInfo()
        {
            // The bubble parameters are a flat key/value list, "title" then "msg", each followed
            // by its localized text, and the bubble opens toward the right and down.
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.RightDown, PageParam.Hash(new object[]
            {
                "title",
                LanguageManager.GetValue("Diamond"),
                "msg",
                LanguageManager.GetValue("TapTipDiamond")
            }));
        }

        /// <summary>
        /// Uses the same bubble and layout as OnTapDiamondInfo, with the gold text keys instead.
        /// </summary>
        public void OnGoldInfo()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.RightDown, PageParam.Hash(new object[]
            {
                "title",
                LanguageManager.GetValue("Gold"),
                "msg",
                LanguageManager.GetValue("TapTipGold")
            }));
        }
    }
}
