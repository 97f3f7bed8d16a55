/*
 * Drives the page for the airbase held in ViewOtherAirbaseUtils.OtherAirbaseData. On bring-in it
 * reads which scene the player came from, then fills the alias, the season rank icon, the back
 * icon and the resource bar. OnTapBack uses that stored origin to choose which level to load when
 * leaving, and OnTapRank opens the airbase rank popup.
 */
using UIBinding;

namespace Dravinix
{
    public class AirbaseOtherPage : VelviVo.AbstractPage
    {
        private readonly Property<string> _privateSeasonRankProperty = new Property<string>();
        private readonly Property<string> _privateUserAliasProperty = new Property<string>();
        private readonly Property<string> _privateBackIconProperty = new Property<string>();
        private readonly Collection<VelviVo.EconomyModel> _privateEconomyList = new Collection<VelviVo.EconomyModel>();

        public string SeasonRank
        {
            get { return _privateSeasonRankProperty.GetValue(); }
            set { _privateSeasonRankProperty.SetValue(value); }
        }

        public string UserAlias
        {
            get { return _privateUserAliasProperty.GetValue(); }
            set { _privateUserAliasProperty.SetValue(value); }
        }

        public string BackIcon
        {
            get { return _privateBackIconProperty.GetValue(); }
            set { _privateBackIconProperty.SetValue(value); }
        }

        public Collection<VelviVo.EconomyModel> EconomyList
        {
            get { return _privateEconomyList; }
        }

        /// <summary>
        /// Origin read in OnBringIn; it decides both the back icon and OnTapBack's destination.
        /// </summary>
        private string _lastSceneLevel;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Null when no origin was stored, which leads to the non-rank branches below.
            _lastSceneLevel = SGData.PopString("EnterAirbaseFromWhere", null, SGData.DataScope.Game);
            RefreshBaseInfo();
            RefreshEconomy();
        }

        private void RefreshBaseInfo()
        {
            var airbase = ViewOtherAirbaseUtils.OtherAirbaseData;
            UserAlias = airbase.UserAlias;

            int score = airbase.SeasonScore;
            // Only the rank id from GetProgress is used; its return value is ignored.
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(score, out var rankId);
            SeasonRank = UIDataUtils.GetAirBaseSeasonLevelIcon(rankId);

            if (_lastSceneLevel == "PopPage_AirbaseRank")
            {
                BackIcon = "AirBase_Btn_Back";
            }
            else
            {
                BackIcon = "Icon_Hangar";
            }
        }

        private void RefreshEconomy()
        {
            // Each unlock inserts at the front, so with both unlocked the order is SY, GC, JS,
            // diamond.
            var ecos = new System.Collections.Generic.List<string>() {"JS", "diamond"};
            
            if (ProfileMgr.AirbaseProfile.IsFacilityUnlockForCenterLevel(AirbaseFacilityType.UtilityCoinGachaPar))
            {
                ecos.Insert(0, "GC");
            }
            if (ProfileMgr.AirbaseProfile.IsFacilityUnlockForCenterLevel(AirbaseFacilityType.UtilityCubageGachaPar))
            {
                ecos.Insert(0, "SY");
            }

            VelviVo.PageHepler.Init(EconomyList, ecos.ToArray());
            EconomyList.GetItem(EconomyList.Count - 1).MoreAlign = true;
            VelviVo.PageHepler.RemoveMoreoutItem(ecos.Count, EconomyList);
            for (var i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }

        /// <summary>
        /// Leaves the visit and stores the origin for the next scene. Coming from Level2_Airbase
        /// reloads that level alone; any other origin sets DirectEnterMapUI and loads
        /// Level2_Airbase together with Level2_3D.
        /// </summary>
        public void OnTapBack()
        {
            MnpltHelper.ExitCurrentState();
            ViewOtherAirbaseUtils.ExitAirbase();
            MonoSingleton<BGMController>.Inst.RecoverMainMenuVolume();
            
            SGData.Put("ExitAirbaseToWhere", _lastSceneLevel, SGData.DataScope.Game);
            if (_lastSceneLevel == "Level2_Airbase")
            {
                Utils.LoadLevel("Level2_Airbase");
            }
            else
            {
                SGData.Put("DirectEnterMapUI", 1, SGData.DataScope.Game);
                Utils.LoadLevel("Level2_Airbase", "Level2_3D");
            }
        }

        private void OnTapRank()
        {
            VelviVo.PageMgr.ShowPopPage<VelviVo.PopPage_AirbaseRank>();
        }
    }
}
