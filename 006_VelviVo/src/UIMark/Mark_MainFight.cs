/*
 * Shows a numbered badge when the player reaches either PvP unlock level, driven only by the
 * level-up message, and hides it on Record.
 */
using UnityEngine;
using Dravinix;

namespace UIMark
{
    public class Mark_MainFight : UGUIMark
    {
        [MarkTag(ConstMark.WuShengZhanHighestRank, false)]
        void OnLevelUp(int level)
        {
            ActiveTip(level == GameFuncMgr.Pvp1Limit || level == GameFuncMgr.Pvp2Limit ? 1 : 0);
        }

        /// <summary>
        /// This does not call the base, so the shared refresh messages are never subscribed for
        /// this mark.
        /// </summary>
        protected override void AddEventListener()
        {
            Messenger<int>.AddListener("UserLevelUp", OnLevelUp);
        }

        protected override void RemoveEventListener()
        {
            Messenger<int>.RemoveListener("UserLevelUp", OnLevelUp);
        }
        
        public override void Refresh() {}

        public override void Record()
        {
            DeActiveTip();
        }
    }
}
