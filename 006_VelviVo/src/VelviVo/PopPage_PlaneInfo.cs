/*
 * Drives the info popup for one plane: names and icon, purchase or rent state, grouped attribute
 * rows, a six-axis score and trait slots, plus the buy, rent, sell, switch, egg-plane exchange and
 * camera actions. OnBringIn takes the plane code and flags from params, keeping the old ones when
 * returning, and then calls Refresh, which recomputes every bound value. Profile updates, the
 * egg-plane end message, OnRefresh and the switch buttons all lead back to Refresh. When an egg
 * plane is shown for this plane, names, icon and score use its code and its config can boost
 * attribute values. GetPlaneState also writes the egg-plane fields and IsThemePlane as it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class PopPage_PlaneInfo : AbstractPage
    {
        #region 数据绑定
        private readonly UIBinding.Property<string> _privatePlaneCodeStrProperty = new UIBinding.Property<string>();
        public string PlaneCodeStr
        {
            get
            {
                return this._privatePlaneCodeStrProperty.GetValue();
            }
            set
            {
                this._privatePlaneCodeStrProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        public string PlaneName
        {
            get
            {
                return this._privatePlaneNameProperty.GetValue();
            }
            set
            {
                this._privatePlaneNameProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privatePlaneIconProperty = new UIBinding.Property<string>();
        public string PlaneIcon
        {
            get
            {
                return this._privatePlaneIconProperty.GetValue();
            }
            set
            {
                this._privatePlaneIconProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privateAgilityProperty = new UIBinding.Property<string>();
        public string Agility
        {
            get
            {
                return this._privateAgilityProperty.GetValue();
            }
            set
            {
                this._privateAgilityProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privateArmorProperty = new UIBinding.Property<string>();
        public string Armor
        {
            get
            {
                return this._privateArmorProperty.GetValue();
            }
            set
            {
                this._privateArmorProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privateMTraceProperty = new UIBinding.Property<string>();
        public string MTrace
        {
            get
            {
                return this._privateMTraceProperty.GetValue();
            }
            set
            {
                this._privateMTraceProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privateCDmgRdcProperty = new UIBinding.Property<string>();
        public string CDmgRdc
        {
            get
            {
                return this._privateCDmgRdcProperty.GetValue();
            }
            set
            {
                this._privateCDmgRdcProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Int value of the PlaneState from GetPlaneState. Refresh sets it, and OnUserProfileUpdate
        /// also sets it before calling Refresh.
        /// </summary>
        private readonly UIBinding.IntProperty _privateCurPlaneStateProperty = new UIBinding.IntProperty();
        public int CurPlaneState
        {
            get
            {
                return this._privateCurPlaneStateProperty.GetValue();
            }
            set
            {
                this._privateCurPlaneStateProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Written only by SetPlaneLockCondition, which Refresh calls just for Locked and
        /// CanBuyEarly states. In other states it keeps the last text.
        /// </summary>
        private readonly UIBinding.Property<string> _privatePlaneLockConditionProperty = new UIBinding.Property<string>();
        public string PlaneLockCondition
        {
            get
            {
                return this._privatePlaneLockConditionProperty.GetValue();
            }
            set
            {
                this._privatePlaneLockConditionProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.IntProperty _privateCostValProperty = new UIBinding.IntProperty();
        public int CostVal
        {
            get
            {
                return this._privateCostValProperty.GetValue();
            }
            set
            {
                this._privateCostValProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privateCostIconProperty = new UIBinding.Property<string>();
        public string CostIcon
        {
            get
            {
                return this._privateCostIconProperty.GetValue();
            }
            set
            {
                this._privateCostIconProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Backed by an IntProperty, so the enum is stored and read back through its int value.
        /// </summary>
        private readonly UIBinding.IntProperty _privateUnlockTypeProperty = new UIBinding.IntProperty();
        public PlaneUnlockType UnlockType
        {
            get
            {
                return (PlaneUnlockType)this._privateUnlockTypeProperty.GetValue();
            }
            set
            {
                this._privateUnlockTypeProperty.SetValue((int)value, false);
            }
        }

        /// <summary>
        /// Result of ResHelper.IsResEnough for the cost that GetPurchaseInfo returned.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();
        public bool MoneyEnough
        {
            get
            {
                return this._privateMoneyEnoughProperty.GetValue();
            }
            set
            {
                this._privateMoneyEnoughProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Summary rows built by RefreshAttr: class, type, level and tech progress at 0..3, then
        /// one row per special attribute that passes its checks.
        /// </summary>
        private readonly UIBinding.Collection<PlaneAttrModel> _privateAttrList = new UIBinding.Collection<PlaneAttrModel>();
        public UIBinding.Collection<PlaneAttrModel> AttrList
        {
            get
            {
                return this._privateAttrList;
            }
        }

        /// <summary>
        /// The attribute groups 1 to 5 and 8 are each filled by RefreshAttrModel from a fixed
        /// attribute list in Refresh.
        /// </summary>
        private readonly UIBinding.Collection<PlaneAttrModel> _privateAttrList1 = new UIBinding.Collection<PlaneAttrModel>();
        public UIBinding.Collection<PlaneAttrModel> AttrList1
        {
            get
            {
                return this._privateAttrList1;
            }
        }

        private readonly UIBinding.Collection<PlaneAttrModel> _privateAttrList2 = new UIBinding.Collection<PlaneAttrModel>();
        public UIBinding.Collection<PlaneAttrModel> AttrList2
        {
            get
            {
                return this._privateAttrList2;
            }
        }

        private readonly UIBinding.Collection<PlaneAttrModel> _privateAttrList3 = new UIBinding.Collection<PlaneAttrModel>();
        public UIBinding.Collection<PlaneAttrModel> AttrList3
        {
            get
            {
                return this._privateAttrList3;
            }
        }

        private readonly UIBinding.Collection<PlaneAttrModel> _privateAttrList4 = new UIBinding.Collection<PlaneAttrModel>();
        public UIBinding.Collection<PlaneAttrModel> AttrList4
        {
            get
            {
                return this._privateAttrList4;
            }
        }

        private readonly UIBinding.Collection<PlaneAttrModel> _privateAttrList5 = new UIBinding.Collection<PlaneAttrModel>();
        public UIBinding.Collection<PlaneAttrModel> AttrList5
        {
            get
            {
                return this._privateAttrList5;
            }
        }

        /// <summary>
        /// Trait slot rows built by RefreshPlaneChar. Unlike the other lists, it holds
        /// PlaneInfoCharItem rows.
        /// </summary>
        private readonly UIBinding.Collection<PlaneInfoCharItem> _privateAttrList6 = new UIBinding.Collection<PlaneInfoCharItem>();
        public UIBinding.Collection<PlaneInfoCharItem> AttrList6
        {
            get
            {
                return this._privateAttrList6;
            }
        }

        private readonly UIBinding.Collection<PlaneAttrModel> _privateAttrList8 = new UIBinding.Collection<PlaneAttrModel>();
		public UIBinding.Collection<PlaneAttrModel> AttrList8 
		{
			get
			{
				return _privateAttrList8;
			}
		}

        /// <summary>
        /// Taken from params on a fresh open. GetPlaneState returns Owner when it is true, unless
        /// the egg-plane checks return first.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateIsViewModeProperty = new UIBinding.BoolProperty();
        public bool IsViewMode
        {
            get
            {
                return this._privateIsViewModeProperty.GetValue();
            }
            set
            {
                this._privateIsViewModeProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Taken from params on a fresh open. IsSellablePlane returns false while it is false.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateCanSwitchProperty = new UIBinding.BoolProperty();
        public bool CanSwitch
        {
            get
            {
                return this._privateCanSwitchProperty.GetValue();
            }
            set
            {
                this._privateCanSwitchProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.BoolProperty _privatePlaneInGroupProperty = new UIBinding.BoolProperty();
        public bool PlaneInGroup
        {
            get
            {
                return this._privatePlaneInGroupProperty.GetValue();
            }
            set
            {
                this._privatePlaneInGroupProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.BoolProperty _privateSellableProperty = new UIBinding.BoolProperty();
        public bool Sellable
        {
            get
            {
                return this._privateSellableProperty.GetValue();
            }
            set
            {
                this._privateSellableProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Written in two places. GetPlaneState sets it from the season experience status, then
        /// Refresh overwrites it from the season theme config right after. RefreshAttr reads the
        /// value that Refresh left.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateIsThemePlaneProperty = new UIBinding.BoolProperty();
        public bool IsThemePlane
        {
            get
            {
                return this._privateIsThemePlaneProperty.GetValue();
            }
            set
            {
                this._privateIsThemePlaneProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.BoolProperty _privatePlaneCharActivedProperty = new UIBinding.BoolProperty();
        public bool PlaneCharActived
        {
            get
            {
                return this._privatePlaneCharActivedProperty.GetValue();
            }
            set
            {
                this._privatePlaneCharActivedProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Six score values for the plane at maximum build, in _scoreTypes order.
        /// </summary>
        private readonly UIBinding.Property<float[]> _privateMaxAttrPerArrProperty = new UIBinding.Property<float[]>();
        public float[] MaxAttrPerArr
        {
            get
            {
                return this._privateMaxAttrPerArrProperty.GetValue();
            }
            set
            {
                this._privateMaxAttrPerArrProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Six score values for the plane's current build, in the same order as MaxAttrPerArr.
        /// </summary>
        private readonly UIBinding.Property<float[]> _privateAttrPerArrProperty = new UIBinding.Property<float[]>();
        public float[] AttrPerArr
        {
            get
            {
                return this._privateAttrPerArrProperty.GetValue();
            }
            set
            {
                this._privateAttrPerArrProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Text for each score axis, from the out array of Get6DScoreArr.
        /// </summary>
        private readonly UIBinding.Property<object[]> _privateScoreArrProperty = new UIBinding.Property<object[]>();
        public object[] ScoreArr
        {
            get
            {
                return this._privateScoreArrProperty.GetValue();
            }
            set
            {
                this._privateScoreArrProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Localized axis names, built once in OnCreate in the same order as _scoreTypes.
        /// </summary>
        private readonly UIBinding.Property<object[]> _privateScoreNameArrProperty = new UIBinding.Property<object[]>();
        public object[] ScoreNameArr
        {
            get
            {
                return this._privateScoreNameArrProperty.GetValue();
            }
            set
            {
                this._privateScoreNameArrProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.FloatProperty _privatePlaneScoreProperty = new UIBinding.FloatProperty();
        public float PlaneScore
        {
            get
            {
                return this._privatePlaneScoreProperty.GetValue();
            }
            set
            {
                this._privatePlaneScoreProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privatePlaneNameDesProperty = new UIBinding.Property<string>();
        public string PlaneNameDes
        {
            get
            {
                return this._privatePlaneNameDesProperty.GetValue();
            }
            set
            {
                this._privatePlaneNameDesProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privateEggBpIconProperty = new UIBinding.Property<string>();
        public string EggBpIcon
        {
            get
            {
                return this._privateEggBpIconProperty.GetValue();
            }
            set
            {
                this._privateEggBpIconProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// True when the player holds at least one egg blueprint. It is set only on the path where
        /// the active egg plane is offered for rent.
        /// </summary>
        private readonly UIBinding.Property<bool> _privateEggPlaneRentableProperty = new UIBinding.Property<bool>();
        public bool EggPlaneRentable
        {
            get
            {
                return this._privateEggPlaneRentableProperty.GetValue();
            }
            set
            {
                this._privateEggPlaneRentableProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// 0 when the active egg plane can be rented and 1 while it is being rented. OnTapRentPlane
        /// branches on these two values.
        /// </summary>
        private readonly UIBinding.Property<int> _privateEggPlaneStateProperty = new UIBinding.Property<int>();
        public int EggPlaneState
        {
            get
            {
                return this._privateEggPlaneStateProperty.GetValue();
            }
            set
            {
                this._privateEggPlaneStateProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// True when an egg plane is shown, or when the profile has a displayable egg plane for
        /// this plane.
        /// </summary>
        private readonly UIBinding.Property<bool> _privateEggPlaneExchangeVisibleProperty = new UIBinding.Property<bool>();
        public bool EggPlaneExchangeVisible
        {
            get
            {
                return this._privateEggPlaneExchangeVisibleProperty.GetValue();
            }
            set
            {
                this._privateEggPlaneExchangeVisibleProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Icon from the shown egg plane's attribute config. It is empty when no egg plane is
        /// shown.
        /// </summary>
        private readonly UIBinding.Property<string> _privateEggActIconProperty = new UIBinding.Property<string>();
        public string EggActIcon
        {
            get
            {
                return this._privateEggActIconProperty.GetValue();
            }
            set
            {
                this._privateEggActIconProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<bool> _privateBombUnlockedProperty = new UIBinding.Property<bool>();
        public bool BombUnlocked { get => _privateBombUnlockedProperty.GetValue(); set => _privateBombUnlockedProperty.SetValue(value, false); }
        #endregion

        /// <summary>
        /// Plane this page shows. It comes from params on a fresh open and from
        /// Han.Inst.CurrentPlaneCode on OnRefresh.
        /// </summary>
        string _planeCode;

        /// <summary>
        /// Plane code that RefreshAttr last built its rows for. It is reset to empty on bring-in so
        /// that the first Refresh always rebuilds them.
        /// </summary>
        string _lastPlaneCode;

        public ScrollRect scroll;

        /// <summary>
        /// Maps each score axis to its localization key. A Dictionary enumerates Keys and Values in
        /// matching order, which keeps _scoreTypes and ScoreNameArr aligned.
        /// </summary>
        readonly Dictionary<PlaneScoreType, string> _scoreTypeDic = new Dictionary<PlaneScoreType, string>()
        {
            {PlaneScoreType.Defense, "defense"},
            {PlaneScoreType.Missile, "Missile"},
            {PlaneScoreType.Cannon, "Cannon"},
            {PlaneScoreType.Electron, "electron"},
            {PlaneScoreType.Mobility, "mobility"},
            {PlaneScoreType.Agility, "attr_Agility"},
        };
        PlaneScoreType[] _scoreTypes;

        public override void OnCreate()
        {
            // Fixes the axis order once, and both Get6DScoreArr calls use it.
            _scoreTypes = _scoreTypeDic.Keys.ToArray();
            ScoreNameArr = _scoreTypeDic.Values.Select(nameKey => (object)LanguageManager.GetValue(nameKey)).ToArray();
        }

        /// <summary>
        /// On a fresh open the values are popped from params with defaults: an empty code and both
        /// flags false. When returning, the earlier values are kept.
        /// </summary>
        public override void OnBringIn()
        {
            if (scroll != null)
            {
                scroll.verticalNormalizedPosition = 1;
            }
            // Clearing this forces RefreshAttr to rebuild even when the same plane is shown again.
            _lastPlaneCode = string.Empty;
            _planeCode = IsReturning ? _planeCode : Param.TryPopGet("planeCode", string.Empty);
            IsViewMode = IsReturning ? IsViewMode : Param.TryPopGet("IsViewMode", false);
            CanSwitch = IsReturning ? CanSwitch : Param.TryPopGet("canSwitch", false);
            Refresh();

            // These listeners are removed in OnDismiss, so they are active only while the page is
            // shown.
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.AddListener("MSG_EggEndChangeToProtoPlane", OnEggActEnd);
            // Switched back to false in OnDismiss.
            UGUIMapController.IgnoreFinger(true);
        }


        /// <summary>
        /// Ignores params and follows the plane Han currently has focused. The switch and exchange
        /// actions therefore change Han first and then call this.
        /// </summary>
        public override void OnRefresh()
        {
            base.OnRefresh();
            _planeCode = Han.Inst.CurrentPlaneCode;
            Refresh();
        }
        /// <summary>
        /// Unregisters this page from the page cache path only when the cache exists, then drops
        /// the listeners and restores finger input.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            if (PageCaches.Exist())
                PageCaches.Inst.CurrentPathPoint.DeRecordPage(PageName, PageType);
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.RemoveListener("MSG_EggEndChangeToProtoPlane", OnEggActEnd);
            base.OnDismiss(destroyed);
            UGUIMapController.IgnoreFinger(false);
        }

        /// <summary>
        /// Updates the state right away; Refresh then computes it again along with everything else.
        /// </summary>
        void OnUserProfileUpdate()
        {
            CurPlaneState = (int)GetPlaneState();
            Refresh();
        }

        /// <summary>
        /// With an empty plane code the whole config block is skipped, but the attribute summary,
        /// traits, description and layout pass still run.
        /// </summary>
        private void Refresh()
        {
            BombUnlocked = GameFuncMgr.IsBombWeaponUnlock();
            // Its return value is not used. The call matters for setting PlaneInGroup and
            // Sellable.
            CanSell();
            if (!string.IsNullOrEmpty(_planeCode))
            {
                PlaneEtcInfo info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(_planeCode);
                PlaneState currentState = GetPlaneState();
                IsThemePlane = CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(_planeCode);
                CurPlaneState = (int)currentState;
                // A non-blank result means an egg plane is shown in place of the base plane, and
                // the names and icon come from the egg plane's code.
                string eggPlane = ProfileMgr.LocalUserProfile.GetShownEggPlane(_planeCode);
                if (eggPlane.IsNullOrWhiteSpace())
                {
                    PlaneCodeStr = LocalizeUtils.GetPlaneShortName(_planeCode);
                    PlaneName = LocalizeUtils.GetPlaneName(_planeCode);
                    PlaneIcon = UIDataUtils.GetPlaneTexturePath(_planeCode);
                    EggActIcon = string.Empty;
                }
                else
                {
                    PlaneCodeStr = LocalizeUtils.GetPlaneShortName(eggPlane);
                    PlaneName = LocalizeUtils.GetPlaneName(eggPlane);
                    PlaneIcon = UIDataUtils.GetPlaneTexturePath(eggPlane);
                    var cfg = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlane);
                    EggActIcon = cfg.Icon;
                }
                if (currentState == PlaneState.Locked || currentState == PlaneState.CanBuyEarly)
                {
                    SetPlaneLockCondition(info);
                }
                ResCost cost = ResHelper.CreateEmptyRes();
                // A copy is passed by ref, so GetPurchaseInfo can change it without touching the
                // bound CurPlaneState.
                int temp_planeStatus = CurPlaneState;
                CfgDataCollection.GetPlaneEtcInfoCfgData().GetPurchaseInfo(
                    _planeCode,
                    Singleton<UserProfile>.Inst.Level,
                    ProfileMgr.MedalProfile.GetCurrentSeasonMedal(),
                    ref temp_planeStatus,
                    ref cost,
                    ProfileMgr.GameEtcProfile.IsSelledPlane,
                    ProfileMgr.PlaneProfile.IsPlaneOwned,
                    ProfileMgr.MapBuildingProfile.IsKilledBoss);
                CostVal = cost.CostValue;
                UnlockType = info.UnlockType;
                MoneyEnough = ResHelper.IsResEnough(cost);
                CostIcon = UIDataUtils.GetCostSprite(cost.CostType);
                PlaneAttrCalc planeAttrCalc = new PlaneAttrCalc();
                planeAttrCalc.SetPlane(_planeCode);
                // When the state is positive and the player owns neither the plane nor a usable
                // egg plane, the preview shows the bare plane at its initial level. Otherwise it
                // uses the player's tech, equipment and displayed level.
                if (CurPlaneState > 0 && !ProfileMgr.PlaneProfile.IsPlaneOwned(_planeCode) && !ProfileMgr.EggPlaneProfile.HasUsableEggPlane(_planeCode))
                {
                    planeAttrCalc.SetTech(null);
                    planeAttrCalc.SetEquipment(null, null);
                    var InitLevel = ProfileMgr.PlaneLevelProfile.GetPlaneInitLevel(_planeCode);
                    planeAttrCalc.SetPlaneLevel(InitLevel);
                }
                else
                {
                    planeAttrCalc.SetTech(ProfileMgr.TechProfile.GetTechRecordDic(_planeCode));
                    planeAttrCalc.SetEquipment(ProfileMgr.EquipProfile.GetAllActiveEquipments(_planeCode), ProfileMgr.EquipProfile.GetAllStrengthenEquipments(_planeCode));
                    planeAttrCalc.SetPlaneLevel(ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(_planeCode));
                }
                Agility = planeAttrCalc.GetAttr(PlaneAttrType.Agility).ToString();
                Armor = planeAttrCalc.GetAttr(PlaneAttrType.Armor).ToString();
                MTrace = planeAttrCalc.GetAttr(PlaneAttrType.MetalTrace).ToString();
                CDmgRdc = planeAttrCalc.GetAttr(PlaneAttrType.CollisionDamageReduction).ToString();

                // Bomb capacity is added only when bomb weapons are unlocked, so AttrList1 gets
                // either 7 or 8 rows.
                var attrsList1 = new List<PlaneAttrType>(7) { PlaneAttrType.Agility, PlaneAttrType.Armor, PlaneAttrType.HpRegen, PlaneAttrType.ShieldRegen, PlaneAttrType.Armor_RepairSpeed, PlaneAttrType.EnginePower, PlaneAttrType.DeHatter};
                if (GameFuncMgr.IsBombWeaponUnlock())
                {
                    attrsList1.Add(PlaneAttrType.MaxBombCapacity);
                }
                RefreshAttrModel(planeAttrCalc, attrsList1, AttrList1);
                var attrsList2 = new List<PlaneAttrType>(5) { PlaneAttrType.MainWeapon, PlaneAttrType.Shield, PlaneAttrType.MetalTrace, PlaneAttrType.Shield_AttackerCoolDown, PlaneAttrType.MaximumBarrel };
                RefreshAttrModel(planeAttrCalc, attrsList2, AttrList2);
                var attrsList3 = new List<PlaneAttrType>(5) { PlaneAttrType.BlastBomb_MaxDamage, PlaneAttrType.BlastBomb_Radius, PlaneAttrType.PolarMagneticInterference_Range, PlaneAttrType.PolarMagneticInterference_MaxDamage, PlaneAttrType.DisableEnemyTime };
                RefreshAttrModel(planeAttrCalc, attrsList3, AttrList3);
                var attrsList8 = new List<PlaneAttrType>(5) { PlaneAttrType.BulledAttr_Critical, PlaneAttrType.BulledAttr_HealPercent, PlaneAttrType.BulledAttr_SpeedAdd, PlaneAttrType.BulledAttr_SpecialSkillEffectAdd };
                RefreshAttrModel(planeAttrCalc, attrsList8, AttrList8);
                var attrsList4 = new List<PlaneAttrType>(5) { PlaneAttrType.MaximumSpeed, PlaneAttrType.CollisionTime, PlaneAttrType.CoolDownTime, PlaneAttrType.CollisionDamageReduction,  PlaneAttrType.Maneuverability };
                RefreshAttrModel(planeAttrCalc, attrsList4, AttrList4);

                var attrsList5 = new List<PlaneAttrType>(3) { PlaneAttrType.DodgePersent, PlaneAttrType.DodgeRecover, PlaneAttrType.DodgeRecover_Time };
                RefreshAttrModel(planeAttrCalc, attrsList5, AttrList5);
            }
            RefreshAttr();
            RefreshPlaneChar();
            // The key embeds the plane code, for example "planeName_AB1_Des" for code AB1.
            PlaneNameDes = LanguageManager.GetValue("planeName_{0}_Des".FormatWith(_planeCode));
            // Started by name, so the coroutine method must keep this exact name.
            StartCoroutine("DelayToCalcLayOut");
		}

		/// <summary>
		/// Turns the ContentSizeFitter of the scroll content off and back on across two frame ends,
		/// after the new row values are in place. It needs scroll to be set and its content to
		/// carry a ContentSizeFitter.
		/// </summary>
		IEnumerator DelayToCalcLayOut()
		{
			yield return new UnityEngine.WaitForEndOfFrame();
			this.scroll.content.GetComponent<ContentSizeFitter>().enabled = false;
			yield return new UnityEngine.WaitForEndOfFrame();
			this.scroll.content.GetComponent<ContentSizeFitter>().enabled = true;
		}

        /// <summary>
        /// Fills row i of the collection from list[i], so the list order is the display order.
        /// </summary>
        private void RefreshAttrModel(PlaneAttrCalc calc, List<PlaneAttrType> list, UIBinding.Collection<PlaneAttrModel> collection)
        {
            int len = list.Count;
            for (int i = 0; i < len; i++)
            {
                PlaneAttrModel model = UIBinding.UIBindingHelper.GetItem<PlaneAttrModel>(i, collection);
                PlaneAttrType @enum = list[i];
                model.Icon = UIDataUtils.GetPlaneAttrIcon(@enum);
                model.Label = LocalizeUtils.GetPlaneAttrName(@enum);
                // This row shows the sum of its own value and the HpRegen value. For example, 0.3
                // and 0.2 give FormatFloat2(0.5).
                if (@enum == PlaneAttrType.BulledAttr_SpecialSkillEffectAdd)
                {
                    //变异特殊技倍率特殊处理
                    model.Value = UIDataUtils.FormatFloat2(calc.GetAttr(@enum) + calc.GetAttr(PlaneAttrType.HpRegen));
                }
                else
                {
                    model.Value = UIDataUtils.FormatFloat2(calc.GetAttr(@enum));
                }
                model.type = @enum;
                // Looked up again for every row. A non-blank code whose config lists this
                // attribute replaces Value with the boosted result of GetAttrVal on the base
                // value.
                var eggPlane = ProfileMgr.LocalUserProfile.GetShownEggPlane(_planeCode);
                if (!eggPlane.IsNullOrWhiteSpace())
                {
                    var buffData = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlane);
                    model.IsBuffed = buffData.AttrAdds.ContainsKey(model.type);
                    if (model.IsBuffed)
                    {
                        model.Value = UIDataUtils.FormatFloat2(buffData.AttrAdds[model.type].GetAttrVal(calc.GetAttr(@enum)));
                    }
                }
                else
                {
                    model.IsBuffed = false;
                }
            }
        }

        /// <summary>
        /// Returns early when the shown code, which is the egg plane if any and otherwise the base
        /// plane, matches the last build. Level and tech rows are then rebuilt only when that code
        /// changes.
        /// </summary>
        private void RefreshAttr()
        {
            var eggPlane = ProfileMgr.LocalUserProfile.GetShownEggPlane(_planeCode);
            var searchPlaneCode = eggPlane.IsNullOrWhiteSpace() ? _planeCode : eggPlane;
            if (_lastPlaneCode == searchPlaneCode)
            {
                return;
            }
            _lastPlaneCode = searchPlaneCode;
            PlaneAttrCalc maxPlaneAttrCalc = new PlaneAttrCalc();
            maxPlaneAttrCalc.SetPlane(_planeCode);
            maxPlaneAttrCalc.SetMax();
            // The max-build arrays come from the base plane code, while the current score below
            // comes from searchPlaneCode.
            MaxAttrPerArr = maxPlaneAttrCalc.Get6DScoreArr(_scoreTypes.ToArray(), out object[] _);

            PlaneAttrCalc calc;
            // Also hands back, through out, the calculator used for the score, and the spec
            // attribute values below are read from it.
            PlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(searchPlaneCode, out calc);
            AttrPerArr = calc.Get6DScoreArr(_scoreTypes, out object[] strArr);
            ScoreArr = strArr;

            // Running row index. The four fixed rows take 0..3 and spec rows continue from 4.
            int count = 0;
            int planeLevel = ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(_planeCode);
            PlaneEtcInfo info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(_planeCode);

            var classModel = UIBinding.UIBindingHelper.GetItem<PlaneAttrModel>(count++, AttrList);
            classModel.Value = info.Category.ToString();
            classModel.ValueColorIndex = 0;
            classModel.Icon = "Icon_Class";
            classModel.Label = LanguageManager.GetValue("Class");

            var natureModel = UIBinding.UIBindingHelper.GetItem<PlaneAttrModel>(count++, AttrList);
            natureModel.Value = LocalizeUtils.GetPlaneNature(info.Nature);
            natureModel.ValueColorIndex = 0;
            natureModel.Icon = UIDataUtils.GetPlaneNatureIcon(info.Nature);
            natureModel.Label   = LanguageManager.GetValue("Type");

            var levelModel = UIBinding.UIBindingHelper.GetItem<PlaneAttrModel>(count++, AttrList);
            levelModel.Value = planeLevel.ToString();
            // The level value uses colour 1 on theme planes.
            levelModel.ValueColorIndex = IsThemePlane ? 1 : 0;
            levelModel.Icon = "Icon_PlaneLevel";
            levelModel.Label = LanguageManager.GetValue("PlaneLevel2");

            var techModel = UIBinding.UIBindingHelper.GetItem<PlaneAttrModel>(count++, AttrList);
            // The "0.#%" format multiplies by 100 and keeps at most one decimal, so 0.456 shows
            // "45.6%" and 1 shows "100%".
            techModel.Value = $"{ProfileMgr.TechProfile.CaclTechProgress(_planeCode):0.#%}";
            techModel.ValueColorIndex = 0;
            techModel.Icon = "Bottom_Icon_Armory2";
            techModel.Label = LanguageManager.GetValue("TechUpgrade2");

            //经过科技加成计算后，特殊属性需要更新数值，不可以直接读表
            IDictionary<PlaneAttrType, float> specAttrDic = CfgDataCollection.GetPlaneSpecAttrCfgData().GetSpecAttr(_planeCode);
            // Armor and Agility get a relative change and are listed even with a zero config
            // value, but only when their value moved.
            var speedAttrs = new List<PlaneAttrType>() { PlaneAttrType.Armor, PlaneAttrType.Agility };
            // Listed attributes show the plain difference times 100. Others show the change
            // relative to the basic value.
            var percentAttrs = new List<PlaneAttrType>()
            {
                PlaneAttrType.MaximumSpeed,PlaneAttrType.DodgePersent,PlaneAttrType.CollisionDamageReduction,
                PlaneAttrType.Maneuverability, PlaneAttrType.DodgeRecover, PlaneAttrType.DodgeRecover_Time
            };
            foreach (KeyValuePair<PlaneAttrType, float> kvp in specAttrDic)
            {
                PlaneAttrType specAttrType = kvp.Key;
                bool isSpeedAttr = speedAttrs.Contains(specAttrType);
                // Non-speed attributes need a positive config value to be listed.
                if (kvp.Value > 0 || isSpeedAttr)
                {
                    float basicValue = CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(specAttrType);
                    float newValue = calc.GetAttr(specAttrType);
                    //速度属性特殊处理
                    if (!isSpeedAttr || !(UnityEngine.Mathf.Abs(basicValue - newValue) < 0.0001f))
                    {
                        // A row is added for every non-speed attribute, and for a speed attribute
                        // whose value differs from the basic value by at least 0.0001.
                        var specAttrModel = UIBinding.UIBindingHelper.GetItem<PlaneAttrModel>(count, AttrList);
                        specAttrModel.Icon = UIDataUtils.GetPlaneAttrIcon(specAttrType);
                        specAttrModel.ValueColorIndex = 0;
                        specAttrModel.Label = LocalizeUtils.GetPlaneAttrName(specAttrType);
                        if (isSpeedAttr)
                        {
                            // Example: basic 200 and new 230 give (30 / 200) * 100 = 15, shown as
                            // "+15%".
                            specAttrModel.Value = "+" + UIDataUtils.FormatFloat((newValue - basicValue) / basicValue * 100) + "%";
                        }
                        else
                        {
                            // Example of a percent attribute: basic 0.1 and new 0.15 give "+5%".
                            // Example of another attribute: basic 50 and new 60 give (10 / 50) *
                            // 100, shown as "+20%".
                            specAttrModel.Value = percentAttrs.Contains(specAttrType) ? "+" + UIDataUtils.FormatFloat((newValue - basicValue) * 100) + "%" :
                                "+" + UIDataUtils.FormatFloat((newValue - basicValue) / basicValue * 100) + "%";
                        }
                        count++;
                    }
                }
            }

            // Passes the final row count, four fixed rows plus the spec rows, with AttrList.
            PageHepler.RemoveMoreoutItem(count, this.AttrList);
		}

        /// <summary>
        /// Shows trait slots that are Developmented or Locked. Activated slots and any other state
        /// are skipped, and the rows are packed from 0.
        /// </summary>
        void RefreshPlaneChar()
        {
            List<CharacterInfo> charInfos = ProfileMgr.PlaneCharacterProfile.GetPlaneChar(_planeCode);
            PlaneCharacterCfgData planeCharacterCfgData = CfgDataCollection.GetPlaneCharacterCfgData();

            // Without profile data for the plane, the only row is the plane's exclusive trait in
            // its default info, marked Locked.
            if (charInfos == null)
            {
                charInfos = new List<CharacterInfo>();
                PlaneCharacter planeChar = planeCharacterCfgData.GetPlaneExclusiveChar(_planeCode);
                CharacterInfo exclusiveCharInfo = ProfileMgr.PlaneCharacterProfile.GetDefaultCharInfo(planeChar);
                exclusiveCharInfo.SlotState = CharacterSlotState.Locked;
                charInfos.Add(exclusiveCharInfo);

            }
            int count = 0;
            PlaneCharActived = true;
            for (int i = 0; i < charInfos.Count; i++)
            {
                CharacterInfo charInfo = charInfos[i];

                if (charInfo.SlotState == CharacterSlotState.Activated)
                {
                    continue;
                }
                else if (charInfo.SlotState == CharacterSlotState.Developmented || charInfo.SlotState == CharacterSlotState.Locked)
                {
                    PlaneCharacter planeChar = planeCharacterCfgData.GetPlaneCharacterByFullTypeId(charInfo.CharFullTypeId);
                    var model = UIBinding.UIBindingHelper.GetItem<PlaneInfoCharItem>(count, AttrList6);

                    string planeCharName = UIDataUtils.GetPlaneCharName(charInfo.CharFullTypeId);
                    string planeCharAttrDes = UIDataUtils.GetPlaneCharAttrDes(charInfo.CharFullTypeId);

                    model.CharQualityBg = UIDataUtils.GetPlaneCharQualityBg(planeChar.CharQuality);
                    model.CharIcon = UIDataUtils.GetPlaneCharIcon(planeChar.CharTypeId);
                    model.CharQualityIcon = UIDataUtils.GetPlaneCharQualityIcon(planeChar.CharQuality);
                    model.CharName = UIDataUtils.GetPlaneCharName(planeChar.CharFullTypeId);
                    model.Locked = charInfo.SlotState == CharacterSlotState.Locked;
                    // Whether one or two values go into the description depends on the slot's
                    // trait. Each value is formatted through the trait's quality.
                    if (charInfo.PlaneCharacter.NeedDispTwoAttr2UI())
                    {
                        model.CharDes = string.Format(planeCharAttrDes,
                            UIDataUtils.GetPlaneCharValue(planeChar.CharQuality, charInfo.GetValue01Value2UI()),
                            UIDataUtils.GetPlaneCharValue(planeChar.CharQuality, charInfo.GetValue02Value2UI()));
                    }
                    else
                    {
                        model.CharDes = string.Format(planeCharAttrDes,
                            UIDataUtils.GetPlaneCharValue(planeChar.CharQuality, charInfo.GetValue01Value2UI()));
                    }
                    count++;
                }
            }
            PageHepler.RemoveMoreoutItem(count, this.AttrList6);
        }

        /// <summary>
        /// Checks run in a fixed order. First, a shown egg plane resolves to Owner or RentEggPlane
        /// when it can. Then ownership or view mode gives Owner, and the season theme status
        /// decides for theme planes. Earlier sales, push or event planes, unlock rules and early
        /// purchase follow, and Locked is the fallback. An egg plane that is neither owned, rented
        /// nor the active rentable one falls through to the normal checks.
        /// </summary>
        private PlaneState GetPlaneState()
        {
            var eggPlane = ProfileMgr.LocalUserProfile.GetShownEggPlane(_planeCode);
            if(!eggPlane.IsNullOrWhiteSpace())
            {
                EggPlaneExchangeVisible = true;
                if(ProfileMgr.EggPlaneProfile.OwnEggPlane(eggPlane))
                {
                    return PlaneState.Owner;
                }
                if (ProfileMgr.EggPlaneProfile.IsRentingEggPlane(eggPlane))
                {
                    // 租赁期到期界面错误显示租赁中 
                    var activeCfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    // The rent entry is turned into text and parsed as an int before conversion to
                    // server time, so it must hold an integer. A missing active config, or a rent
                    // time at or after the active end time, returns Owner instead of RentEggPlane.
                    if (activeCfg == null || TimeManager.Inst.GetServerTime(int.Parse(ProfileMgr.EggPlaneProfile.RentDic[eggPlane].ToString())) >= activeCfg.EndTime)
                    {
                        return PlaneState.Owner;
                    }
                    EggPlaneState = 1;
                    return PlaneState.RentEggPlane;
                }
                EggPlaneConfig bp = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                // Only the egg plane of the active config can be offered for rent. Setting
                // EggPlaneState to 0 here is what makes OnTapRentPlane start a rental.
                if (bp != null && eggPlane == bp.EggPlaneCode)
                {
                    EggPlaneState = 0;
                    EggBpIcon = UIDataUtils.GetRewardIcon("_R-" +  bp.BlueprintResId, false);
                    EggPlaneRentable = ProfileMgr.EggPlaneProfile.BlueprintNum > 0;
                    return PlaneState.RentEggPlane;
                }
            }
            else
            {
                if (ProfileMgr.EggPlaneProfile.HasDisplayableEggPlane(_planeCode))
                {
                    EggPlaneExchangeVisible = true;
                }
                else
                {
                    EggPlaneExchangeVisible = false;
                }
            }
            if (ProfileMgr.PlaneProfile.IsPlaneOwned(_planeCode) || IsViewMode)
            {
                return PlaneState.Owner;
            }
            double leftTime;
            int seasonmanualstatus = ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(_planeCode, out leftTime);
            // Any positive season status marks a theme plane. Status 3 leads to CanBuy, or SecBuy
            // if the plane was sold before; status 2 gives Owner; any other positive status gives
            // Featured.
            IsThemePlane = seasonmanualstatus > 0;
            if (IsThemePlane)
            {
                if (seasonmanualstatus == 3)
                {
                    if (!(ProfileMgr.GameEtcProfile.IsSelledPlane(_planeCode)))
                    {
                        return PlaneState.CanBuy;
                    }
                    else
                    {
                        return PlaneState.SecBuy;
                    }
                }
                else if (seasonmanualstatus == 2)
                {
                    return PlaneState.Owner;
                }
                else
                {
                    return PlaneState.Featured;
                }
            }

            // A plane sold earlier becomes PushPlane while its date range has not started or when
            // it is an event plane. Otherwise it gives SecBuy.
            if (ProfileMgr.GameEtcProfile.IsSelledPlane(_planeCode))
            {
                PlaneEtcInfo etcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(_planeCode);
                if (etcInfo.AvailableLimt == PlaneAvailableLimit.DateRange && !etcInfo.IsAfterUnlockDate())
                {
                    return PlaneState.PushPlane;
                }
                else if (etcInfo.AvailableLimt == PlaneAvailableLimit.Event)
                {
                    return PlaneState.PushPlane;
                }
                return PlaneState.SecBuy;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().IsPushPlane(_planeCode) ||
                CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(_planeCode).AvailableLimt == PlaneAvailableLimit.Event)
            {
                return PlaneState.PushPlane;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().IsPlaneUnlocked(_planeCode,
                Singleton<UserProfile>.Inst.Level,
                ProfileMgr.MedalProfile.GetCurrentSeasonMedal(),
                ProfileMgr.MapBuildingProfile.IsKilledBoss))
            {
                return PlaneState.CanBuy;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().CanAdvanceBuy(
                _planeCode,
                ProfileMgr.PlaneProfile.IsPlaneOwned))
            {
                return PlaneState.CanBuyEarly;
            }
            return PlaneState.Locked;
        }

        /// <summary>
        /// Sets PlaneInGroup and Sellable and returns true without checking anything.
        /// </summary>
        private bool CanSell()
        {
            PlaneInGroup = IsPlaneInGroup();
            Sellable = IsSellablePlane();
            return true;
        }

        private bool IsPlaneInGroup()
        {
            return GroupUtils.IsPlaneUsedInGroup(_planeCode);
        }

        /// <summary>
        /// Every one of these must hold: switching is allowed, the plane is owned, its sell gold is
        /// nonzero, and no egg plane is shown for it.
        /// </summary>
        private bool IsSellablePlane()
        {
            if (!CanSwitch)
            {
                return false;
            }
            if (!ProfileMgr.PlaneProfile.IsPlaneOwned(_planeCode))
            {
                return false;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(_planeCode).SellGold == 0)
            {
                return false;
            }
            if (!ProfileMgr.LocalUserProfile.GetShownEggPlane(_planeCode).IsNullOrWhiteSpace())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refused with a tip while the player is in a group. Otherwise the camera focuses the
        /// plane, together with its shown egg plane, and plays the close-up.
        /// </summary>
        public void OnTapCamera()
        {
            if (MonoSingleton<Dravinix.Realtime.GroupMgr>.Inst.CurrentGroup != null)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("PreviewPlaneFailedTip", UnityEngine.Color.white);
                return;
            }
            Han.Inst.FocusPlane(_planeCode, ProfileMgr.LocalUserProfile.GetShownEggPlane(_planeCode));
            CameraCloseUp.Inst.Action(true);
        }

        /// <summary>
        /// Checks run in order: owned planes do nothing, scrap unlocks redirect, and theme planes
        /// with status 3 whose push purchase is missing open the theme tip page. Otherwise a
        /// positive flag from GetPurchaseInfo starts the purchase, and zero shows the unlock
        /// message.
        /// </summary>
        public void OnTapBuy()
        {
            if (ProfileMgr.PlaneProfile.IsPlaneOwned(_planeCode))
            {
                return;
            }

            if (UnlockType == PlaneUnlockType.Scrap)
            {
                PageHepler.Redirect(45);
                return;
            }
            
            double _;
            if (ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(_planeCode, out _) == 3 &&
                !ProfileMgr.PushPlaneProfile.IsPushPlaneBuyed(_planeCode))
            {
                PageMgr.ShowTipPage("TipPage_ThemePlane");
                Hide();
                return;
            }
            ResCost cost = ResHelper.CreateEmptyRes();
			// Starts at 0, and only GetPurchaseInfo can raise it. Zero sends the tap to the unlock
			// message.
			int flag = 0;
			CfgDataCollection.GetPlaneEtcInfoCfgData().GetPurchaseInfo(
				_planeCode,
				Singleton<UserProfile>.Inst.Level,
				ProfileMgr.MedalProfile.GetCurrentSeasonMedal(),
				ref flag, ref cost,
				ProfileMgr.GameEtcProfile.IsSelledPlane,
				ProfileMgr.PlaneProfile.IsPlaneOwned,
                ProfileMgr.MapBuildingProfile.IsKilledBoss);
			if (flag > 0)
            {
                // The plane request is sent only after the purchase workflow calls back. The flag
                // from GetPurchaseInfo goes with it and into analytics.
                Singleton<PurchaseWorkflow>.Inst.StartPurchase(cost, () =>
                {
                    // On success the purchase is broadcast, the new-plane page is shown, this page
                    // hides and both analytics events are logged.
                    ProfileMgr.PlaneProfile.PurchasePlane(_planeCode, flag).OnRequestSuccess((JsonRPCResult task) =>
                    {
                        Messenger<string>.Broadcast("PurchasePlaneSuccess", _planeCode);
                        PageHepler.ShowNewPlane(_planeCode, "");
                        Hide();
                        GA.GameAnalysis.GA_PurchasePlane(cost, _planeCode, flag);
                        GA.GameAnalysis.GA_OwnerPlane(_planeCode);
                    });
                }, null, null);
			}
			else
			{
				string msgKey = CfgDataCollection.GetPlaneEtcInfoCfgData().GetUnlockMsg(_planeCode);
				MonoSingletonAC<TipsMgr>.Inst.Create(msgKey);
			}
		}

		public void OnTapPushPlane()
		{
            // Event planes get their own tip, and any other push plane gets the general one.
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(_planeCode).AvailableLimt == PlaneAvailableLimit.Event)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("GetPlaneFromEventTip");
                return;
            }
			MonoSingletonAC<TipsMgr>.Inst.Create("PlaneGetTip");
		}

        /// <summary>
        /// State 0 rents the active egg plane, after checking blueprints and asking for
        /// confirmation. State 1 opens the renew page. Other values do nothing.
        /// </summary>
        public void OnTapRentPlane()
        {
            if(EggPlaneState == 0)
            {
                if(ProfileMgr.EggPlaneProfile.BlueprintNum == 0)
                {
                    // With no blueprints, the dialog's forward button opens the egg plane page at
                    // index 2 instead of renting.
                    DialogPage.Show("NotEnoughEggBlueprint", "NotEnoughEggBlueprintMsg", null, "Cancel", null, "ForwardNow",
                        () => { PageMgr.ShowBasePage("EggPlanePage", PageParam.Hash("index", 2)); }, true, true, null, "H_BTN_Red_S");
                    return;
                }
                var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if (cfg == null)
                {
                    return;
                }
                var eggPlaneCode = cfg.EggPlaneCode;
                string title = "RentEggPlane";
                string msg = LanguageManager.GetValue("RentEggPlaneConfirmMsg", LocalizeUtils.GetPlaneShortName(eggPlaneCode));
                // Clamped at 0 once the end time has passed. For example, 3600 seconds left is
                // under 86400, one day, so the dialog switches to the "Tip" title with the
                // remaining time.
                var timeLeft = Math.Max(0, (float)(cfg.EndTime - TimeManager.Inst.ServerNowTime).TotalSeconds);
                if (timeLeft < 86400f)
                {
                    title = "Tip";
                    msg = LanguageManager.GetValue("RentEggPlaneBeforeEndTip", TimeFormatter.FormatTime(timeLeft));
                }
                DialogPage.Show(title, msg, null, "Cancel", null, "Confirm",
                    () => {
                        // Runs as a blocked request. On success the egg plane is both equipped and
                        // shown for this plane, and then the page refreshes and the camera
                        // refocuses.
                        Client.BlockedRequest("EggPlaneLogic:RentEggPlane", eggPlaneCode, 1).OnRequestSuccess((_) => {
                            ProfileMgr.LocalUserProfile.SetEggPlane(_planeCode, eggPlaneCode);
                            ProfileMgr.LocalUserProfile.SetShownEggPlane(_planeCode, eggPlaneCode);
                            MonoSingletonAC<TipsMgr>.Inst.Create("RentEggPlaneSuccessfulTip");
                            OnRefresh();
                            Han.Inst.FocusPlane(_planeCode, eggPlaneCode);
                        });
                
                    }, true, true, null, "H_BTN_Red_S");
            }
            else if(EggPlaneState == 1)
            {
                PageMgr.ShowPopPage("PopPage_RenewEggPlane");
            }
        }

        /// <summary>
        /// Each check returns with its own tip. In order: the plane is in a group, is a season
        /// experience plane, was picked in today's infinite battle, is an airbase attack plane, or
        /// is a defense plane. Only then does the sell popup open.
        /// </summary>
        public void OnTapSell()
        {
            if (PlaneInGroup)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("UableSellPlaneTip");
                return;
            }
            double _;
            if (ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(_planeCode, out _) > 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("FeaturedPlaneNotSoldTip");
                return;
            }


            if (IsPlaneBeSelectedInTodayInfiniteBattle())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PlaneNotForSellTip"));
                return;
            }

            if (ProfileMgr.AirbaseProfile.IsAirbaseAttackPlane(_planeCode) == true)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AircraftUnablesell_Tip");
                return;
            }
            
            // A null defense list compares as not equal to true, so it counts as not a defense
            // plane.
            if(ProfileMgr.AirbaseProfile.DefensePlanes?.Contains(_planeCode) == true)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("DefenseAircraftUnablesell_Tip");
                return;
            }

            PageMgr.ShowPopPage("PopPage_PlaneSell", PageParam.Hash("planeCode", _planeCode));
        }

        /// <summary>
        /// Returns false when there is no active season, no active item for today's joined group or
        /// no saved choice. Otherwise it checks whether the saved choice list holds this plane.
        /// </summary>
        private bool IsPlaneBeSelectedInTodayInfiniteBattle()
        {
            var info = CfgDataCollection.GetInfiniteBattleCfgData().CheckActiveSeason();
            if (info == null)
                return false;
            var item = info.CheckActiveItem(ProfileMgr.InfiniteBattleProfile.TodayJoinedGroupIndex);
            if (item == null)
                return false;
            var chosenPlanes = ProfileMgr.LocalUserProfile.GetChoosePlanes_InfiniteBattle(item.GetLocalProfileSavePlaneKey());
            if (chosenPlanes != null && chosenPlanes.Contains(_planeCode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Boss unlocks show the boss data's display level rather than the raw unlock argument.
        /// Unlisted unlock types leave the earlier text in place.
        /// </summary>
        private void SetPlaneLockCondition(PlaneEtcInfo etcInfo)
        {
            switch (etcInfo.UnlockType)
            {
                case PlaneUnlockType.Level:
                    PlaneLockCondition = LanguageManager.GetValue("LevelLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.Achievement:
                    PlaneLockCondition = LanguageManager.GetValue("AchievementLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.Boss:
                    Map_BossData data = CfgDataCollection.GetMapBossDataMgr().GetBossData(etcInfo.UnlockArg);
                    PlaneLockCondition = LanguageManager.GetValue("DefeatBossLock", data.displayLev);
                    break;
                case PlaneUnlockType.Medal:
                    PlaneLockCondition = LanguageManager.GetValue("MedalLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.MedalA:
                    PlaneLockCondition = LanguageManager.GetValue("MedalALock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.MedalB:
                    PlaneLockCondition = LanguageManager.GetValue("MedalBLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.MedalC:
                    PlaneLockCondition = LanguageManager.GetValue("MedalCLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.MedalS:
                    PlaneLockCondition = LanguageManager.GetValue("MedalSLock", etcInfo.UnlockArg);
                    break;
                default:
                    break;
            }
        }




        /// <summary>
        /// Steps to the next egg plane after the one shown, in config list order, that is owned or
        /// is the active egg plane. When none follows, the exchange returns to the base plane with
        /// "". Example: with list A, B, C and A shown, B neither owned nor active and C owned, the
        /// result is C. With C shown, the result is "".
        /// </summary>
        public void OnTapEggPlaneExchange()
        {
            int currentIndex = -1;
            var list = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneCodeList(_planeCode);
            var eggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(_planeCode);
            if(eggPlaneCode != "")
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].EggPlaneCode == eggPlaneCode)
                    {
                        currentIndex = i; break;
                    }
                }
            }
            // Stays empty when no later entry qualifies, which means the base plane is shown.
            string eggPlane = "";
            for (int i = currentIndex + 1; i < list.Count; ++i)
            {
                if (ProfileMgr.EggPlaneProfile.OwnEggPlane(list[i].EggPlaneCode))
                {
                    eggPlane = list[i].EggPlaneCode; break;
                }
                var bp = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if(bp != null && list[i].EggPlaneCode == bp.EggPlaneCode)
                {
                    eggPlane = list[i].EggPlaneCode; break;
                }
            }
            ProfileMgr.LocalUserProfile.SetShownEggPlane(_planeCode, eggPlane);
            //如果可用，伴生行动-伴生机则额外装备
            if(ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlane) || eggPlane == "")
            {
                // Reached only when the chosen egg plane can be used or is the base plane.
                // Otherwise the plane is shown but not equipped.
                ProfileMgr.LocalUserProfile.SetEggPlane(_planeCode, eggPlane);
            }
            Han.Inst.FocusPlane(_planeCode, eggPlane);
            OnRefresh();
        }

        /// <summary>
        /// When the egg event ends, an open renew page is hidden and an open confirm dialog gets
        /// its center button pressed, before the page refreshes.
        /// </summary>
        private void OnEggActEnd()
        {
            string[] pageNames = new string[] { "PopPage_RenewEggPlane" };
            foreach (var name in pageNames)
            {
                var page = PageMgr.GetExistedPage(name);
                if (page != null && page.isActiveAndEnabled)
                {
                    page.Hide();
                }
            }
            var confirmPage = PageMgr.GetExistedPage("ConfirmPage") as DialogPage;
            if (confirmPage != null && confirmPage.isActiveAndEnabled)
            {
                confirmPage.OnTapCenterBtn();
            }
            OnRefresh();
        }

        /// <summary>
        /// Unlike SetPlaneLockCondition, boss unlocks here pass the raw unlock argument. Unlisted
        /// unlock types show an empty condition.
        /// </summary>
        public void ShowPlaneLockedPage()
        {
            var etcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(_planeCode);
            string unlockCondition = "";
            switch (etcInfo.UnlockType)
            {
                // 等级
                case PlaneUnlockType.Level:
                    unlockCondition = LanguageManager.GetValue("UnlockCond_level", etcInfo.UnlockArg);
                    break;
                // 进阶成就
                case PlaneUnlockType.Achievement:
                    unlockCondition = LanguageManager.GetValue("UnlockCond_achi", etcInfo.UnlockArg);
                    break;
                // 击溃boss
                case PlaneUnlockType.Boss:
                    unlockCondition = LanguageManager.GetValue("UnlockCond_boss", etcInfo.UnlockArg);
                    break;
                // 勋章x达到y级
                case PlaneUnlockType.Medal:
                    unlockCondition = LanguageManager.GetValue("UnlockCond_medal", etcInfo.UnlockArg);
                    break;
                // 勋章xy达到z级
                case PlaneUnlockType.MedalA:
                    unlockCondition = LanguageManager.GetValue("UnlockCond_medalA", etcInfo.UnlockArg);
                    break;
                // 勋章xyz达到n级
                case PlaneUnlockType.MedalB:
                    unlockCondition = LanguageManager.GetValue("UnlockCond_medalB", etcInfo.UnlockArg);
                    break;
                // 勋章xyzw达到s级
                case PlaneUnlockType.MedalC:
                    unlockCondition = LanguageManager.GetValue("UnlockCond_medalC", etcInfo.UnlockArg);
                    break;
                // 勋章xyzwv达到s级
                case PlaneUnlockType.MedalS:
                    unlockCondition = LanguageManager.GetValue("UnlockCond_medalS", etcInfo.UnlockArg);
                    break;
                default:
                    break;
            }

            DialogPage.Show("PlaneLockedTitle", unlockCondition, string.Empty, "Ok");
        }

        void ExperiencePlane()
        {
            PlaneCategory category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(_planeCode);
            // The required level depends on the plane's category, and players below it get a tip
            // with the required level instead of a request.
            int requirement = CfgDataCollection.GetMiscCfgData().GetThemePlaneExperienceLevel(category);
            if (Singleton<UserProfile>.Inst.Level < requirement)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("FreeTestRequirementTip", requirement));
                return;
            }
            // On success a tip is shown, the analytics event is logged and the page hides.
            ProfileMgr.SeasonManualProfile.StartExperiencePlane(_planeCode).OnRequestSuccess(t =>
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("TestFeaturedPlaneSuccessTip");
                GA.GameAnalysis.GA_SeasonManualPlane(_planeCode, false);
                Hide();
            });
        }

        void ShowThemePlaneBubble()//战机说明需求
        {
            PageHepler.ShowThemePlaneBubble(_planeCode);
        }

        /// <summary>
        /// Moves Han one plane forward in its loop, and OnRefresh then reads the new current plane
        /// code.
        /// </summary>
        public void SwitchNextPlane()
        {
            Han.Inst.SwitchPlaneInLoop(1);
            OnRefresh();
        }

        /// <summary>
        /// Same as SwitchNextPlane but one step back.
        /// </summary>
        public void SwitchPrePlane()
        {
            Han.Inst.SwitchPlaneInLoop(-1);
            OnRefresh();
        }
    }


}
