/*
 * Bound row model for the plane selection lists. Each public property wraps a UIBinding property
 * read by the list view, and three plain fields carry the plane code, egg plane code and rent
 * cost. FillData fills an owned-list row: sprite, ownership, name, selection, number and score
 * come from the egg plane code when one is given, or from the plane code otherwise. Category,
 * level and category icon come from the base plane code either way. Rent rows are filled field by
 * field by the selection page instead.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Dravinix;
using PageParam = System.Collections.Generic.KeyValuePair<string, object>;

namespace VelviVo
{
    public class SelectInfiniteBattlePlaneItem : UIBinding.ItemContext
    {
        //自动生成部分
        public string PlaneSprite
        {
            get { return _privatePlaneSpriteProperty.GetValue(); }
            set { _privatePlaneSpriteProperty.SetValue(value, false); }
        }

        /// <summary>
        /// For an egg row this means the egg plane can be used, not that the base plane is owned.
        /// </summary>
        public bool Owned
        {
            get { return _privateOwnedProperty.GetValue(); }
            set { _privateOwnedProperty.SetValue(value, false); }
        }

        public string PlaneName
        {
            get { return _privatePlaneNameProperty.GetValue(); }
            set { _privatePlaneNameProperty.SetValue(value, false); }
        }

        public bool Selected
        {
            get { return _privateSelectedProperty.GetValue(); }
            set { _privateSelectedProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Holds "No.n" for a selected row and an empty string otherwise. The selection page
        /// rewrites it when the pick order changes.
        /// </summary>
        public string IndexNum
        {
            get { return _privateIndexNumProperty.GetValue(); }
            set { _privateIndexNumProperty.SetValue(value, false); }
        }

        public string LevelSprite
        {
            get { return _privateLevelSpriteProperty.GetValue(); }
            set { _privateLevelSpriteProperty.SetValue(value, false); }
        }

        public string PlaneLevelHint
        {
            get { return _privatePlaneLevelHintProperty.GetValue(); }
            set { _privatePlaneLevelHintProperty.SetValue(value, false); }
        }

        public Color CategoryColor
        {
            get { return _privateCategoryColorProperty.GetValue(); }
            set { _privateCategoryColorProperty.SetValue(value, false); }
        }

        public string CategorySprite
        {
            get { return _privateCategorySpriteProperty.GetValue(); }
            set { _privateCategorySpriteProperty.SetValue(value, false); }
        }

        public string Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value, false); }
        }

        public bool IsRectPlane
        {
            get { return _privateIsRectPlaneProperty.GetValue(); }
            set { _privateIsRectPlaneProperty.SetValue(value, false); }
        }

        public string RentResIocn
        {
            get { return _privateRentResIocnProperty.GetValue(); }
            set { _privateRentResIocnProperty.SetValue(value, false); }
        }

        public int RentResNum
        {
            get { return _privateRentResNumProperty.GetValue(); }
            set { _privateRentResNumProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privatePlaneSpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateOwnedProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateSelectedProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privateIndexNumProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLevelSpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneLevelHintProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<Color> _privateCategoryColorProperty = new UIBinding.Property<Color>();
        private readonly UIBinding.Property<string> _privateCategorySpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateScoreProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateIsRectPlaneProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privateRentResIocnProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateRentResNumProperty = new UIBinding.Property<int>();

        /// <summary>
        /// Only set on rent rows. It is passed to the pay confirmation and to the purchase.
        /// </summary>
        public ResCost RentResCost;
        public string PlaneCode;
        /// <summary>
        /// Empty for base rows and set for egg rows. IsEggPlane is derived from it.
        /// </summary>
        public string EggPlaneCode;
        public void FillData(string planeCode,string eggPlaneCode,List<string> curSelectedPlaneCodeList)
        {
            if (string.IsNullOrEmpty(eggPlaneCode))
            {
                PlaneSprite = UIDataUtils.GetBlueprintPlaneTexturePath(planeCode);
                Owned = ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode);
                PlaneName = LocalizeUtils.GetPlaneShortName(planeCode);
                // A code in the saved list still shows unselected if the plane is not owned,
                // because Owned is combined into the check.
                Selected = curSelectedPlaneCodeList !=null && curSelectedPlaneCodeList.Contains(planeCode)&& Owned;
                // Example: with the list [P1, P2] and planeCode P2, the label is "No.2".
                IndexNum = Selected?"No."+(curSelectedPlaneCodeList.IndexOf(planeCode)+1):"";
                Score = ((int)ProfileMgr.PlaneProfile.GetPlaneScore(planeCode, out _, true, default(PlaneScoreType))).ToString();
            }
            else
            {
                
                PlaneSprite = UIDataUtils.GetBlueprintPlaneTexturePath(eggPlaneCode);
                Owned = ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneCode);
                PlaneName = LocalizeUtils.GetPlaneShortName(eggPlaneCode);
                Selected = curSelectedPlaneCodeList !=null && curSelectedPlaneCodeList.Contains(eggPlaneCode)&& Owned;
                IndexNum = Selected?"No."+(curSelectedPlaneCodeList.IndexOf(eggPlaneCode)+1):"";
                Score = ((int)ProfileMgr.PlaneProfile.GetPlaneScore(eggPlaneCode, out _, true, default(PlaneScoreType))).ToString();
            }
            
            // Category and level come from the base plane even for egg rows, so an egg row shows
            // its base plane's level.
            var category =  CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
            LevelSprite = UIDataUtils.GetBlueprintLevelBgSprite(category);
            PlaneLevelHint = LanguageManager.GetValue("Lev", ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(planeCode));
            // Unowned rows get a white category color instead of the category's own color.
            if (Owned)
            { 
                CategoryColor = UIDataUtils.GetBlueprintCategoryIconColor(category);
            }
            else
            {
                CategoryColor = Color.white;
            }

            CategorySprite = UIDataUtils.GetBlueprintCategoryIcon(category);
            PlaneCode = planeCode;
            EggPlaneCode = eggPlaneCode;
            // Marks this as an owned-list row. Rent rows set the flag to true.
            IsRectPlane = false;
        }

        /// <summary>
        /// True for rows filled with a non-empty egg plane code. The selection page uses it to
        /// decide which code to store.
        /// </summary>
        public bool IsEggPlane
        {
            get { return !string.IsNullOrEmpty(EggPlaneCode); }
        }



        //自动生成部分结束
    }
}
