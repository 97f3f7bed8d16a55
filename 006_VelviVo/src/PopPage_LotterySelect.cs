/*
 * Lets the player choose or reset a wished-for equipment from an EquipLotteryCfgItem. Two index
 * properties pick the list: ActiveIndex picks the equipment type and PlaneTypeIdx picks the
 * nature. DisplayItems rebuilds ItemList from both and marks the currently saved wish.
 * ItemList_Select keeps a single highlighted item in _lastSelectItem. The bottom button either
 * saves that item as the wish or clears the saved wish. The saved wish is a string
 * "code_position_planeType", with the last two parts 1-based. InitPage parses it back into the
 * active* fields.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UIBinding;
using System;
using Dravinix;

namespace VelviVo
{
    public class PopPage_LotterySelect : AbstractPage
    {
		EquipLotteryCfgItem EquipLotteryCfgItem;
		/// <summary>
		/// Zero-based coordinates of the saved wish, or -1 each when none is saved, so no item
		/// matches them.
		/// </summary>
		int activePosId;
		int activeTypeId;
		int activeTopId;

		LotterySelectItem _lastSelectItem;
		public override void OnCreate()
		{
		}
		
		public override void OnBringIn()
		{
			Title = LanguageManager.GetValue("WishChoose").ToTitleUpper();
			this.EquipLotteryCfgItem = Param.Get<EquipLotteryCfgItem>("cfgItem");
			if (null == this.EquipLotteryCfgItem)
			{
				Hide();
				return;
			}
			// Paired with the removal in OnDismiss so repeated openings do not stack handlers.
			ItemList.OnItemSelect += ItemList_Select;
			
			InitPage();
		}

		public override void OnDismiss(bool destroyed)
        {
			ItemList.OnItemSelect -= ItemList_Select;
		}

		void InitPage()
		{
			// 0 means no wish is saved and the button confirms a choice; 1 means a wish exists and
			// the button resets it.
			BottomBtnState = string.IsNullOrEmpty(ProfileMgr.EquipLotteryProfile.WishEquip) ? 0 : 1;

			if (BottomBtnState == 0)
			{
				activePosId = -1;
				activeTypeId = -1;
				activeTopId = -1;
				// Default view with no wish: plane type 2, type index 1, first item highlighted.
				OnTapPlaneType(new object[] { 2});
				OnTapTopBtn(new object[] { 1});
				ItemList_Select(ItemList.GetItem(0));
				return;
			}

			var WishData = ProfileMgr.EquipLotteryProfile.WishEquip.Split('_');
			// Undoes the +1 applied when saving. For "c_3_2", activePosId is 2 and activeTypeId is
			// 1, and activeTopId comes from the code c.
			activeTypeId = int.Parse(WishData[2]) - 1;
			activeTopId = EquipLotteryCfgData.GetCodeToInt(WishData[0]);
			activePosId = int.Parse(WishData[1]) - 1;
			OnTapPlaneType(new object[] { activeTypeId});
			OnTapTopBtn(new object[] { activeTopId});
			ItemList_Select(ItemList.GetItem(activePosId));
		}

		public void OnTapPlaneType(object[] param)
		{
			// An empty argument keeps the current index and only redraws.
			if (param.Length > 0)
			{
				PlaneTypeIdx = (int)param[0];
			}

			DisplayItems();
		}

		public void OnTapTopBtn(object[] param)
		{
			if (param.Length > 0)
			{
				ActiveIndex = (int)param[0];
			}

			DisplayItems();
		}

		public void OnTapBottomBtn()
		{
			if (BottomBtnState == 0)
			{
				DialogPage.Show("Tip", LanguageManager.GetValue("ChooseWishEquipmentConfirmMsg", "<color=#263c80>" + _lastSelectItem.EquipmentName + "</color>", "<color=#263c80>" + _lastSelectItem.Attr + "</color>"), string.Empty, "Cancel", null, "Ok", async () =>
				{
					// Position and plane type are saved 1-based to match the parsing in InitPage.
					string Wish = CfgDataCollection.GetEquipLotteryCfgData().GetIntToCode(ActiveIndex) + "_" + (_lastSelectItem.PositionIndex + 1).ToString() + "_" + (PlaneTypeIdx + 1).ToString();
					await ProfileMgr.EquipLotteryProfile.SetWishEquip(Wish);
					TipsMgr.Inst.Create("WishEquipmentChosen");
					GA.GameAnalysis.GA_EquipLottery_Wish(_lastSelectItem.Detail, _lastSelectItem.ValueList);
					Hide();
				}, true, true, null, "H_BTN_Red_S");
			}
			else
			{
				DialogPage.Show("Tip", "ResetWishConfirmMsg", string.Empty, "Cancel", null, "Ok", async () =>
				{
                    // An empty wish makes InitPage treat the next opening as having no wish.
                    await ProfileMgr.EquipLotteryProfile.SetWishEquip("");
					TipsMgr.Inst.Create("ChooseWishAgain");
					Hide();
				}, true, true, null, "H_BTN_Red_S");
			}
		}

		void DisplayItems()
		{
			// Rebuilds items for the current ActiveIndex. Each entry yields a name, icon, nature
			// icon and "effect+low%~high%" text from its two records.
			var Dic = EquipLotteryCfgItem.GetDisplayedEquip(ActiveIndex);
			var Idx = 0;
            foreach (var Item in Dic)
            {
				var Ctx = UIBindingHelper.GetItem<LotterySelectItem>(Idx++, ItemList);
				EquipmentRecordIndexDetail detail = EquipmentRecordIndexDetail.DissectToDetail(Item.Value[0]);
				Ctx.Detail = detail;
				Ctx.ValueList = Item.Value;
				// Nature comes from the selected plane type, offset by one. PlaneTypeIdx 0 maps to
				// nature value 1.
				detail.nature = (EquipmentNature)(PlaneTypeIdx + 1);
				Ctx.EquipmentIcon = UIDataUtils.GetEquipmentIcon(detail.equipType, detail.level, detail.effectIdx);
				Ctx.NatureIcon = UIDataUtils.GetEquipmentNatureIcon(detail.nature);
				Ctx.EquipmentName = LocalizeUtils.GetEquipmentName(detail, true);
				EquipmentEffect effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(detail.equipType, detail.effectIdx);
				float val = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
				Ctx.Attr = LocalizeUtils.GetEquipmentEffect(effect) + "+" + (val*100).ToString() + "%";

				detail = EquipmentRecordIndexDetail.DissectToDetail(Item.Value[1]);
				val = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
				Ctx.Attr += "~" + (val*100).ToString() + "%";

				// Only the item at the saved position, under the saved plane type and type index,
				// shows the wish mark.
				Ctx.WishEquipVisible = Ctx.PositionIndex == activePosId && PlaneTypeIdx == activeTypeId && ActiveIndex == activeTopId;
			}
			if (null != _lastSelectItem)
            {
				// Reapplies the highlight after 0.2 seconds, so it carries over to the rebuilt
				// list.
				Invoker.Inst.InvokeDelay(() => 
				{
                    ItemList_Select(_lastSelectItem);
				}, 0.2f);
			}
		}

		void ItemList_Select(UIBinding.ItemContext context)
		{
			// Contexts of another type, or null, change no highlight.
			LotterySelectItem Item = context as LotterySelectItem;
            if (null != Item)
			{
				if (null != _lastSelectItem)
				{
					_lastSelectItem.SelectVisible = false;
				}
				_lastSelectItem = Item;
				_lastSelectItem.SelectVisible = true;
			}
			// Clears the collection's own selection, leaving _lastSelectItem as the only record of
			// the choice.
			ItemList.SelectedItem = null;
		}

		public string Title
		{
			get { return _privateTitleProperty.GetValue(); }
			set { _privateTitleProperty.SetValue(value, false); }
		}

		public int PlaneTypeIdx
		{
			get { return _privatePlaneTypeIdxProperty.GetValue(); }
			set { _privatePlaneTypeIdxProperty.SetValue(value, false); }
		}

		public int ActiveIndex
		{
			get { return _privateActiveIndexProperty.GetValue(); }
			set { _privateActiveIndexProperty.SetValue(value, false); }
		}

		public int BottomBtnState
		{
			get { return _privateBottomBtnStateProperty.GetValue(); }
			set { _privateBottomBtnStateProperty.SetValue(value, false); }
		}

		public bool WishEquipVisible
		{
			get { return _privateWishEquipVisibleProperty.GetValue(); }
			set { _privateWishEquipVisibleProperty.SetValue(value, false); }
		}

		public Collection<LotterySelectItem> ItemList
		{
			get { return _privateItemList; }
		}

        [UIProperty(nameof(Title))]
        readonly Property<string> _privateTitleProperty = new Property<string>();

        [UIProperty(nameof(PlaneTypeIdx))]
        readonly Property<int> _privatePlaneTypeIdxProperty = new Property<int>();

        [UIProperty(nameof(ActiveIndex))]
        readonly Property<int> _privateActiveIndexProperty = new Property<int>();
 
        [UIProperty(nameof(BottomBtnState))]
        readonly Property<int> _privateBottomBtnStateProperty = new Property<int>();

		[UIProperty(nameof(WishEquipVisible))]
		readonly Property<bool> _privateWishEquipVisibleProperty = new Property<bool>();

        [UIProperty(nameof(ItemList))]
        readonly Collection<LotterySelectItem> _privateItemList = new Collection<LotterySelectItem>();
	}
}
