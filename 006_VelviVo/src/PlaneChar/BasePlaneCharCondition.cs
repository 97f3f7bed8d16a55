/*
 * Base for the tests that switch plane characteristics on. A subclass supplies the check, and an
 * optional parent condition must also hold. The lists of players entering and leaving the
 * condition, plus a meet count, are exposed to the characteristic that owns it.
 */
namespace PlaneChar
{
    using System.Collections.Generic;
    using static Game;
    using GameController;
    using UnityEngine;

    public abstract class BasePlaneCharCondition
    {
        private BasePlaneCharCondition ParentCondition;
        protected PlayerPlaneAction player;
        protected List<PlayerPlaneAction> MeetConditionsPlayers = new List<PlayerPlaneAction>();
        protected List<PlayerPlaneAction> OutMeetConditionsPlayers = new List<PlayerPlaneAction>();
        /// <summary>
        /// Stays 0 unless a subclass sets it; counted characteristics multiply their bonus by it.
        /// </summary>
        protected int MeetCnt;

        public BasePlaneCharCondition(PlayerPlaneAction player)
        {
            this.player = player;
        }

        public void SetParentCondition(BasePlaneCharCondition parentCondition)
        {
            ParentCondition = parentCondition;
        }
        
        /// <summary>
        /// Only the parent's own test is used, so a grandparent is not consulted. When the parent
        /// fails, &amp;&amp; skips this condition's test.
        /// </summary>
        public bool MeetConditions()
        {
            bool parentResult = true;

            if (ParentCondition != null)
            {
                parentResult = ParentCondition.MeetTheConditions();
            }

            return parentResult && MeetTheConditions();
        }

        protected abstract bool MeetTheConditions();

        /// <summary>
        /// Both getters return the live lists, so a caller's Clear empties the condition's own
        /// state.
        /// </summary>
        public List<PlayerPlaneAction> GetMeetConditionsPlayers()
        {
            return MeetConditionsPlayers;
        }

        public List<PlayerPlaneAction> GetOutMeetConditionsPlayers()
        {
            return OutMeetConditionsPlayers;
        }

        public virtual void ClearMeetConditionsPlayers()
        {
            if (MeetConditionsPlayers != null)
            {
                MeetConditionsPlayers.Clear();
            }
        }

        public virtual void ClearOutMeetConditionsPlayers()
        {
            if (OutMeetConditionsPlayers != null)
            {
                OutMeetConditionsPlayers.Clear();
            }
        }

        public int GetMeetCnt()
        {
            return MeetCnt;
        }
    }
}
