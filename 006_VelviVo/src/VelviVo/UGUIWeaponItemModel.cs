/*
 * Holds the bindable data for one weapon slot in the weapon lists. BindWeapon must be called
 * first: it loads the weapon's config and price, fills the fixed texts, then calls
 * RefreshDiscountInfo and after that RefreshDynamic. That order matters because RefreshDynamic
 * reads the discount that RefreshDiscountInfo has just stored. RefreshDynamic re-reads ammo,
 * active state, tip and cost from the player profile. It can be called again on its own without
 * rebuilding the name, icon or effect text. The tap handlers open the buy popup or switch the
 * active weapon of the item's type.
 */
#pragma warning disable
using UnityEngine;
using UIBinding;
using Dravinix;

using System;
namespace VelviVo
{
	public class UGUIWeaponItemModel : ItemContext
	{
		/// <summary>
		/// Set only by BindWeapon. The methods below read property and price, so they need
		/// BindWeapon to have run.
		/// </summary>
		public string weaponCode;
		public WeaponProperty property;
		public WeaponPrice price;
		public WeaponDiscountInfo discountInfo;
		
		readonly Property<string> _privateWeaponNameProperty = new Property<string>();
		public string WeaponName
		{
		    get { return _privateWeaponNameProperty.GetValue(); }
		    set { _privateWeaponNameProperty.SetValue(value); }
		}
		
		readonly Property<string> _privateIconProperty = new Property<string>();
		public string Icon
		{
		    get { return _privateIconProperty.GetValue(); }
		    set { _privateIconProperty.SetValue(value); }
		}
		
		readonly Vector3Property _privateIconScaleProperty = new Vector3Property();
		public Vector3 IconScale
		{
		    get { return _privateIconScaleProperty.GetValue(); }
		    set { _privateIconScaleProperty.SetValue(value); }
		}
		
		readonly IntProperty _privateAmountProperty = new IntProperty();
		public int Amount
		{
		    get { return _privateAmountProperty.GetValue(); }
		    set { _privateAmountProperty.SetValue(value); }
		}
		
		readonly Property<string> _privateAmountStatusProperty = new Property<string>();
		public string AmountStatus
		{
		    get { return _privateAmountStatusProperty.GetValue(); }
		    set { _privateAmountStatusProperty.SetValue(value); }
		}
		
		readonly Property<string> _privateEffectProperty = new Property<string>();
		public string Effect
		{
		    get { return _privateEffectProperty.GetValue(); }
		    set { _privateEffectProperty.SetValue(value); }
		}
		
		readonly Property<string> _privateCostIconProperty = new Property<string>();
		public string CostIcon
		{
		    get { return _privateCostIconProperty.GetValue(); }
		    set { _privateCostIconProperty.SetValue(value); }
		}
		
		readonly Property<string> _privateCostValueProperty = new Property<string>();
		public string CostValue
		{
		    get { return _privateCostValueProperty.GetValue(); }
		    set { _privateCostValueProperty.SetValue(value); }
		}
		
		readonly Property<string> _privateDiscountDisplayValueProperty = new Property<string>();
		public string DiscountDisplayValue
		{
		    get { return _privateDiscountDisplayValueProperty.GetValue(); }
		    set { _privateDiscountDisplayValueProperty.SetValue(value); }
		}
		
		readonly Property<string> _privateTipProperty = new Property<string>();
		public string Tip
		{
		    get { return _privateTipProperty.GetValue(); }
		    set { _privateTipProperty.SetValue(value); }
		}
		
		readonly BoolProperty _privateIsMarketProperty = new BoolProperty();
		public bool IsMarket
		{
		    get { return _privateIsMarketProperty.GetValue(); }
		    set { _privateIsMarketProperty.SetValue(value); }
		}
		
		readonly BoolProperty _privateIsDiscountProperty = new BoolProperty();
		public bool IsDiscount
		{
		    get { return _privateIsDiscountProperty.GetValue(); }
		    set { _privateIsDiscountProperty.SetValue(value); }
		}
		
		readonly BoolProperty _privateMoneyEnoughProperty = new BoolProperty();
		public bool MoneyEnough
		{
		    get { return _privateMoneyEnoughProperty.GetValue(); }
		    set { _privateMoneyEnoughProperty.SetValue(value); }
		}
		
		readonly BoolProperty _privateIsActiveProperty = new BoolProperty();
		public bool IsActive
		{
		    get { return _privateIsActiveProperty.GetValue(); }
		    set { _privateIsActiveProperty.SetValue(value); }
		}
		
		readonly BoolProperty _privateIsFreeProperty = new BoolProperty();
		public bool IsFree
		{
		    get { return _privateIsFreeProperty.GetValue(); }
		    set { _privateIsFreeProperty.SetValue(value); }
		}

		readonly BoolProperty _privateIsHonorCoinProperty = new BoolProperty();
		public bool IsHonorCoin
		{
			get { return _privateIsHonorCoinProperty.GetValue(); }
			set { _privateIsHonorCoinProperty.SetValue(value); }
		}

