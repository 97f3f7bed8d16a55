/*
 * Shows the lottery bonus pool as four read-only lists. Each list is filled from one type id of
 * the EquipLotteryCfgItem passed in as "cfgItem". OnBringIn must run first, because InitList reads
 * the stored config item.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_LotteryReward : AbstractPage
    {
		EquipLotteryCfgItem EquipLotteryCfgItem;

		public override void OnCreate()
		{
		}
		
		public override void OnBringIn()
		{
			this.EquipLotteryCfgItem = Param.Get<EquipLotteryCfgItem>("cfgItem");
			// Without a config item there is nothing to list, so the page closes and returns
			// before any list is touched.
			if (null == this.EquipLotteryCfgItem)
			{
				Hide();
				return;
			}
			Title = LanguageManager.GetValue("BonusPool").ToTitleUpper();

			// Each list is tied to a fixed type id: engine 1, armor 0, radar 3, crane 2.
			InitList(EngineList, 1);
			InitList(ArmorList, 0);
			InitList(RadarList, 3);
			InitList(CraneList, 2);
		}

		/// <summary>
		/// Fills ItemList in dictionary order, reusing or creating one item context per entry by
		/// running index. Each entry's value holds two records: the first gives the icon, name and
		/// starting value, and the second gives the top value.
		/// </summary>
		void InitList(Collection<LotterySelectItem> ItemList, int TypeId)
		{
			var Dic = EquipLotteryCfgItem.GetDisplayedEquip(TypeId);
			var Idx = 0;
            foreach (var Item in Dic)
            {
				var Ctx = UIBindingHelper.GetItem<LotterySelectItem>(Idx++, ItemList);
				EquipmentRecordIndexDetail detail = EquipmentRecordIndexDetail.DissectToDetail(Item.Value[0]);
				Ctx.EquipmentIcon = UIDataUtils.GetEquipmentIcon(detail.equipType, detail.level, detail.effectIdx);
				// This view has no selection and no nature, so the highlight is off and the nature
				// icon is blank.
				Ctx.SelectVisible = false;
				Ctx.NatureIcon = string.Empty;
				Ctx.EquipmentName = LocalizeUtils.GetEquipmentName(detail);
				EquipmentEffect effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(detail.equipType, detail.effectIdx);
				float val = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
				// Values are fractions shown as percent. With effect text E and values 0.25 and
				// 0.5, Attr becomes "E+25%~50%".
				Ctx.Attr = LocalizeUtils.GetEquipmentEffect(effect) + "+" + (val * 100).ToString() + "%";

				detail = EquipmentRecordIndexDetail.DissectToDetail(Item.Value[1]);
				val = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
				Ctx.Attr += "~" + (val * 100).ToString() + "%";
            }
		}

		public string Title
		{
			get { return _privateTitleProperty.GetValue(); }
			set { _privateTitleProperty.SetValue(value, false); }
		}

		public Collection<LotterySelectItem> EngineList
		{
			get { return _privateEngineList; }
		}

		public Collection<LotterySelectItem> ArmorList
		{
			get { return _privateArmorList; }
		}

		public Collection<LotterySelectItem> RadarList
		{
			get { return _privateRadarList; }
		}

		public Collection<LotterySelectItem> CraneList
		{
			get { return _privateCraneList; }
		}

        [UIProperty(nameof(Title))]
        readonly Property<string> _privateTitleProperty = new Property<string>();

        [UIProperty(nameof(EngineList))]
        readonly Collection<LotterySelectItem> _privateEngineList = new Collection<LotterySelectItem>();

        [UIProperty(nameof(ArmorList))]
        readonly Collection<LotterySelectItem> _privateArmorList = new Collection<LotterySelectItem>();

        [UIProperty(nameof(RadarList))]
        readonly Collection<LotterySelectItem> _privateRadarList = new Collection<LotterySelectItem>();

        [UIProperty(nameof(CraneList))]
        readonly Collection<LotterySelectItem> _privateCraneList = new Collection<LotterySelectItem>();
    }
}
