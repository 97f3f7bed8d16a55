/*
 * Sets the sprite names from the popped imgId (default 3): the background gets bubble_3 and the
 * arrow the next number, bubble_4.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class AttrBubble : GeneralBubble
    {
        [Bindable] public string ImgBg { get; set; }
        [Bindable] public string ImgArrow { get; set; }

        public override void OnBringIn()
        {
            base.OnBringIn();
            var imgId = Param.TryPopGet("imgId", 3);
            ImgBg = $"bubble_{imgId}";
            ImgArrow = $"bubble_{imgId + 1}";
        }
    }
}
