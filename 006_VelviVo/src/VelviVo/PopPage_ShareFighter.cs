/*
 * Shows a shared plane. Refresh takes a PlaneShareArgs from the page parameters and fills the
 * name, score, progress, grade, level, character slots and medal stars. OnTapTopBtn picks one of
 * four equipment types, and EquipRefresh shows that equipment. Opening the page records the plane
 * codes the scene was focused on, focuses the shared plane and plays the camera close-up.
 * OnDismiss focuses the recorded plane again, and OnTapClose calls the close-up with false and
 * returns to the previous page.
 */
using Dravinix;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
namespace VelviVo
{
    public class PopPage_ShareFighter : AbstractPage
    {
        /// <summary>
        /// Set only by Refresh. When Param is empty, Refresh returns early and the value from an
        /// earlier opening is kept.
        /// </summary>
        private PlaneShareArgs PlaneShareArgs;
        /// <summary>
        /// Codes of the plane focused before this page opened, restored in OnDismiss.
        /// </summary>
        private string currentPlaneCode;
        private string currentEggPlaneCode;

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get { return this._privateTitleProperty.GetValue(); }
            set { this._privateTitleProperty.SetValue(value, false); }
        }

        public UIBinding.Collection<PlaneCharSloatItem> PlaneCharList { get; } = new UIBinding.Collection<PlaneCharSloatItem>();

        private readonly UIBinding.Property<float> _privateProgressProperty = new UIBinding.Property<float>();

        public float Progress
        {
            get { return this._privateProgressProperty.GetValue(); }
            set { this._privateProgressProperty.SetValue(value, false); }
        }
        private readonly UIBinding.Property<string> _privateProgressLabelProperty = new UIBinding.Property<string>();