		readonly BoolProperty _privateCanBuyProperty = new BoolProperty();
		public bool CanBuy
		{
			get { return _privateCanBuyProperty.GetValue(); }
			set { _privateCanBuyProperty.SetValue(value); }
		}


		readonly Property<string> _privateBgCenterProperty = new Property<string>();
		public string BgCenter
		{
		    get { return _privateBgCenterProperty.GetValue(); }
		    set { _privateBgCenterProperty.SetValue(value); }
		}
	
		/// <summary>
		/// 绑定武器
		/// </summary>
		/// <param name="_weapnCode"></param>
		public void BindWeapon(string _weapnCode)
		{
			var property = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(_weapnCode);
			var price 	 = CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice(_weapnCode);

			weaponCode = _weapnCode;
			this.property = property;
			this.price = price;

			WeaponName = LocalizeUtils.GetWeaponName(_weapnCode);
			Icon = UIDataUtils.GetWeaponSprite(property.WeaponType, property.Id);
			IconScale = Vector3.one;
			
			// Market, free and honor-coin flags come from config and are fixed until the weapon is
			// bound again.
			IsMarket = IsWeaponInMartket(property);
			IsFree = price.IsFree;
			IsHonorCoin = price.IsHonorCoin;
			// Honor-coin weapons are exchanged rather than bought.
			CanBuy = !IsHonorCoin;
			// Market and honor-coin items share one background, and all others use the second.
			BgCenter = IsMarket || IsHonorCoin? "Tab_Bg_08": "Tab_Bg_04";
		
			//初始化武器属性提示
			string strPropertiesValue = "";
			// Each entry pairs a weapon property type with a bonus value. Free weapons show only
			// the plane's basic attribute. Other weapons show basic plus bonus: basic 100 with
			// bonus 20 shows "<name>: 120".
			var showValues = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponPropertyShow(_weapnCode);
			if (price.IsFree)
			{
				//玩家拥有叠加前的基础值
				foreach (var kvp in showValues)
				{
					var propertyType = PlaneAttrCalc.WeaponPropertyTypeToPlaneAttrType(kvp.Key);
					strPropertiesValue += LocalizeUtils.GetWeaponPropertyName(kvp.Key) + ": " + CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(propertyType).ToString() +"\n";
				}
			}
			else
			{
				//玩家未拥有做基础值+叠加值
				foreach (var kvp in showValues)
				{
					var propertyType = PlaneAttrCalc.WeaponPropertyTypeToPlaneAttrType(kvp.Key);
					strPropertiesValue += LocalizeUtils.GetWeaponPropertyName(kvp.Key) + ": " + (CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(propertyType) + kvp.Value).ToString()+ "\n";
				}
			}
			// Every line ends in "\n", so the last one is trimmed off.
			this.Effect = strPropertiesValue.Trim('\n');
			
			// Must come before RefreshDynamic, which chooses its cost and ammo text from
			// discountInfo.
			RefreshDiscountInfo();
			RefreshDynamic();
		}
		
	
		
		/// <summary>
		/// 刷新(不刷新Icon和EffectText)
		/// </summary>
		public void RefreshDynamic()
		{
			WeaponProfile wpf = ProfileMgr.WeaponProfile;
			// Free weapons always show 0 ammo. A weapon type other than these three leaves Amount
			// and IsActive as they were.
			if (property.WeaponType == WeaponType.MISSILE)
			{
				Amount = IsFree ? 0 : wpf.GetAmountLeft(weaponCode);
				IsActive = wpf.IsWeaponActive(weaponCode);
			}
			else if (property.WeaponType == WeaponType.CANNON)
			{
				Amount = IsFree ? 0 : wpf.GetAmountLeft(weaponCode);
				IsActive = wpf.IsWeaponActive(weaponCode);
			}
			else if (property.WeaponType == WeaponType.BOMB)
			{
				Amount = IsFree ? 0 : wpf.GetAmountLeft(weaponCode);
				IsActive = wpf.IsWeaponActive(weaponCode);
			}

			// For example, 5 rounds left shows "AMMO:5". No ammo shows nothing.
			AmountStatus = Amount > 0 ? "AMMO:"+Amount.ToString():string.Empty;
			
			//市场
			if (IsMarket)
			{
				// In stock only when a market record exists and is not sold out (see
				// MarketWeaponSale).
				if (MarketWeaponSale()== true)
				{
					//市场武器已解锁 & 未达到购买次数
					Tip = LanguageManager.GetValue("MarketInStock");
				}
				else
				{
					//武器未解锁 或已达售度
					Tip = LanguageManager.GetValue("MarketOffStock");
				}
			}
			else if (IsHonorCoin)
			{
				Tip = LanguageManager.GetValue("HonorCoinExchange");
			}
			else
			{
				// Only this branch sets CostValue, MoneyEnough and CostIcon. Market and honor-coin
				// items keep their earlier values.
				if (IsFree)
				{
					Tip = LanguageManager.GetValue("Free");
				}
				else if (discountInfo != null)
				{
					// A discount replaces both the shown cost and the ammo count. A discount
					// amount of 10 gives "+ 10 " followed by the localized "AMMO".
					CostValue = discountInfo.costValue.ToString();
					Tip = "+ " + discountInfo.amount.ToString() + " " + LanguageManager.GetValue("AMMO");
				}
				else
				{
					CostValue = price.Cost.CostValue.ToString();
					Tip = "+ " + price.Amount.ToString() + " " + LanguageManager.GetValue("AMMO");
				}
				
				// Affordability is checked against price.Cost, whether or not a discount is shown.
				MoneyEnough = ResHelper.IsResEnough(price.Cost);
				CostIcon = UIDataUtils.GetCostSprite(price.Cost.CostType);
			}
		}
		
