/*
 * Bindable fields for one row of the anniversary ranking description: rank, its text, range and
 * icons, a score and an amount. Each property wraps a readonly holder. The holder fields are
 * protected, so subclasses can reach the holder objects directly as well as through the
 * properties.
 */
namespace VelviVo
{
	public partial class AnniversaryRankDescItem : UIBinding.ItemContext
	{
		/// <summary>
		/// Rank and Score use the IntProperty holder type, while Amount uses the generic
		/// Property&lt;int&gt;.
		/// </summary>
		protected readonly UIBinding.IntProperty _privateRankProperty = new UIBinding.IntProperty();

		public int Rank
		{
			get => _privateRankProperty.GetValue();
			set => _privateRankProperty.SetValue(value);
		}

		protected readonly UIBinding.Property<string> _privateRankDescProperty = new UIBinding.Property<string>();

		public string RankDesc
		{
			get => _privateRankDescProperty.GetValue();
			set => _privateRankDescProperty.SetValue(value);
		}

		protected readonly UIBinding.Property<string> _privateRankRangeProperty = new UIBinding.Property<string>();

		public string RankRange
		{
			get => _privateRankRangeProperty.GetValue();
			set => _privateRankRangeProperty.SetValue(value);
		}

		protected readonly UIBinding.Property<string> _privateRankIconProperty = new UIBinding.Property<string>();

		public string RankIcon
		{
			get => _privateRankIconProperty.GetValue();
			set => _privateRankIconProperty.SetValue(value);
		}

		protected readonly UIBinding.Property<string> _privateResIconProperty = new UIBinding.Property<string>();

		public string ResIcon
		{
			get => _privateResIconProperty.GetValue();
			set => _privateResIconProperty.SetValue(value);
		}

		/// <summary>
		/// Plain integer amount; unlike Rank and Score it is held in Property&lt;int&gt;.
		/// </summary>
		protected readonly UIBinding.Property<int> _privateAmountProperty = new UIBinding.Property<int>();

		public int Amount
		{
			get => _privateAmountProperty.GetValue();
			set => _privateAmountProperty.SetValue(value);
		}

		protected readonly UIBinding.IntProperty _privateScoreProperty = new UIBinding.IntProperty();

		public int Score
		{
			get => _privateScoreProperty.GetValue();
			set => _privateScoreProperty.SetValue(value);
		}

		protected readonly UIBinding.Property<string> _privateIconScoreProperty = new UIBinding.Property<string>();

		public string IconScore
		{
			get => _privateIconScoreProperty.GetValue();
			set => _privateIconScoreProperty.SetValue(value);
		}

		/// <summary>
		/// Get-only, so the same collection instance is always bound; SetRewards fills its entries
		/// and trims it to the reward count.
		/// </summary>
		public UIBinding.Collection<ActivityRewardModel> RewardList { get; } = new UIBinding.Collection<ActivityRewardModel>();
	}
}
