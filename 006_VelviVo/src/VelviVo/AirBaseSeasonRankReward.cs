/*
 * A bindable icon-and-count entry in a season rank reward list. ResId is kept beside the shown
 * Icon and Num so that a tap can open the resource bubble for that id.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class AirBaseSeasonRankReward : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string> ();

        private readonly Property<string> _privateNumProperty = new Property<string> ();
        public string ResId;
        public string Icon { get => _privateIconProperty.GetValue (); set => _privateIconProperty.SetValue (value); }
        public string Num { get => _privateNumProperty.GetValue (); set => _privateNumProperty.SetValue (value); }
        public void ClickIcon()
        {
            PageHepler.ShowResBubble(ResId, BubbleDirection.Default);
        }
    }
}
