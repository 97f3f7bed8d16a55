/*
 * Bound model for the equipment intro sub-page. Six string properties hold the title, message and
 * four hint texts that PopPage_EquipmentIntroPage writes in OnCreate. OnTapOK does not close this
 * sub-page directly; it hides the enclosing PopPage_EquipmentHelpPage.
 */
namespace VelviVo
{
    public class PopPage_EquipmentIntroPageModel : AbstractModel
    {
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateMsgProperty = new UIBinding.Property<string>();
        public string Msg
        {
            get => _privateMsgProperty.GetValue();
            set => _privateMsgProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateHint_EngineProperty = new UIBinding.Property<string>();
        public string Hint_Engine
        {
            get => _privateHint_EngineProperty.GetValue();
            set => _privateHint_EngineProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateHint_ArmorProperty = new UIBinding.Property<string>();
        public string Hint_Armor
        {
            get => _privateHint_ArmorProperty.GetValue();
            set => _privateHint_ArmorProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateHint_RadarProperty = new UIBinding.Property<string>();
        public string Hint_Radar
        {
            get => _privateHint_RadarProperty.GetValue();
            set => _privateHint_RadarProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateHint_CraneProperty = new UIBinding.Property<string>();
        public string Hint_Crane
        {
            get => _privateHint_CraneProperty.GetValue();
            set => _privateHint_CraneProperty.SetValue(value);
        }

        /// <summary>
        /// The page is passed straight to AbstractModel; this model keeps no reference of its own.
        /// </summary>
        public PopPage_EquipmentIntroPageModel(AbstractPage basePage) : base(basePage) {
        }

        public void OnTapOK()
        {
            // Hide is called only when a help page is returned and it is currently shown;
            // otherwise the tap does nothing.
            var abstractPageByEquipmentHelp = PageMgr.GetExistedPage("PopPage_EquipmentHelpPage");
            if (abstractPageByEquipmentHelp != null && abstractPageByEquipmentHelp.Shown)
                PageMgr.Hide("PopPage_EquipmentHelpPage");
        }
    }
}
