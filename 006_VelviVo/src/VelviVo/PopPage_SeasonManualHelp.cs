/*
 * Help popup describing the season manual. OnCreate sets the title, loads the config and fixes the
 * alias text and alias type, storing the type as the int value of
 * PayVariantSelector.AliasType.ONLY_PAY. OnBringIn resolves the season and refreshes five
 * description lists, each from its own language key, through SimpleHelpDesContext.RefreshList.
 */
using VelviVo;
using cfgdata;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
[ShowEvent]
    public class PopPage_SeasonManualHelp : AbstractPage
	{
		/// <summary>
		/// Used only to supply SeasonId on each bring-in.
		/// </summary>
		private SeasonManualCfgSeason season;
		private SeasonManualCfgData sznManCfg;

		public string Title
		{
			get { return _privateTitleProperty.GetValue(); }
			set { _privateTitleProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateTitleProperty = new Property<string>();
		public int SeasonId
		{
			get { return _privateSeasonIdProperty.GetValue(); }
			set { _privateSeasonIdProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateSeasonIdProperty = new IntProperty();
		/// <summary>
		/// Each list property is getter-only over a readonly field, so the view always sees one
		/// collection instance and RefreshList receives that same instance every time.
		/// </summary>
		public Collection<SimpleHelpDesContext> PlaneList
		{
			get { return _privatePlaneList; }
		}
        private readonly Collection<SimpleHelpDesContext> _privatePlaneList = new Collection<SimpleHelpDesContext>();
		public Collection<SimpleHelpDesContext> LevelList
		{
			get { return _privateLevelList; }
		}
        private readonly Collection<SimpleHelpDesContext> _privateLevelList = new Collection<SimpleHelpDesContext>();
		public Collection<SimpleHelpDesContext> BuyLevelList
		{
			get { return _privateBuyLevelList; }
		}
        private readonly Collection<SimpleHelpDesContext> _privateBuyLevelList = new Collection<SimpleHelpDesContext>();
		public Collection<SimpleHelpDesContext> GainPrivilegeList
		{
			get { return _privateGainPrivilegeList; }
		}
        private readonly Collection<SimpleHelpDesContext> _privateGainPrivilegeList = new Collection<SimpleHelpDesContext>();
		public Collection<SimpleHelpDesContext> PrivilegeList
		{
			get { return _privatePrivilegeList; }
		}
        private readonly Collection<SimpleHelpDesContext> _privatePrivilegeList = new Collection<SimpleHelpDesContext>();
		public int AliasType
		{
			get { return _privateAliasTypeProperty.GetValue(); }
			set { _privateAliasTypeProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateAliasTypeProperty = new IntProperty();
		public string UserAlias
		{
			get { return _privateUserAliasProperty.GetValue(); }
			set { _privateUserAliasProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateUserAliasProperty = new Property<string>();

		public override void OnCreate()
		{
			this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SeasonGuideIntroTitle"));
			this.sznManCfg = CfgDataCollection.GetSeasonManualCfgData();

			this.UserAlias = LanguageManager.GetValue("AcePassPriovilegeDes_Nickname");
			this.AliasType = (int) PayVariantSelector.AliasType.ONLY_PAY;
		}

		public override void OnBringIn()
		{
			double timestamp = TimeManager.Inst.ServerTimestamp;
			this.season = this.sznManCfg.GetSeasonAtGivenTime(timestamp);
            // Falls back to the profile's saved season when none covers the server time. The id
            // read below has no null check, so one of the two lookups must succeed.
            if(this.season == null)
            {
                this.season = this.sznManCfg.GetSeasonById(ProfileMgr.SeasonManualProfile.GetSeasonId());
            }

            this.SeasonId = season.id;

            // The lists are refreshed on every bring-in rather than once in OnCreate, so
            // RefreshList runs again each time the popup opens.
            SimpleHelpDesContext.RefreshList(this.PlaneList, "SeasonFeaturedPlaneDes");
            SimpleHelpDesContext.RefreshList(this.LevelList, "GuideLevelDes");
            SimpleHelpDesContext.RefreshList(this.BuyLevelList, "PurchaseLevelDes");
            SimpleHelpDesContext.RefreshList(this.GainPrivilegeList, "OpenAcePassDes");
            SimpleHelpDesContext.RefreshList(this.PrivilegeList, "AcePassPrivilegeDes");
		}
    }
}
