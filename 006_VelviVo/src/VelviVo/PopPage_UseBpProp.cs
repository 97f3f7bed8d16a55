/*
 * Popup that shows one blueprint-related resource, picked by the resId page parameter, and lets
 * the player use it. OnBringIn derives the related plane category from the id. It then fills the
 * icon, category label and colour, owned amount, a level-based limit, title, description and
 * particle effect. The confirm button checks the amount held in OwnAmt. With none, it shows a
 * message chosen by the id and the page stays open. Otherwise it hides itself and passes the id to
 * SelectBp2Exchange on the blueprint page, if that page already exists.
 */
using UIBinding;
using Dravinix;
using UnityEngine;
using Dravinix.CfgData;

namespace VelviVo
{
    public class PopPage_UseBpProp : AbstractPage
    {
        private Property<string>     _privateTitleProperty = new Property<string>();
        private Property<string>     _privateTipProperty = new Property<string>();
        private Property<string>     _privateIconProperty = new Property<string>();
        private Property<string>     _privateCatNameProperty = new Property<string>();
        private ColorProperty        _privateCatColorProperty = new ColorProperty();
        private IntProperty          _privateOwnAmtProperty = new IntProperty();
        private IntProperty          _privateLimitAmtProperty = new IntProperty();
        private Property<string>     _privateParticleNameProperty = new Property<string>();
        /// <summary>
        /// Set from _resId in OnBringIn and reused by OnTapConfirm to format its messages.
        /// </summary>
        private PlaneCategory _curCategory;
        private string        _resId;

        [AutoBind("./Image_Property/Text_Title", BindingComponent.Text_Text)]
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        
        [AutoBind("./Text_PropInfo", BindingComponent.Text_Text)]
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Property/Image_Icon", BindingComponent.Image_Sprite)]
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Property/Text_Category", BindingComponent.Text_Text)]
        public string CatName
        {
            get { return _privateCatNameProperty.GetValue(); }
            set { _privateCatNameProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Property/Text_Category", BindingComponent.Text_Color)]
        public Color CatColor
        {
            get { return _privateCatColorProperty.GetValue(); }
            set { _privateCatColorProperty.SetValue(value); }
        }

        [AutoBind("./Text_Have", BindingComponent.Text_Text)]
        public int OwnAmt
        {
            get { return _privateOwnAmtProperty.GetValue(); }
            set { _privateOwnAmtProperty.SetValue(value); }
        }
        
        [AutoBind("./Text_Have1", BindingComponent.Text_Text)]
        public int LimitAmt
        {
            get { return _privateLimitAmtProperty.GetValue(); }
            set { _privateLimitAmtProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Property/ParticleSystem", BindingComponent.ParticleSystem_AssetName)]
        public string ParticleName
        {
            get { return _privateParticleNameProperty.GetValue(); }
            set { _privateParticleNameProperty.SetValue(value); }
        }
        
        /// <summary>
        /// Nothing is set at creation, because all content depends on the resId passed each time
        /// the page is brought in.
        /// </summary>
        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            _resId       = Param.TryPopGet("resId", string.Empty);
            // The category may come back as PlaneCategory.Null, and OnTapConfirm checks for that
            // to choose between two scroll messages.
            _curCategory = _resId.GetRelatedPlaneCategory();
            Icon         = _resId.GetCostSprite(false);

            // These two ids show no category label. Every other id shows the localized level text
            // for its category.
            CatName = _resId == "LTJZ_RY" || _resId == "CJJB"
                              ? string.Empty
                              : LanguageManager.GetValue("Lev", _curCategory);
            CatColor   = _curCategory.GetBlueprintCategoryColor(true);
            OwnAmt     = ProfileMgr.MiscResProfile.GetResAmount(_resId);
            // The limit depends on the player's current level as well as on the id.
            LimitAmt   = CfgDataCollection.GetBpPropMiscCfgData().GetLimitAmount(_resId, Singleton<UserProfile>.Inst.Level);
            Title      = _resId.GetBlueprintPropName().ToTitleUpper();
            Tip        = _resId.GetBlueprintResDesc();
            ParticleName = _resId.GetParticleName();
        }

        
        [AutoBind("./Button_Get", BindingComponent.Button_Event)]
        private void OnTapConfirm()
        {
            // OwnAmt is the value read in OnBringIn, so the check uses the amount the player had
            // when the page opened.
            if (OwnAmt <= 0)
            {
                // This check is separate from the prefix chain below, but "CJJB" starts with
                // neither prefix, so at most one tip appears. An id that matches none of the three
                // cases shows no tip and still returns.
                if (_resId == "CJJB")
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("NoSuperGoldTip"));
                }

                if (_resId.StartsWith("LTZHK_"))
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("NotEnoughBlueprintCard", _curCategory));
                }
                else if (_resId.StartsWith("LTJZ_"))
                {
                    // A Null category picks the random-scroll message. Otherwise the message is
                    // formatted with the category.
                    TipsMgr.Inst.Create(
                        LanguageManager.GetValue(_curCategory != PlaneCategory.Null
                                                     ? "NotEnoughBlueprintScroll"
                                                     : "NotEnoughRandomBlueprintScroll"
                                               , _curCategory));
                }

                return;
            }

            Hide(true);
            // The blueprint page is only fetched if it already exists. When it is not open, hiding
            // this page is the only effect.
            var blueprintPage = PageMgr.GetExistedPage("Alteration_BlueprintPage") as Alteration_BlueprintPage;
            if (blueprintPage != null)
            {
                blueprintPage.SelectBp2Exchange(_resId);
            }
        }
    }
}
