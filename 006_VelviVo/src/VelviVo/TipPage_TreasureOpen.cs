/*
 * Treasure open tip page that stores the season id and a dark background flag when created, and
 * syncs the treasure open record with the page record profile every time it is brought in.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class TipPage_TreasureOpen : AbstractPage
    {
        private readonly UIBinding.IntProperty _privateSeasonIdProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateBgDarkProperty = new UIBinding.BoolProperty();

        public int SeasonId
        {
            get { return ((UIBinding.Property<int>)this._privateSeasonIdProperty).GetValue(); }          
            set { ((UIBinding.Property<int>)this._privateSeasonIdProperty).SetValue(value); }
        }
        public bool BgDark
        {
            get { return ((UIBinding.Property<bool>)this._privateBgDarkProperty).GetValue(); }
            set { ((UIBinding.Property<bool>)this._privateBgDarkProperty).SetValue(value); }
        }

        public override void OnCreate()
        {
            SeasonId = ProfileMgr.SeasonManualProfile.GetSeasonId();
            // Computed only in OnCreate, so a season change is not picked up on later bring-ins;
            // ids 26 and above set it.
            BgDark = SeasonId >= 26;
        }
        public override void OnBringIn()
        {
            ProfileMgr.PageRecordProfile.SyncTreasureOpenRecord();
        }
    }
}
