/*
 * A countdown popup that exposes an integer Time for binding and a Silence flag that is turned on
 * at creation. SetTime clamps negative input to 0 and plays the territory-battle tick sound only
 * when the shown value actually changes.
 */
using Dravinix;

namespace VelviVo
{
    public class PopPage_TerritoryCountTime : AbstractPage
    {
        private readonly UIBinding.IntProperty _privateTimeProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateSilenceProperty = new UIBinding.BoolProperty();

        public int Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value, false);
        }


        public bool Silence
        {
            get => _privateSilenceProperty.GetValue();
            set => _privateSilenceProperty.SetValue(value, false);
        }
        public override void OnCreate()
        {
            Silence = true;
        }

        public override void OnBringIn()
        {
        }

        /// <summary>
        /// Example: with Time at 3, SetTime(3) plays no tick, SetTime(2) ticks once, and
        /// SetTime(-4) shows 0 and ticks only if Time was not already 0.
        /// </summary>
        public void SetTime(int time)
        {
            if (time < 0)
            {
                time = 0;
            }
            if (Time != time) AudioUtils.TerritoryBattleStartTick();
            Time = time;
        }
    }
}
