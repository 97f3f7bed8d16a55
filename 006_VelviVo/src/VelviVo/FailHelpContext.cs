// The game's own bound list item for one "how to get stronger" hint on the defeat page (own code written from its users).
using UIBinding;

namespace VelviVo
{
    public class FailHelpContext : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Property<string> _privateDescProperty = new Property<string>();

        // Page opened on the level screen after the player taps this hint.
        public int RedirectPageId;

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }

        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value, false); }
        }

        public string Desc
        {
            get { return _privateDescProperty.GetValue(); }
            set { _privateDescProperty.SetValue(value, false); }
        }
    }
}
