// The game's own group-invite bubble, written in its plainest form from its callers (InviteTipsMgr, TutorialUtils, PopPage_Versus).
using System.Collections.Generic;

namespace VelviVo
{
    /// <summary>
    /// Surface page showing one group invite (Param "msg"). While it waits for an answer, further
    /// invites queue in InviteTipsMgr; refusing closes it and lets the manager show the next one.
    /// </summary>
    public class Bubble_InviteTips : AbstractPage
    {
        public Dictionary<string, object> Msg { get; private set; }

        /// <summary>True from the moment an invite is shown until it is answered.</summary>
        public bool Waiting { get; private set; }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Msg = Param.TryPopGet<Dictionary<string, object>>("msg", null);
            Waiting = Msg != null;
        }

        public override void OnRefresh()
        {
            OnBringIn();
            base.OnRefresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            Waiting = false;
            base.OnDismiss(destroyed);
        }

        public void OnTapDisagree()
        {
            Waiting = false;
            Hide(true);
            InviteTipsMgr.Inst.OnDisagree();
        }
    }
}
