/*
 * Spring festival activity page: on each bring-in it fills its time and description, and its Go
 * button opens SpringFestActPage as a base page.
 */
using Cysharp.Threading.Tasks;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)][ActivityType(ActivityType.SpringFestAct)]
    public class Activity_SpringFestAct : AbstractPage
    {
        public string Des
        {
            get
            {
                return _privateDesProperty.GetValue();
            }
            set
            {
                _privateDesProperty.SetValue(value, false);
            }
        }

        public string Time
        {
            get
            {
                return _privateTimeProperty.GetValue();
            }
            set
            {
                _privateTimeProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateDesProperty = new Property<string>();

        private readonly Property<string> _privateTimeProperty = new Property<string>();


        public override void OnCreate()
        {
        }

        /// <summary>
        /// The description key "SpringFestActDes" is fixed here and is not read from the activity's
        /// tag.
        /// </summary>
        public override void OnBringIn()
        {
            this.Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.SpringFestAct);
            this.Des = LocalizeUtils.GetActivityDes("SpringFestActDes");
        }

        public void OnTapGo()
        {
            PageMgr.ShowBasePage("SpringFestActPage");
        }
    }
}
