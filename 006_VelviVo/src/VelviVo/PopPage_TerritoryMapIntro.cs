/*
 * Introduction page for the territory map that fills seven rule-tip collections from text keys.
 * Two of the collections choose a CN or EN key by server region. Two more choose a new-season key
 * when the season profile reports a new territory season. The bottom area is hidden once in
 * OnCreate, while the title and all the rules are rebuilt each time the page opens.
 */
using UIBinding;
using Dravinix;
using Dravinix.GameFramework;

namespace VelviVo
{
    public class PopPage_TerritoryMapIntro : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Collection<RuleTips> _privateDeclareWarDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateDeclareWarBidDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateEmpireWarDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateAbandonDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateOccupationDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateTerritoryRewardDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateWarZoneDes = new Collection<RuleTips>();
        private readonly BoolProperty _privateHideBottomProperty = new BoolProperty();
        private readonly Property<bool> _privateIsNewSeasonProperty = new Property<bool>();

        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value, false); } }
        public Collection<RuleTips> DeclareWarDes { get { return _privateDeclareWarDes; } }
        public Collection<RuleTips> DeclareWarBidDes { get { return _privateDeclareWarBidDes; } }
        public Collection<RuleTips> EmpireWarDes { get { return _privateEmpireWarDes; } }
        public Collection<RuleTips> AbandonDes { get { return _privateAbandonDes; } }
        public Collection<RuleTips> OccupationDes { get { return _privateOccupationDes; } }
        public Collection<RuleTips> TerritoryRewardDes { get { return _privateTerritoryRewardDes; } }
        public Collection<RuleTips> WarZoneDes { get { return _privateWarZoneDes; } }
        public bool HideBottom { get { return _privateHideBottomProperty.GetValue(); } set { _privateHideBottomProperty.SetValue(value, false); } }
        public bool IsNewSeason { get { return _privateIsNewSeasonProperty.GetValue(); } set { _privateIsNewSeasonProperty.SetValue(value, false); } }

        public override void OnCreate()
        {
            HideBottom = true;
        }

        public override void OnBringIn()
        {
            // IsNewSeason is set to true on every opening; the rule keys below depend on
            // SeasonProfile.IsTerritoryNewSeason, not on this property.
            IsNewSeason = true;
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("EmpireWarMapTitle"));
            // Only the empire war and declare war rules depend on the server region; every region
            // other than CN gets the EN key.
            RuleTipsFactory.InitRules(EmpireWarDes, GameConfig.Region == ServerRegion.CN ? "EmpireWarDes_CN" : "EmpireWarDes_EN");
            RuleTipsFactory.InitRules(DeclareWarBidDes, "DeclareWarBidDes");
            RuleTipsFactory.InitRules(OccupationDes, "OccupationDes");
            RuleTipsFactory.InitRules(AbandonDes, "AbandonTerritoryDes");
            RuleTipsFactory.InitRules(TerritoryRewardDes, ProfileMgr.SeasonProfile.IsTerritoryNewSeason ? "TerritoryResetDes_New" : "TerritoryResetDes");
            RuleTipsFactory.InitRules(DeclareWarDes, GameConfig.Region == ServerRegion.CN ? "DeclareWarDes_CN" : "DeclareWarDes_EN");
            RuleTipsFactory.InitRules(WarZoneDes, ProfileMgr.SeasonProfile.IsTerritoryNewSeason ? "WarZoneDes_New" : "WarZoneDes");
        }
    }
}
