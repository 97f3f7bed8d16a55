/*
 * Shows the anniversary event popup: when shown, it formats the configured start and end times as
 * a "year.month.day" range. The go-to handler closes the popup and opens the anniversary base
 * page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;

namespace VelviVo
{
	public class PopPage_Anniversary : AbstractPage
	{
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
		public string Time { get { return _privateTimeProperty.GetValue(); } set { _privateTimeProperty.SetValue(value); } }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            var cfgData = CfgDataCollection.GetAnniversaryManualCfgData();
            Time = string.Format("{0:yyyy.M.d}~{1:yyyy.M.d}", cfgData.StartTime, cfgData.EndTime);
        }

        /// <summary>
        /// The popup is hidden before the base page is shown, so the base page does not open
        /// underneath it.
        /// </summary>
        private void OnTapGoto()
        {
            Hide(true);
            PageMgr.ShowBasePage("AnniversaryPage");
        }
    }
}