		/// <summary>
		/// 市场武器购买
		/// </summary>
		public bool MarketWeaponSale()
		{
			// Each weapon type is looked up in its own market category. A type outside the three,
			// or a missing record, returns false.
			MarketRecItem item = null;
			if (property.WeaponType == WeaponType.CANNON)
			{
				item = ProfileMgr.MarketProfile.GetMarketRecItem("JP", weaponCode);
			}
			else if (property.WeaponType == WeaponType.MISSILE)
			{
				item = ProfileMgr.MarketProfile.GetMarketRecItem("DD", weaponCode);
			}
			else if (property.WeaponType == WeaponType.BOMB)
			{
				item = ProfileMgr.MarketProfile.GetMarketRecItem("ZD", weaponCode);
			}

			if (item == null)
			{
				return false;
			}
			else
			{
				return !item.OverSale();
			}
		}
		
		/// <summary>
		/// Marks a weapon as a market item when its Id is 6 or 7, or its Code is "B4".
		/// </summary>
		bool IsWeaponInMartket(WeaponProperty weaponProperty)
		{
			//市场武器
			int id = weaponProperty.Id;
			if (id == 6 || id == 7)
			{
				return true;
			}
			
			if (weaponProperty.Code == "B4")
			{
				return true;
			}
			
			return false;
		}

		public void RefreshDiscountInfo()
		{
			// Returns null when the weapon has no discount, and the display is then cleared.
			discountInfo = ProfileMgr.WeaponProfile.IsDiscountWeapon(weaponCode);
			if(discountInfo != null)
			{
				IsDiscount = true;
				if(discountInfo.discountType == WeaponDiscountType.Rate)
				{
					// For a rate discount, the display value is used as a localization key.
					DiscountDisplayValue = LanguageManager.GetValue(discountInfo.display.ToString());
				}
				else if(discountInfo.discountType == WeaponDiscountType.FixAmount)
				{
					// For a fixed-amount discount, the display is the localized "AMMO", then a new
					// line, then "+" and the amount.
					DiscountDisplayValue = LanguageManager.GetValue("AMMO") + "\n+" + discountInfo.display.ToString();
				}
			}
			else
			{
				IsDiscount = false;
				DiscountDisplayValue = string.Empty;
			}
				
		}
		
		#region 交互
		public void OnTapBuy()
		{
			// The popup receives only the weapon code.
			PageParam param = PageParam.Hash("weaponCode", weaponCode);
			PageMgr.ShowPopPage("PopPage_BuyWeapon", param);
		}
		/// <summary>
		/// Does nothing if the weapon is already active or is already the active weapon of its
		/// type. Missile and cannon switches also hide their newbie guide, but bomb switches do
		/// not. IsActive is not updated here; the next RefreshDynamic reads it from the profile.
		/// </summary>
		public void OnTapActiveWeapon()
		{
			//玩家为装备武器，选中该武器
			if (!IsActive)
			{
				WeaponProfile wpf = ProfileMgr.WeaponProfile;
				if (property.WeaponType == WeaponType.MISSILE)
				{
					//如果玩家不是当前使用导弹，选中该项
					if (weaponCode != wpf.ActiveMissile)
					{
						wpf.SwitchWeapon(WeaponType.MISSILE, weaponCode);
						NewbieTaskUtils.HideMissileGuide(weaponCode);
					}
				}
				else if (property.WeaponType == WeaponType.CANNON)
				{
					//如果玩家不是当前使用的炮弹，选中该项
					if (weaponCode != wpf.ActiveCannon)
					{
						wpf.SwitchWeapon(WeaponType.CANNON, weaponCode);
						NewbieTaskUtils.HideCannonGuide(weaponCode);
					}
				}
				else if (property.WeaponType == WeaponType.BOMB)
				{
					//如果玩家不是当前使用的炮弹，选中该项
					if (weaponCode != wpf.ActiveBomb)
					{
						wpf.SwitchWeapon(WeaponType.BOMB, weaponCode);
					}
				}
				
			}
		}
		#endregion
	}
}
