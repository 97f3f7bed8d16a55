/*
 * Fills the bubble's seven bound strings each time it is brought in. Territories 1 to 4 and the
 * center territory (index 5) get their basic scores, and the produce and fight scores come after
 * them, all read from ProfileMgr.TeamProfile. GetFormart wraps every number in parentheses. The
 * values are read again on every bring-in, so the bubble shows the profile as it stands at that
 * moment and does not update while it stays open.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class TerritoryPointBubble : AbstractBubble
    {
        [Property("TerritoryI")] public string TerritoryI { get; set; }
        [Property("TerritoryII")] public string TerritoryII { get; set; }
        [Property("TerritoryIII")] public string TerritoryIII { get; set; }
        [Property("TerritoryIV")] public string TerritoryIV { get; set; }
        [Property("CenterTerritory")] public string CenterTerritory { get; set; }
        [Property("ProducePoint")] public string ProducePoint { get; set; }
        [Property("BattlePoint")] public string BattlePoint { get; set; }
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            // Indices 1 to 4 feed TerritoryI to TerritoryIV in order, and index 5 feeds
            // CenterTerritory below.
            TerritoryI = GetFormart(ProfileMgr.TeamProfile.GetTerritoryBasicScore(1));
            TerritoryII = GetFormart(ProfileMgr.TeamProfile.GetTerritoryBasicScore(2));
            TerritoryIII = GetFormart(ProfileMgr.TeamProfile.GetTerritoryBasicScore(3));
            TerritoryIV = GetFormart(ProfileMgr.TeamProfile.GetTerritoryBasicScore(4));
            CenterTerritory = GetFormart(ProfileMgr.TeamProfile.GetTerritoryBasicScore(5));
            ProducePoint = GetFormart(ProfileMgr.TeamProfile.GetTerritoryProduceScore());
            BattlePoint = GetFormart(ProfileMgr.TeamProfile.TerritoryFightScore);
        }

        /// <summary>
        /// Wraps the number in parentheses with no padding or grouping, so 120 becomes "(120)" and
        /// -3 becomes "(-3)".
        /// </summary>
        private string GetFormart(int num)
        {
            return "(" + num.ToString() + ")";
        }
        
        /// <summary>
        /// Backing binding objects for the seven [Property] strings above, one per bound name.
        /// </summary>
        readonly Property<string> _privateTerritoryIProperty = new Property<string>();
        readonly Property<string> _privateTerritoryIIProperty = new Property<string>();
        readonly Property<string> _privateTerritoryIIIProperty = new Property<string>();
        readonly Property<string> _privateTerritoryIVProperty = new Property<string>();
        readonly Property<string> _privateCenterTerritoryProperty = new Property<string>();
        readonly Property<string> _privateProducePointProperty = new Property<string>();
        readonly Property<string> _privateBattlePointProperty = new Property<string>();
    }
}
