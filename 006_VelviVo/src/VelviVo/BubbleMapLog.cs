/*
 * Shows a bubble whose title and message come from its page parameters each time it is brought in.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class BubbleMapLog : AbstractBubble
    {
        protected readonly Property<string> _privateTitleProperty = new Property<string>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateMsgProperty = new Property<string>();

        public string Msg
        {
            get { return _privateMsgProperty.GetValue(); }
            set { _privateMsgProperty.SetValue(value); }
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            // Reads the "title" and "msg" entries after the base setup and converts each with
            // ToString.
            Title = Param["title"].ToString();
            Msg = Param["msg"].ToString();
        }
    }

}
