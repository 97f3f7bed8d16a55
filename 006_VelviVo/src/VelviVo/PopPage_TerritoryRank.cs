/*
 * A territory ranking popup with three sub-pages (current, history and hall of fame) chosen by tab
 * index. On bring-in it opens the history tab when the page record says the last world dominator
 * should be shown, and the current tab otherwise.
 */
using System.Collections.Generic;
using Dravinix;

namespace VelviVo
{
    public class PopPage_TerritoryRank : AbstractPage
    {
        private readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();

        public int ActiveIndex
        {
            get => _privateActiveIndexProperty.GetValue();
            set => _privateActiveIndexProperty.SetValue(value, false);
        }



        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            if (ProfileMgr.PageRecordProfile.NeedShowLastWorldDominator())
            {
                ClickTabBtn(new object[] { 1 });
            }
            else
            {
                ClickTabBtn(new object[] { 0 });
            }
        }

        /// <summary>
        /// Order matters: ActiveIndex indexes this list directly, so 0, 1 and 2 map to current,
        /// history and hall of fame.
        /// </summary>
        List<string> subPageNames = new List<string>() { "TerritoryRank_Current", "TerritoryRank_History", "TerritoryRank_HallOfFame" };
        /// <summary>
        /// param[0] must be a boxed int from 0 to 2. An empty array is ignored and leaves the
        /// active tab unchanged.
        /// </summary>
        public void ClickTabBtn(object[] param)
        {
            if (param.Length > 0)
            {
                ActiveIndex = (int)param[0];
                ShowTabPage(subPageNames[ActiveIndex]);
            }
        }
    }
}
