/*
 * Holds the bindable state of one player row in a list: each public property reads and writes its
 * own UIBinding property object, so UI bindings attached to those objects follow the values.
 * PlayerId, teamId and hasAirbase are plain members with no property object behind them, so
 * setting them bypasses the binding layer. The fields are protected, so subclasses such as
 * TeamMemberItemContext reuse them.
 */
namespace VelviVo
{
	using Dravinix;
	using UIBinding;
	using UnityEngine;

	public class PlayerItemContext : ItemContext, IOnlineState
	{
		/// <summary>
		/// Each value lives in its own readonly property object created with the context; the field
		/// is never replaced, so a binding made to it stays attached for the context's lifetime.
		/// </summary>
		protected readonly IntProperty _privateRankProperty = new IntProperty();
		protected readonly Property<string> _privateRankSpriteProperty = new Property<string>();
		protected readonly BoolProperty _privateActiveProperty = new BoolProperty();
		protected readonly IntProperty _privateLevelProperty = new IntProperty();
		protected readonly Property<string> _privateUserAliasProperty = new Property<string>();
		protected readonly ColorProperty _privateBKGColorProperty = new ColorProperty();
		protected readonly IntProperty _privateVSPointProperty = new IntProperty();
		protected readonly Property<string> _privateSeasonIconProperty = new Property<string>();
		protected readonly Property<string> _privateBKGSpriteProperty = new Property<string>();
		/// <summary>
		/// Kept as an int, not a bool like Active and IsVip.
		/// </summary>
		protected readonly IntProperty _privateIsOnlineProperty = new IntProperty();
		protected readonly IntProperty _privateAliasTypeProperty = new IntProperty();
		protected readonly BoolProperty _privateIsVipProperty = new BoolProperty();

		public int Rank
		{
			// The int, bool and Color values are read and written through a Property<T> cast,
			// while the string ones call GetValue and SetValue directly.
			get => ((Property<int>)_privateRankProperty).GetValue();
			set => ((Property<int>)_privateRankProperty).SetValue(value, false);
		}

		public string RankSprite
		{
			get => _privateRankSpriteProperty.GetValue();
			set => _privateRankSpriteProperty.SetValue(value, false);
		}

		public bool Active
		{
			get => ((Property<bool>)_privateActiveProperty).GetValue();
			set => ((Property<bool>)_privateActiveProperty).SetValue(value, false);
		}

		public int Level
		{
			get => ((Property<int>)_privateLevelProperty).GetValue();
			set => ((Property<int>)_privateLevelProperty).SetValue(value, false);
		}

		public string UserAlias
		{
			get => _privateUserAliasProperty.GetValue();
			set => _privateUserAliasProperty.SetValue(value, false);
		}

		public Color BKGColor
		{
			get => ((Property<Color>)_privateBKGColorProperty).GetValue();
			set => ((Property<Color>)_privateBKGColorProperty).SetValue(value, false);
		}

		public int VSPoint
		{
			get => ((Property<int>)_privateVSPointProperty).GetValue();
			set => ((Property<int>)_privateVSPointProperty).SetValue(value, false);
		}

		public string SeasonIcon
		{
			get => _privateSeasonIconProperty.GetValue();
			set => _privateSeasonIconProperty.SetValue(value, false);
		}

		public string BKGSprite
		{
			get => _privateBKGSpriteProperty.GetValue();
			set => _privateBKGSpriteProperty.SetValue(value, false);
		}

		public int IsOnline
		{
			get => ((Property<int>)_privateIsOnlineProperty).GetValue();
			set => ((Property<int>)_privateIsOnlineProperty).SetValue(value, false);
		}

		public int AliasType
		{
			get => ((Property<int>)_privateAliasTypeProperty).GetValue();
			set => ((Property<int>)_privateAliasTypeProperty).SetValue(value, false);
		}

		public bool IsVip
		{
			get => ((Property<bool>)_privateIsVipProperty).GetValue();
			set => ((Property<bool>)_privateIsVipProperty).SetValue(value, false);
		}

		/// <summary>
		/// Unlike the properties above, PlayerId is a plain auto-property; TeamMemberItemContext
		/// compares it with the logged-in user's id to decide whether a tap does anything.
		/// </summary>
		public int PlayerId
		{
			get;
			set;
		}

		/// <summary>
		/// Plain public fields with no binding object; TeamMemberItemContext sends teamId in its
		/// "ShowTeamBubble" broadcast.
		/// </summary>
		public int teamId;
		public bool hasAirbase;
	}
}