        public string ProgressLabel
        {
            get { return this._privateProgressLabelProperty.GetValue(); }
            set { this._privateProgressLabelProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();

        public string PlaneName
        {
            get { return this._privatePlaneNameProperty.GetValue(); }
            set { this._privatePlaneNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<int> _privatePlaneScoreProperty = new UIBinding.Property<int>();

        public int PlaneScore
        {
            get { return this._privatePlaneScoreProperty.GetValue(); }
            set { this._privatePlaneScoreProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateGradeImgProperty = new UIBinding.Property<string>();

        public string GradeImg
        {
            get { return this._privateGradeImgProperty.GetValue(); }
            set { this._privateGradeImgProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privatePlaneLevelProperty = new UIBinding.Property<string>();

        public string PlaneLevel
        {
            get { return this._privatePlaneLevelProperty.GetValue(); }
            set { this._privatePlaneLevelProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();

        public int ActiveIndex
        {
            get { return this._privateActiveIndexProperty.GetValue(); }
            set { this._privateActiveIndexProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateExistProperty = new UIBinding.Property<bool>();

        public bool Exist
        {
            get { return this._privateExistProperty.GetValue(); }
            set { this._privateExistProperty.SetValue(value, false); }
        }
        private readonly UIBinding.Property<string> _privateBKGProperty = new UIBinding.Property<string>();

        public string BKG
        {
            get { return this._privateBKGProperty.GetValue(); }
            set { this._privateBKGProperty.SetValue(value, false); }
        }
        private readonly UIBinding.Property<string> _privateEquipmentNameProperty = new UIBinding.Property<string>();

        public string EquipmentName
        {
            get { return this._privateEquipmentNameProperty.GetValue(); }
            set { this._privateEquipmentNameProperty.SetValue(value, false); }
        }
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();

        public string Icon
        {
            get { return this._privateIconProperty.GetValue(); }
            set { this._privateIconProperty.SetValue(value, false); }
        }
        private readonly UIBinding.Property<string> _privateEquipAttrProperty = new UIBinding.Property<string>();

        public string EquipAttr
        {
            get { return this._privateEquipAttrProperty.GetValue(); }
            set { this._privateEquipAttrProperty.SetValue(value, false); }
        }
        private readonly UIBinding.Property<string> _privateItemTypeProperty = new UIBinding.Property<string>();

        public string ItemType
        {
            get { return this._privateItemTypeProperty.GetValue(); }
            set { this._privateItemTypeProperty.SetValue(value, false); }
        }
        private readonly UIBinding.Property<string> _privateNatureIconProperty = new UIBinding.Property<string>();

        public string NatureIcon
        {
            get { return this._privateNatureIconProperty.GetValue(); }
            set { this._privateNatureIconProperty.SetValue(value, false); }
        }
        private readonly UIBinding.Property<bool> _privateNatureIconActiveProperty = new UIBinding.Property<bool>();

        public bool NatureIconActive
        {
            get { return this._privateNatureIconActiveProperty.GetValue(); }
            set { this._privateNatureIconActiveProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateShowStar1Property = new UIBinding.Property<bool>();

        public bool ShowStar1
        {
            get { return this._privateShowStar1Property.GetValue(); }
            set { this._privateShowStar1Property.SetValue(value, false); }
        }
        private readonly UIBinding.Property<bool> _privateShowStar2Property = new UIBinding.Property<bool>();

        public bool ShowStar2
        {
            get { return this._privateShowStar2Property.GetValue(); }
            set { this._privateShowStar2Property.SetValue(value, false); }
        }
        private readonly UIBinding.Property<bool> _privateShowStar3Property = new UIBinding.Property<bool>();

        public bool ShowStar3
        {
            get {
                return this._privateShowStar3Property.GetValue();
            }
            set { this._privateShowStar3Property.SetValue(value, false); }
        }

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("PlaneShare"));
        }

        public override void OnBringIn()
        {
            // Refresh must run first, because EquipRefresh (through OnTapTopBtn) and the focus
            // call both read PlaneShareArgs. The page always opens on tab 0, the fuel tank.
            Refresh();
            OnTapTopBtn(0);
            // Read before the shared plane is focused, so OnDismiss can focus these again.
            currentPlaneCode = Han.InstAC.CurrentPlaneCode;
            currentEggPlaneCode = Han.InstAC.CurrentEggPlaneCode;
            ParticleUnit.StopAndRemoveExistedParticles("NewPlane");
            Han.InstAC.FocusPlane(PlaneShareArgs.RealPlaneCode, PlaneShareArgs.EggPlaneCode);
            Han.Inst.Active3DCamera(true);
            CameraCloseUp.Inst.Play(true);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Han.InstAC.FocusPlane(currentPlaneCode, currentEggPlaneCode);
        }

        private void Refresh()
        {
            // With no parameters, all displayed values stay as they were.
            if (Param.Count <= 0)
                return;

            PlaneShareArgs = Param.TryPopGet<PlaneShareArgs>("PlaneShareArgs", null);

            // The egg code is used when it is not blank, otherwise the real code. Only the name
            // uses this choice; category, slots and focus use the real code.
            string planeCode = PlaneShareArgs.EggPlaneCode.IsNullOrWhiteSpace() ? PlaneShareArgs.RealPlaneCode : PlaneShareArgs.EggPlaneCode;
            PlaneName = LocalizeUtils.GetPlaneFullName(planeCode);
            PlaneScore = PlaneShareArgs.PlaneScore;
            Progress = PlaneShareArgs.Progress;
            // The "0%" format multiplies by 100 and rounds. For example, 0.756 shows as "76%".
            ProgressLabel = $"{PlaneShareArgs.Progress:0%}";

            var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(PlaneShareArgs.RealPlaneCode);
            GradeImg = UIDataUtils.GetBlueprintCategoryIcon(category);

            // Joins the localized "Level", a full-width colon, and the "Lev" text formatted with
            // the level number.
            PlaneLevel = LanguageManager.GetValue("Level") + "：" + LanguageManager.GetValue("Lev", PlaneShareArgs.PlaneLevel);

            GradeImg = "Sp_" + category;
            PlaneCharRefresh();
            MedalRefresh();
        }

        private void PlaneCharRefresh()
        {
            List<CharacterInfo> dataInfoList = PlaneShareArgs.PlaneChar;
            // The slot count comes from plane config for the real code, or 4 when there is no
            // entry.
            int itemCnt = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(PlaneShareArgs.RealPlaneCode)?.PlaneCharCnt ?? 4;
            for (int i = 0; i < itemCnt; i++)
            {
                PlaneCharSloatItem Item = UIBinding.UIBindingHelper.GetItem<PlaneCharSloatItem>(i, PlaneCharList);
                Item.IsShared = true;
                //是否为有角色
                if (dataInfoList != null && dataInfoList.Count > i)
                {
                    // Slots with an index below the character count get that character, and the
                    // rest are initialised empty. For example, 4 slots and 2 characters fill slots
                    // 0 and 1 and leave 2 and 3 empty. Characters beyond the slot count are not
                    // shown.
                    Item.InitInfo(dataInfoList[i], i, PlaneShareArgs.RealPlaneCode);
                }
                else
                {
                    Item.Init(i, PlaneShareArgs.RealPlaneCode);
                }

            }
            // Called with the slot count after the loop has filled the first itemCnt items.
            PageHepler.RemoveMoreoutItem(itemCnt, PlaneCharList);
        }

        private void MedalRefresh()
        {
            List<int> djList = PlaneShareArgs.MedalList;
            // MedalList needs at least three entries, or the indexer throws. Each star shows when
            // its value is positive.
            ShowStar1 = djList[0] > 0;
            ShowStar2 = djList[1] > 0;
            ShowStar3 = djList[2] > 0;
        }

        /// <summary>
        /// Maps the tab index to an equipment type: 0 fuel tank, 1 engine, 2 fuselage, 3 airfoil.
        /// </summary>
        private EquipmentType[] typeList = new EquipmentType[] { EquipmentType.FuelTank, EquipmentType.Engine, EquipmentType.Fuselage, EquipmentType.Airfoil };

        private void EquipRefresh()
        {
            EquipmentType type = typeList[ActiveIndex];
            // The indexer throws if this type was missing from "_deq". A present key with a null
            // or empty value counts as no equipment.
            string equipStr = PlaneShareArgs.Equipment[type];
            Exist = !string.IsNullOrEmpty(equipStr);
            if (!Exist)
            {
                // The message receives the localized name of the empty equipment type.
                ItemType = LanguageManager.GetValue("NoEuipmentInstall", LanguageManager.GetValue(type.ToString()));
                return;
            }
            // All remaining values come from the equipment string parsed here.
            var equipInfo = EquipmentRecordIndexDetail.DissectToDetail(equipStr);
            EquipmentName = LocalizeUtils.GetEquipmentName(equipInfo);
            var icon = UIDataUtils.GetEquipmentNatureIcon(equipInfo.nature);
            bool hasIcon = !string.IsNullOrEmpty(icon);
            // The nature icon is hidden when the lookup returns nothing, and NatureIcon keeps its
            // previous value.
            NatureIconActive = hasIcon;
            if (hasIcon)
            {
                NatureIcon = icon;
            }
            Icon = UIDataUtils.GetEquipmentIcon(equipInfo);
            // The background name is built from the level. For example, level 3 gives "Tab_Bg_03".
            BKG = "Tab_Bg_0" + equipInfo.level;
            var effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(equipInfo.equipType, equipInfo.effectIdx);
            var equipAttrValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(equipInfo.code, equipInfo.level, equipInfo.idxInLevel, equipInfo.effectIdx);
            // The attribute value is treated as a fraction. For example, 0.5 shows as "+50%".
            EquipAttr = LocalizeUtils.GetEquipmentEffect(effect) + " +" + (equipAttrValue * 100).ToString() + "%";

        }

        public void OnTapTopBtn(params object[] param)
        {
            // param[0] must be a boxed int within 0 to 3, or the cast or the typeList lookup
            // throws.
            ActiveIndex = (int)param[0];
            EquipRefresh();
        }

        protected override void OnTapClose()
        {
            // Announces that the tech page is being left. The close-up started in OnBringIn with
            // true is called here with false, before PageMgr returns to the previous page.
            Messenger<bool>.Broadcast("MSG_InTechPage", false);
            CameraCloseUp.Inst.Play(false);
            PageMgr.ReturnPage();
        }
    }
}
