/*
 * Shows an equipment gift offer in one of two modes, chosen by the "type" page parameter. In the
 * newbie mode, one product's whole reward list becomes the rows, with no price. In the other mode,
 * three slots each come from their own product and category, and each shows only that product's
 * first reward. A timer updates the expiry text every second, Goto opens the matching store tab,
 * and tapping a row shows a bubble with the equipment's name and effect.
 */
using System;
using System.Globalization;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
	/// <summary>
	/// One reward row. The page sets rwd and cat before the row can be clicked, and Click reads
	/// both.
	/// </summary>
	public class PopEquipGiftItem : ItemContext
    {
        public RewardContentItem rwd;
        /// <summary>
        /// 0 means no nature suffix in the bubble title; a positive value is cast to
        /// EquipmentNature.
        /// </summary>
        public int cat;

		private readonly Property<string> _privateIconProperty = new Property<string>();

		private readonly Property<int> _privateNumProperty = new Property<int>();

		private readonly Property<string> _privatePriceProperty = new Property<string>();

		private readonly Property<bool> _privateIsNewbieProperty = new Property<bool>();

		public string Icon
		{
			get
			{
				return _privateIconProperty.GetValue();
			}
			set
			{
				_privateIconProperty.SetValue(value, force: false);
			}
		}

		public int Num
		{
			get
			{
				return _privateNumProperty.GetValue();
			}
			set
			{
				_privateNumProperty.SetValue(value, force: false);
			}
		}

		public string Price
		{
			get
			{
				return _privatePriceProperty.GetValue();
			}
			set
			{
				_privatePriceProperty.SetValue(value, force: false);
			}
		}

		public bool IsNewbie
		{
			get
			{
				return _privateIsNewbieProperty.GetValue();
			}
			set
			{
				_privateIsNewbieProperty.SetValue(value, force: false);
			}
		}

		public override void Click()
		{
			// The equipment's type, level, code and effect index all come from dissecting rwd.k2.
			EquipmentRecordIndexDetail equipmentRecordIndexDetail = EquipmentRecordIndexDetail.DissectToDetail(rwd.k2);
			string equipName = LanguageManager.GetValue(equipmentRecordIndexDetail.equipType + "_" + equipmentRecordIndexDetail.level);
			EquipmentAttrCfgData equipmentAttrCfgData = CfgDataCollection.GetEquipmentAttrCfgData();
			int valueCategory = 1;
			float equipmentAttrValue = equipmentAttrCfgData.GetEquipmentAttrValue(equipmentRecordIndexDetail.code, equipmentRecordIndexDetail.level, valueCategory, equipmentRecordIndexDetail.effectIdx);
			EquipmentType equipmentType = EquipmentUtils.GetEquipmentType(equipmentRecordIndexDetail.code);
			EquipmentEffect equipmentEffect = equipmentAttrCfgData.GetEquipmentEffect(equipmentType, equipmentRecordIndexDetail.effectIdx);
			// The attribute value is scaled by 100 before formatting, so 0.15 is formatted as 15
			// and shown as "+" plus that text plus "%".
			string attrValueText = "+" + UIDataUtils.FormatFloat(equipmentAttrValue * 100f) + "%";
			// The title gets the nature in parentheses only when cat is above 0, as it is for
			// non-newbie slots.
			MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.CENTER, PageParam.Hash("title", equipName + ((cat > 0) ? ("(" + LocalizeUtils.GetEquipmentNature((EquipmentNature)cat) + ")") : string.Empty), "msg", LocalizeUtils.GetEquipmentEffect(equipmentEffect) + attrValueText));
		}
    }
	public class PopPage_EquipGift : AbstractPage
	{
		private readonly Property<string> _privateScaleProperty = new Property<string>();

		private readonly Property<string> _privateTitleIconProperty = new Property<string>();

		private readonly Property<string> _privateTimeTipProperty = new Property<string>();

		private readonly Collection<PopEquipGiftItem> _privateResList = new Collection<PopEquipGiftItem>();
		
		private readonly Property<bool> _privateIsNewbieProperty = new Property<bool>();
		
		public string Scale
		{
			get
			{
				return _privateScaleProperty.GetValue();
			}
			set
			{
				_privateScaleProperty.SetValue(value, force: false);
			}
		}

		public string TitleIcon
		{
			get
			{
				return _privateTitleIconProperty.GetValue();
			}
			set
			{
				_privateTitleIconProperty.SetValue(value, force: false);
			}
		}

		public string TimeTip
		{
			get
			{
				return _privateTimeTipProperty.GetValue();
			}
			set
			{
				_privateTimeTipProperty.SetValue(value, force: false);
			}
		}

		public Collection<PopEquipGiftItem> ResList
		{
			get
			{
				return _privateResList;
			}
		}
		
		public bool IsNewbie
		{
			get
			{
				return _privateIsNewbieProperty.GetValue();
			}
			set
			{
				_privateIsNewbieProperty.SetValue(value, force: false);
			}
		}

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			// A missing "type" parameter defaults to 0 and so selects the newbie mode.
			IsNewbie = Param.GetInt("type", 0) == 0;
			// The icon key combines mode and language: the non-newbie offer in Chinese gives
			// "EpicEquipmentOffer_CN".
			TitleIcon = (IsNewbie ? "RareEquipmentOffer_" : "EpicEquipmentOffer_") + (LanguageManager.IsChinese() ? "CN" : "EN");
			int num = 0;
			if (IsNewbie)
			{
				IAPProduct productByPrimaryKey = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(ProfileMgr.IAPRecordProfile.newbieEquipPrimaryKey);
				// Scale is formatted with the invariant culture before being used as a language
				// key, so 1.5 is always "1.5" and never "1,5".
				Scale = LanguageManager.GetValue(productByPrimaryKey.Scale.ToString(CultureInfo.InvariantCulture));
				// num counts the rows filled in either branch and is passed to RemoveMoreoutItem
				// below.
				num = productByPrimaryKey.Res.Count;
				for (int i = 0; i < num; i++)
				{
					RewardContentItem rewardContentItem = productByPrimaryKey.Res[i];
					PopEquipGiftItem item = UIBindingHelper.GetItem(i, ResList);
					item.Icon = UIDataUtils.GetRewardIcon(rewardContentItem, pile: false);
					item.Num = rewardContentItem.amount;
					item.Price = string.Empty;
					item.rwd = rewardContentItem;
					item.cat = 0;
					item.IsNewbie = IsNewbie;
				}
			}
			else
			{
				int cat = 0;
				int num2 = 0;
				num = 3;
				for (int j = 0; j < num; j++)
				{
					// Each slot index 0 to 2 yields a product key and, through the out parameter,
					// that slot's category.
					num2 = ProfileMgr.IAPRecordProfile.GetEquipIapByPosIdx(j, out cat);
					IAPProduct productByPrimaryKey2 = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(num2);
					RewardContentItem rewardContentItem2 = productByPrimaryKey2.Res[0];
					PopEquipGiftItem item2 = UIBindingHelper.GetItem(j, ResList);
					// The "X" in k1 is replaced with the slot's cat before the icon is looked up.
					// This is done on a copy, so the product's own reward item keeps its "X" for
					// the next pass.
					rewardContentItem2 = new RewardContentItem(rewardContentItem2.k1.Replace("X", cat.ToString()), rewardContentItem2.k2, rewardContentItem2.amount, rewardContentItem2.extraTag);
					item2.Icon = UIDataUtils.GetRewardIcon(rewardContentItem2, pile: false);
					item2.Num = rewardContentItem2.amount;
					item2.Price = productByPrimaryKey2.Price;
					item2.rwd = rewardContentItem2;
					item2.cat = cat;
					item2.IsNewbie = IsNewbie;
					// The page's Scale text comes only from the first slot's product.
					if (j == 0)
					{
						Scale = LanguageManager.GetValue(productByPrimaryKey2.Scale.ToString(CultureInfo.InvariantCulture));
					}
				}
			}
			PageHepler.RemoveMoreoutItem(num, ResList);
			// Started on every bring-in. The CancelInvoke call in OnDismiss has no method name, so
			// it stops every pending invoke on this page.
			InvokeRepeating("RefreshTimePerSec", 0f, 1f);
		}

		public override void OnDismiss(bool destroyed)
		{
			CancelInvoke();
		}

		private void RefreshTimePerSec()
		{
			// The remaining time belongs to whichever offer mode is showing.
			double equipGiftLeftTime = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(IsNewbie);
			TimeTip = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(equipGiftLeftTime, TimeFormatter.TimeUnitType.SMART_LOWER);
		}

		public void OnTapGoto()
		{
			PageHepler.ToStore(IsNewbie ? PageHepler.StoreType.NewbieEquipGift : PageHepler.StoreType.EquipGift);
		}

		protected override void OnTapClose()
		{
			// Hides the page directly instead of calling the base close.
			Hide(true);
		}
	}
}
