/*
 * Binds the newbie equipment gift. SetUp loads the IAP product for a primary key and sets the
 * localized Scale text. It then hands the key, with 0 as the second argument, to the inherited
 * EquipGiftItem SetUp, and writes each product reward into a NewbieEquipItem entry holding its
 * icon, amount and position.
 */
using System.Globalization;
using Dravinix;

namespace VelviVo
{
	/// <summary>
	/// 新手武器礼包
	/// </summary>
	public class NewbieEquipGiftItem : EquipGiftItem
	{
		private readonly UIBinding.Collection<NewbieEquipItem> _privateResList = new UIBinding.Collection<NewbieEquipItem>();

		public UIBinding.Collection<NewbieEquipItem> ResList
		{
			get { return _privateResList; }
		}

		public void SetUp(int primaryKey)
		{
			var iapCfgData = CfgDataCollection.GetIAPProductCfgData();
			var product = iapCfgData.GetProductByPrimaryKey(primaryKey);

			// Scale is formatted with the invariant culture before lookup, so the key text does
			// not change with the device locale.
			Scale = LanguageManager.GetValue(product.Scale.ToString(CultureInfo.InvariantCulture));
			SetUp(primaryKey,0);

			int dataCnt = product.Res.Count;

			for (int i = 0; i < dataCnt; i++)
			{
				RewardContentItem item = product.Res[i];

				NewbieEquipItem equipItem = UIBinding.UIBindingHelper.GetItem<NewbieEquipItem>(i, ResList);
				equipItem.EquipIcon = UIDataUtils.GetRewardIcon(item, false);
				equipItem.Num = item.amount;
				// Index records the entry's position in the product's reward list, starting at 0
				// for the first reward.
				equipItem.Index = i;
			}
		}

	}

	public class NewbieEquipItem : UIBinding.ItemContext
	{

		private readonly UIBinding.Property<string> _privateEquipIconProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<int> _privateNumProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<int> _privateIndexProperty = new UIBinding.Property<int>();

		public string EquipIcon
		{
			get { return _privateEquipIconProperty.GetValue(); }
			set { _privateEquipIconProperty.SetValue(value); }
		}

		public int Num
		{
			get { return _privateNumProperty.GetValue(); }
			set { _privateNumProperty.SetValue(value);}
		}
        public int Index
        {
            get { return _privateIndexProperty.GetValue(); }
            set { _privateIndexProperty.SetValue(value);}
        }
	}
}
