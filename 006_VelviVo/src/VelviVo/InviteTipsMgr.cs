/*
 * Shows game invite messages as an invite bubble page, or drops them when the player is in a
 * group, outside Level2, on an active skip button or in a story dialog. The first bubble shown is
 * kept as the reference page. While that page reports Waiting, new messages queue instead of
 * showing. OnDisagree shows the next queued message, and DisagreeAll empties the queue before
 * declining the current bubble.
 */
using System.Collections.Generic;
using Dravinix;
using Dravinix.Realtime;
using Object=UnityEngine.Object;

namespace VelviVo
{
    public class InviteTipsMgr : MonoSingletonAC<InviteTipsMgr>
    {
        private Queue<Dictionary<string, object>> _inviteMsgs = new Queue<Dictionary<string, object>>();
        private Bubble_InviteTips _tipsPage;

        public void ShowInviteTips(Dictionary<string, object> msg)
        {
            // Blocked messages are dropped outright, not queued for later.
            if (GroupUtils.InGroup() ||
                !MonoSingleton<Level2>.Exist() ||
                HangarGuider.Inst.skipGo.activeSelf ||
                PageMgr.IsPageActive("StoryDialog_UGUI"))
            {
                return;
            }
            
            if (!_tipsPage)
            {
                _tipsPage = ShowTips(msg);
            }
            else
            {
                // Later messages are shown through ShowTips without replacing the stored page
                // reference.
                if (_tipsPage.Waiting)
                {
                    _inviteMsgs.Enqueue(msg);
                    return;
                }
                ShowTips(msg);
            }
        }

        private static Bubble_InviteTips ShowTips(Dictionary<string, object> msg)
        {
            return PageMgr.ShowSurfacePage("Bubble_InviteTips", PageParam.Hash("msg", msg)) as Bubble_InviteTips;
        }

        public void ClearInvites()
        {
            _inviteMsgs.Clear();
        }
        
        public void OnDisagree()
        {
            if(_inviteMsgs.Count != 0)
            {
                var msg = _inviteMsgs.Dequeue();
                ShowTips(msg);
            }
        }

        public void DisagreeAll()
        {
            _inviteMsgs.Clear();
            if (_tipsPage != null)
            {
                _tipsPage.OnTapDisagree();
            }
        }
        
        public bool HasMoreInvite()
        {
            return _inviteMsgs.Count != 0;
        }

        protected override void Construct()
        {
            gameObject.name = GetType().ToString();
        }

        protected override void Release()
        {
        }
    }
}
