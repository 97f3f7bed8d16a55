// The game's own new-plane lottery activity page, written in its plainest form from its callers (OA_Activity, PopPage_OA).
using VelviVo;

namespace Dravinix
{
    public class Activity_NewPlaneLottery : AbstractPage
    {
        /// <summary>True while a draw animation plays; the activity pop-up will not switch away meanwhile.</summary>
        public bool IsInAnim { get; set; }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            IsInAnim = false;
        }
    }
}
