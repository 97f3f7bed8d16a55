/*
 * A selectable plane entry in a list. InitInfo resolves the given code through PlaneCodeMgr into a
 * base plane code and an optional egg-variant code. It then fills the name, level, score, nature
 * icon, texture and egg icon, and resets Selected and LevelColor. It ends with RefreshForbid,
 * which marks the plane forbidden when the current group's restriction rejects it. The resolved
 * planeCode is kept so OnTapTheme and later RefreshForbid calls work on it.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using VelviVo;
using Dravinix.Realtime;

namespace VelviVo
{

    public class PlaneChooseItem : ItemContext
    {
        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneLevelProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateSelectedProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsOverHaulingProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsThemePlaneProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.ColorProperty _privateLevelColorProperty = new UIBinding.ColorProperty();
        private readonly UIBinding.Property<int> _privateScoreProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateTypeIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateEggActIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateIsForbidProperty = new UIBinding.Property<bool>();

        #region UIBindingProperty

        public string PlaneName
        {
            get => _privatePlaneNameProperty.GetValue();
            set => _privatePlaneNameProperty.SetValue(value);
        }

        public string PlaneIcon
        {
            get => _privatePlaneIconProperty.GetValue();
            set => _privatePlaneIconProperty.SetValue(value);
        }

        public string PlaneLevel
        {
            get => _privatePlaneLevelProperty.GetValue();
            set => _privatePlaneLevelProperty.SetValue(value);
        }

        public bool Selected
        {
            get => _privateSelectedProperty.GetValue();
            set => _privateSelectedProperty.SetValue(value);
        }

        public bool IsOverHauling
        {
            get => _privateIsOverHaulingProperty.GetValue();
            set => _privateIsOverHaulingProperty.SetValue(value);
        }

        public bool IsThemePlane
        {
            get => _privateIsThemePlaneProperty.GetValue();
            set => _privateIsThemePlaneProperty.SetValue(value);
        }

        public Color LevelColor
        {
            get => _privateLevelColorProperty.GetValue();
            set => _privateLevelColorProperty.SetValue(value);
        }

        public int Score
        {
            get => _privateScoreProperty.GetValue();
            set => _privateScoreProperty.SetValue(value);
        }

        public string TypeIcon
        {
            get => _privateTypeIconProperty.GetValue();
            set => _privateTypeIconProperty.SetValue(value);
        }

        public string EggActIcon
        {
            get => _privateEggActIconProperty.GetValue();
            set => _privateEggActIconProperty.SetValue(value);
        }

        public bool IsForbid
        {
            get => _privateIsForbidProperty.GetValue();
            set => _privateIsForbidProperty.SetValue(value);
        }


        #endregion
        /// <summary>
        /// Holds the resolved code from InitInfo; eggPlaneCode is filled through the out parameter
        /// and is empty or null for a plain plane.
        /// </summary>
        public string planeCode;
        public string eggPlaneCode;

        public void InitInfo(string _planeCode, bool overHauling, bool isThemePlane, int lev = -1)
        {
            planeCode = PlaneCodeMgr.GetRealPlaneCode(_planeCode, out eggPlaneCode);
            // Name, score and texture use the code as passed in, while nature, level, theme bubble
            // and restriction use the resolved planeCode.
            PlaneName = LocalizeUtils.GetPlaneName(_planeCode, eggPlaneCode);
            Selected = false;
            IsOverHauling = overHauling;
            IsThemePlane = isThemePlane;
            LevelColor = Color.white;
            Score = ProfileMgr.PlaneProfile.GetPlaneScore(_planeCode);

            PlaneNature nature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(planeCode);
            // A lev of -1 means the displayed level is looked up from the profile; any other value
            // is shown as given.
            PlaneLevel = LanguageManager.GetValue("Lev", lev == -1 ? ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(planeCode) : lev);
            TypeIcon = UIDataUtils.GetPlaneNatureIcon(nature);


            PlaneIcon = UIDataUtils.GetPlaneTexturePath(_planeCode);

            if (!string.IsNullOrEmpty(eggPlaneCode))
            {
                // Egg planes never show the theme marker even when isThemePlane is true; their
                // icon comes from the egg attribute config.
                IsThemePlane = false;                      //彩蛋飞机不显示主题。
                EggPlaneAttrAddCfgItem cfg = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneCode);
                EggActIcon = cfg.Icon;
            }
            else
            {
                // Cleared so that an item reused for a plain plane drops the previous egg icon.
                EggActIcon = "";
            }

            RefreshForbid();
        }



        public void OnTapTheme()
        {
            PageHepler.ShowThemePlaneBubble(planeCode);
        }


        public void RefreshForbid()
        {
            // Forbidden only when the code is non-empty, a group is current, and that group
            // rejects the plane; with no current group nothing is forbidden.
            IsForbid = !string.IsNullOrEmpty(planeCode) && MonoSingleton<GroupMgr>.Inst.CurrentGroup != null && !MonoSingleton<GroupMgr>.Inst.CurrentGroup.CheckPlaneRestriction(planeCode);
        }
    }
}
