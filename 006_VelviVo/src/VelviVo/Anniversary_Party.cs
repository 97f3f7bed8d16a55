/*
 * Bindable state for the party exchange page: the countdown text and the collection of exchange
 * rows that Refresh fills.
 */
namespace VelviVo
{
	public partial class Anniversary_Party : AbstractPage
	{
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

		public string Time
		{
			get => _privateTimeProperty.GetValue();
			set => _privateTimeProperty.SetValue(value);
		}

		/// <summary>
		/// Readonly, so the collection instance bound to the view is never replaced; only its items
		/// change.
		/// </summary>
		private readonly UIBinding.Collection<AnniversaryPartyItem> _privateExchangeList = new UIBinding.Collection<AnniversaryPartyItem>();

		public UIBinding.Collection<AnniversaryPartyItem> ExchangeList => _privateExchangeList;
	}
}
