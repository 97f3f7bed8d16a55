/*
 * Holds the display state of one avatar slot as an ItemContext. Each display value lives in a
 * Property<T> behind a plain get/set pair. PlayerId is the exception: it is a normal field, and
 * setting it recomputes IsMine against the current user's id. SetModelInfo fills the name, avatar
 * sprite and result flags in one call. SetReviewBattleId records a group and works out three
 * battle ids ending at that group's BattleId. OnTapAvatar opens a rank bubble for any player other
 * than the current user.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
	public class ChampionsLeagueAvatarItem : ItemContext
	{
		/// <summary>
		/// Every value below follows the same pattern: a readonly Property&lt;T&gt; reached only
		/// through the wrapper's GetValue and SetValue, so writes to the C# property always go
		/// through SetValue.
		/// </summary>
		private readonly Property<Vector3> _privatePositionProperty = new Property<Vector3>();
        public Vector3 Position
		{
            get
            {
				return _privatePositionProperty.GetValue();
            }
			set
			{
				_privatePositionProperty.SetValue(value);
			}
		}
		
		private readonly Property<string> _privateAvatarProperty = new Property<string>();
        public string Avatar
		{
            get
            {
				return _privateAvatarProperty.GetValue();
            }
			set
			{
				_privateAvatarProperty.SetValue(value);
			}
		}
		
		private readonly Property<string> _privateNameProperty = new Property<string>();
        public string Name
		{
            get
            {
				return _privateNameProperty.GetValue();
            }
			set
			{
				_privateNameProperty.SetValue(value);
			}
		}
		
		private readonly Property<bool> _privateEmptyProperty = new Property<bool>();
        public bool Empty
		{
            get
            {
				return _privateEmptyProperty.GetValue();
            }
			set
			{
				_privateEmptyProperty.SetValue(value);
			}
		}
		
		private readonly Property<string> _privateEmptyTextProperty = new Property<string>();
        public string EmptyText
		{
            get
            {
				return _privateEmptyTextProperty.GetValue();
            }
			set
			{
				_privateEmptyTextProperty.SetValue(value);
			}
		}
		
		private readonly Property<int> _privateLineIndexProperty = new Property<int>();
        public int LineIndex
		{
            get
            {
				return _privateLineIndexProperty.GetValue();
            }
			set
			{
				_privateLineIndexProperty.SetValue(value);
			}
		}
		
		private readonly Property<bool> _privateCanReviewProperty = new Property<bool>();
        public bool CanReview
		{
            get
            {
				return _privateCanReviewProperty.GetValue();
            }
			set
			{
				_privateCanReviewProperty.SetValue(value);
			}
		}
		
		private readonly Property<string> _privateRankAvatarProperty = new Property<string>();
        public string RankAvatar
		{
            get
            {
				return _privateRankAvatarProperty.GetValue();
            }
			set
			{
				_privateRankAvatarProperty.SetValue(value);
			}
		}
		
		private readonly Property<string> _privateGroupRankProperty = new Property<string>();
        public string GroupRank
		{
            get
            {
				return _privateGroupRankProperty.GetValue();
            }
			set
			{
				_privateGroupRankProperty.SetValue(value);
			}
		}
		
		private readonly Property<bool> _privateGiveUpProperty = new Property<bool>();
        public bool GiveUp
		{
            get
            {
				return _privateGiveUpProperty.GetValue();
            }
			set
			{
				_privateGiveUpProperty.SetValue(value);
			}
		}
		
		private readonly Property<bool> _privateIsMineProperty = new Property<bool>();
        public bool IsMine
		{
            get
            {
				return _privateIsMineProperty.GetValue();
            }
			set
			{
				_privateIsMineProperty.SetValue(value);
			}
		}
		
		private readonly Property<bool> _privateName2TopProperty = new Property<bool>();
        public bool Name2Top
		{
            get
            {
				return _privateName2TopProperty.GetValue();
            }
			set
			{
				_privateName2TopProperty.SetValue(value);
			}
		}
		
		private readonly Property<bool> _privateIsWinnerProperty = new Property<bool>();
        public bool IsWinner
		{
            get
            {
				return _privateIsWinnerProperty.GetValue();
            }
			set
			{
				_privateIsWinnerProperty.SetValue(value);
			}
		}
		
		private readonly Property<bool> _privateLosedProperty = new Property<bool>();
        public bool Losed
		{
            get
            {
				return _privateLosedProperty.GetValue();
            }
			set
			{
				_privateLosedProperty.SetValue(value);
			}
		}
        
        /// <summary>
        /// This is a plain int backing field rather than a Property, and its setter also refreshes
        /// IsMine.
        /// </summary>
        private int __playerId;
        public int PlayerId
        {
            get { return __playerId; }
            set
            {
                __playerId = value;
                // IsMine is only recomputed when PlayerId is assigned, so it reflects
                // UserProfile.Inst.PlayerId as it was at that moment.
                IsMine = value == UserProfile.Inst.PlayerId;
            }
        }

        /// <summary>
        /// ReviewGroup and ReviewBattleIds are set together by SetReviewBattleId and stay null
        /// until it has run.
        /// </summary>
        public CLGroup ReviewGroup;
        public List<int> ReviewBattleIds;
        /// <summary>
        /// Stores the group and builds three consecutive ids, oldest first, ending at its BattleId.
        /// For example, BattleId 10 gives [8, 9, 10]. The group must be non-null because BattleId
        /// is read from it.
        /// </summary>
        public void SetReviewBattleId(CLGroup group)
        {
            ReviewGroup = group;
            var last = ReviewGroup.BattleId;
            ReviewBattleIds = new List<int>(){last - 2,last - 1,last};
        }

        /// <summary>
        /// Returns early without showing anything when PlayerId is 0 or equals the current user's
        /// id.
        /// </summary>
        public void OnTapAvatar()
        {
            if (PlayerId == 0) return;
            if (PlayerId == UserProfile.Inst.PlayerId) return;
            // PageParam.Hash takes alternating keys and values. The alias and teamId are looked up
            // from CLGroupMgr by PlayerId, and posOffset is passed as zero.
            BubbleManager.Inst.Show("ChampionsRankBubble", BubbleDirection.auto,
                PageParam.Hash("alias",MonoSingleton<CLGroupMgr>.Inst.GetPlayerName(PlayerId),"playerId",PlayerId,"teamId",MonoSingleton<CLGroupMgr>.Inst.GetPlayerTeamId(PlayerId),"posOffset",Vector2.zero));
        }

        /// <summary>
        /// The optional flags default to false, so any flag left out is cleared rather than kept.
        /// PlayerId, LineIndex, CanReview, RankAvatar, GroupRank, Name2Top and EmptyText are not
        /// touched here.
        /// </summary>
        public void SetModelInfo(string name, string avatar, bool isWinner = false, bool losed = false, bool empty = false, bool giveUp = false)
        {
            Name = name;
            // The avatar argument is passed through UIDataUtils.GetAvatarSprite, so Avatar holds
            // that call's result rather than the raw input string.
            Avatar = UIDataUtils.GetAvatarSprite(avatar);
            IsWinner = isWinner;
            Empty = empty;
            GiveUp = giveUp;
            Losed = losed;
        }
    }
}
