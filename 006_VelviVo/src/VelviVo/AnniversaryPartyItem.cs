/*
 * Bindable display state for one party exchange row, filled in by Refresh in the other part of
 * this class. Each public property reads and writes its own readonly UIBinding.Property holder.
 * The holder object stays the same for the row's whole life, and only the value it holds changes.
 */
namespace VelviVo
{
	public partial class AnniversaryPartyItem : UIBinding.ItemContext
	{
		private readonly UIBinding.Property<int> _privateItemCntProperty = new UIBinding.Property<int>();

		/// <summary>
		/// Number of cost items in this row's config.
		/// </summary>
		public int ItemCnt
		{
			get => _privateItemCntProperty.GetValue();
			set => _privateItemCntProperty.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateItem1Property = new UIBinding.Property<string>();

		/// <summary>
		/// Icon for cost slot 1; slots 2 and 3 follow the config's item order.
		/// </summary>
		public string Item1
		{
			get => _privateItem1Property.GetValue();
			set => _privateItem1Property.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateItem2Property = new UIBinding.Property<string>();

		public string Item2
		{
			get => _privateItem2Property.GetValue();
			set => _privateItem2Property.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateItem3Property = new UIBinding.Property<string>();

		public string Item3
		{
			get => _privateItem3Property.GetValue();
			set => _privateItem3Property.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateAmount1Property = new UIBinding.Property<string>();

		/// <summary>
		/// Shows the player's held amount over the needed amount, for example "2/4".
		/// </summary>
		public string Amount1
		{
			get => _privateAmount1Property.GetValue();
			set => _privateAmount1Property.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateAmount2Property = new UIBinding.Property<string>();

		public string Amount2
		{
			get => _privateAmount2Property.GetValue();
			set => _privateAmount2Property.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateAmount3Property = new UIBinding.Property<string>();

		public string Amount3
		{
			get => _privateAmount3Property.GetValue();
			set => _privateAmount3Property.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();

		public string RewardIcon
		{
			get => _privateRewardIconProperty.GetValue();
			set => _privateRewardIconProperty.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateRewardAmountProperty = new UIBinding.Property<string>();

		/// <summary>
		/// Reward count with an "x" prefix, for example "x10".
		/// </summary>
		public string RewardAmount
		{
			get => _privateRewardAmountProperty.GetValue();
			set => _privateRewardAmountProperty.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateExchangeInfoProperty = new UIBinding.Property<string>();

		public string ExchangeInfo
		{
			get => _privateExchangeInfoProperty.GetValue();
			set => _privateExchangeInfoProperty.SetValue(value);
		}

		/// <summary>
		/// False when the exchange limit is reached or any cost item is short; OnTapExchange checks
		/// it before sending a request.
		/// </summary>
		private readonly UIBinding.Property<bool> _privateExchangableProperty = new UIBinding.Property<bool>();

		public bool Exchangable
		{
			get => _privateExchangableProperty.GetValue();
			set => _privateExchangableProperty.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateProgressTextProperty = new UIBinding.Property<string>();

		public string ProgressText
		{
			get => _privateProgressTextProperty.GetValue();
			set => _privateProgressTextProperty.SetValue(value);
		}

		/// <summary>
		/// Only x carries progress, as exchanges made divided by the limit; y and z stay 1.
		/// </summary>
		private readonly UIBinding.Property<UnityEngine.Vector3> _privateProgressScaleProperty = new UIBinding.Property<UnityEngine.Vector3>();

		public UnityEngine.Vector3 ProgressScale
		{
			get => _privateProgressScaleProperty.GetValue();
			set => _privateProgressScaleProperty.SetValue(value);
		}

		private readonly UIBinding.Property<string> _privateBtnTextProperty = new UIBinding.Property<string>();

		/// <summary>
		/// Localized "Exchange" while under the limit, or "AllExchanged" once it is reached.
		/// </summary>
		public string BtnText
		{
			get => _privateBtnTextProperty.GetValue();
			set => _privateBtnTextProperty.SetValue(value);
		}
	}
}
