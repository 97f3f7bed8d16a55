/*
 * Models plane characteristics: configured attribute bonuses given to a player plane either for a
 * fixed time or while a condition holds. Characteristics form a chain through Component, and each
 * public call also handles the chained one, so the head of the chain answers for all of them.
 * IntervalUpdate activates, refreshes or expires each link and returns true when any link's state
 * or timing changed. Active links add their bonuses to attribute totals and to hit damage for T_51
 * links, and they supply the info dictionaries used for reporting.
 */
namespace PlaneChar
{
    using GameController;
    using System.Collections.Generic;
    using Dravinix;
    using UnityEngine;

    public class BasePlaneChar
    {
        /// <summary>
        /// True between AffectAttr and CancelAffectAttr. Attribute totals and hit damage count only
        /// active links.
        /// </summary>
        public bool Active { get; protected set; }
        /// <summary>
        /// The server timestamp at which a timed bonus ends; it is not used when IgnoreTime is set.
        /// </summary>
        public int EndTime { get; protected set; }

        /// <summary>
        /// The next characteristic in the chain, visited by each public call.
        /// </summary>
        private BasePlaneChar Component;

        public PlaneCharacter PlaneCharacter;
        public float PlayerChar01Value;
        public float PlayerChar02Value;
        public PlayerPlaneAction PlayerPlane;
        protected BasePlaneCharCondition Condition;

        protected List<CharAffected> CharAffecteds = new List<CharAffected>();
        /// <summary>
        /// True when the configured Time is 0. The bonus then never expires and drops only when its
        /// condition fails or the plane dies.
        /// </summary>
        protected bool IgnoreTime = false;
        /// <summary>
        /// The condition's meet count captured at the last AffectAttr; a different live count makes
        /// IntervalUpdate reapply the bonus.
        /// </summary>
        protected int MeetCnt;

        /// <summary>
        /// Circle characteristics act on other players through OnAffecting and are left out of the
        /// plane's own info list.
        /// </summary>
        private bool MAffect2Other
        {
            get
            {
                return this.PlaneCharacter.PlaneCharDispType == PlaneCharDispType.Circle;
            }
        }

        public BasePlaneChar(PlaneCharacter planeCharacter, int level, PlayerPlaneAction playerPlane, PlaneCharacterMiscCfgData miscCfgData)
        {
            PlaneCharacter = planeCharacter;
            IgnoreTime = PlaneCharacter.Time == 0;

            PlayerChar01Value = PlaneCharacter.GetValue01(level, miscCfgData);

            // The second value is read only when the characteristic shows two attributes.
            // Otherwise it stays 0, which also keeps the second bonus out of CharAffecteds below.
            if (PlaneCharacter.NeedDispTwoAttr2UI())
            {
                PlayerChar02Value = PlaneCharacter.GetValue02(level, miscCfgData);
            }
            else
            {
                PlayerChar02Value = 0;
            }

            PlayerPlane = playerPlane;
            Active = false;

            CharAffected charAffected = new CharAffected(planeCharacter.PlaneAttrType, PlayerChar01Value);
            CharAffecteds.Add(charAffected);

            if (planeCharacter.PlaneAttrType_2 != PlaneAttrType.None &&
                PlayerChar02Value != 0)
            {
                charAffected = new CharAffected(planeCharacter.PlaneAttrType_2, PlayerChar02Value);
                CharAffecteds.Add(charAffected);
            }

            // Runs last because the condition factory is given PlayerPlane and PlayerChar02Value,
            // both of which are set above.
            SetCondition();
        }

        public void SetComponent(BasePlaneChar planeChar)
        {
            Component = planeChar;
        }

        /// <summary>
        /// Updates the chained link first, then this one. Without a condition, only expiry is
        /// checked. If the condition is met, an inactive link activates, an active timed Stay link
        /// restarts its timer every tick, and a changed meet count reapplies the bonus; otherwise
        /// the timer is checked. If the condition is unmet, an active untimed link switches off at
        /// once, while a timed one runs until its EndTime.
        /// </summary>
        public virtual bool IntervalUpdate()
        {
            bool result = false;

            if (Component != null)
            {
                result = Component.IntervalUpdate();
            }

            if (Condition == null)
            {
                if (!IgnoreTime)
                {
                    if (CalcuActiveTime())
                    {
                        return true;
                    }
                }

                return result;
            }

            if (Condition.MeetConditions())
            {
                // Runs on every tick the condition holds, even before activation, so the effects
                // on other players follow the condition.
                OnAffecting();

                if (!Active)
                {
                    AffectAttr();
                    return true;
                }
                else
                {
                    if (PlaneCharacter.PlaneCharDispType == PlaneCharDispType.Stay && !IgnoreTime)
                    {
                        AffectAttr();
                        return true;
                    }
                    else
                    {
                        if (Condition != null && MeetCnt != Condition.GetMeetCnt())
                        {
                            AffectAttr();
                            return true;
                        }
                        else
                        {
                            if (!IgnoreTime)
                            {
                                if (CalcuActiveTime())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (Active)
                {
                    if (IgnoreTime)
                    {
                        CancelAffectAttr();
                    }
                    else
                    {
                        return CalcuActiveTime() || result;
                    }

                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Only active links can expire. In offline mode a timed link's end is frozen while game
        /// time is paused, and the tick that resumes reports a change instead of checking expiry.
        /// </summary>
        bool CalcuActiveTime()
        {
            if (Active)
            {
                if (BattleContext.IsOfflineMode && !IgnoreTime)
                {
                    if (TimeEx.IsPaused)
                    {
                        if (!paused)
                        {
                            PauseTime();
                        }
                    }
                    else
                    {
                        if (paused)
                        {
                            ResumeTime();
                            return true;
                        }
                    }
                }

                if (paused)
                    return false;

                // Expires once the timestamp reaches EndTime; with EndTime 1030, the tick at 1030
                // switches the link off.
                if (EndTime - GetCurTimeStamp() <= 0)
                {
                    CancelAffectAttr();
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// The timestamp at which the current pause began.
        /// </summary>
        int pausedTime;
        bool paused;
        void PauseTime()
        {
            paused = true;
            pausedTime = GetCurTimeStamp();
        }

        void ResumeTime()
        {
            paused = false;
            // Extends the end by the paused span. For example, EndTime 1000, paused at 990 and
            // resumed at 1010 gives 1030, which keeps the 10 remaining units.
            EndTime += GetCurTimeStamp() - pausedTime;
        }

        /// <summary>
        /// A T_00 link applies immediately on the plane, while other ids wait for their own
        /// trigger; the whole chain is visited.
        /// </summary>
        public virtual void AffectOnPlane()
        {
            if (GetCurConId() == "T_00")
            {
                AffectAttr();
            }

            if (Component != null)
            {
                Component.AffectOnPlane();
            }
        }
        
        /// <summary>
        /// T_11 and T_12 links apply at game start, and T_12 links apply again on revive below.
        /// </summary>
        public virtual void AffectOnStartGame()
        {
            if (GetCurConId() == "T_11" || GetCurConId() == "T_12")
            {
                AffectAttr();
            }
            
            if (Component != null)
            {
                Component.AffectOnStartGame();
            }
        }
        
        public virtual void AffectOnRevive()
        {
            if (GetCurConId() == "T_12")
            {
                AffectAttr();
            }
            
            if (Component != null)
            {
                Component.AffectOnRevive();
            }
        }

        /// <summary>
        /// Switches off this link and every chained one.
        /// </summary>
        public virtual void Die()
        {
            CancelAffectAttr();

            if (Component != null)
            {
                Component.Die();
            }
        }

        protected virtual void SetCondition()
        {
            Condition = ConditionManager.GetPlaneCharCondition(GetCurConId(), this.PlayerPlane, PlayerChar02Value);
        }

        /// <summary>
        /// Each call restarts a timed bonus: a Time of 30 at timestamp 1000 sets EndTime to 1030.
        /// The meet count is recorded so that IntervalUpdate can spot changes.
        /// </summary>
        protected virtual void AffectAttr()
        {
            Active = true;

            if (!IgnoreTime)
            {
                EndTime = PlaneCharacter.Time + GetCurTimeStamp();
            }

            if (Condition != null)
            {
                MeetCnt = Condition.GetMeetCnt();   
            }
        }

        /// <summary>
        /// For circle characteristics, removes this characteristic from players who left the
        /// condition, then empties that list, and adds it to players who meet the condition, keyed
        /// by this plane's HashCode. The list of players who meet it is not cleared here.
        /// </summary>
        protected virtual void OnAffecting()
        {
            if (Condition == null)
            {
                return;
            }
            
            if (MAffect2Other)
            {
                List<PlayerPlaneAction> outMeetConditionsPlayers = Condition.GetOutMeetConditionsPlayers();
                if (outMeetConditionsPlayers != null)
                {
                    foreach (PlayerPlaneAction player in outMeetConditionsPlayers)
                    {
                        player.PlaneCharManager.RemovePlaneCharsByOther(PlayerPlane.HashCode, this);
                    }

                    Condition.ClearOutMeetConditionsPlayers();
                }

                List<PlayerPlaneAction> meetConditionsPlayers = Condition.GetMeetConditionsPlayers();
                if (meetConditionsPlayers != null)
                {
                    foreach (PlayerPlaneAction player in meetConditionsPlayers)
                    {
                        player.PlaneCharManager.AddPlaneCharsByOther(PlayerPlane.HashCode, this);
                    }
                }
            }
        }

        /// <summary>
        /// Resetting MeetCnt means a later change check starts from zero.
        /// </summary>
        protected virtual void CancelAffectAttr()
        {
            Active = false;
            MeetCnt = 0;
        }

        protected int GetCurTimeStamp()
        {
            // Server time truncated to an int; EndTime and the pause arithmetic use this value.
            return (int)TimeManager.Inst.ServerTimestamp;
        }

        /// <summary>
        /// Chained links are added before this one. Circle links are skipped, and inactive links
        /// are still listed with "at" set to false.
        /// </summary>
        public virtual void GetActivatePlaneChars(ref List<object> result)
        {
            if (Component != null)
            {
                Component.GetActivatePlaneChars(ref result);
            }

            if (!MAffect2Other) 
            {
                result.Add(GetPlaneCharActivedInfo());
            }
        }

        /// <summary>
        /// The keys are id, add, add2, et, it, phc and at. "dis" appears only when disabled is
        /// true, and "mcnt" only for an active, counted, non-disabled link that has a condition.
        /// </summary>
        public Dictionary<string, object> GetPlaneCharActivedInfo(bool disabled = false)
        {
            Dictionary<string, object> info = new Dictionary<string, object>();
            info.Add("id", PlaneCharacter.CharFullTypeId);
            info.Add("add", PlayerChar01Value);
            info.Add("add2", PlayerChar02Value);
            info.Add("et", EndTime);
            info.Add("it", IgnoreTime);
            info.Add("phc", PlayerPlane.HashCode);
            info.Add("at", Active);

            if (disabled)
            {
                info.Add("dis", disabled);
            }

            if (Condition != null && PlaneCharacter.NeedCalcMeetCnt() && !disabled)
            {
                if (Active)
                {
                    info.Add("mcnt", Condition.GetMeetCnt());
                }
            }

            return info;
        }

        List<CharAffected> GetCharSelfAffecteds()
        {
            return CharAffecteds;
        }
        
        /// <summary>
        /// Adds this link's bonuses only while it is active, summing them into any existing entry
        /// for the same attribute. Counted characteristics multiply by the live meet count, so 0.05
        /// with a count of 3 adds 0.15; that path reads Condition, so it needs one.
        /// </summary>
        public virtual void GetCharSelfAffecteds(ref Dictionary<PlaneAttrType, float> result)
        {
            if (Active)
            {
                List<CharAffected> charAffecteds = GetCharSelfAffecteds();
                foreach (var charAffected in charAffecteds)
                {
                    if (result.ContainsKey(charAffected.AttrType))
                    {
                        if (PlaneCharacter.NeedCalcMeetCnt())
                        {
                            result[charAffected.AttrType] += charAffected.AffectValue * Condition.GetMeetCnt();
                        }
                        else
                        {
                            result[charAffected.AttrType] += charAffected.AffectValue;
                        }
                    }
                    else
                    {
                        if (PlaneCharacter.NeedCalcMeetCnt())
                        {
                            result.Add(charAffected.AttrType, charAffected.AffectValue * Condition.GetMeetCnt());
                        }
                        else
                        {
                            result.Add(charAffected.AttrType, charAffected.AffectValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chained links add first and this one last, so bonuses of the same attribute type from
        /// several links are summed.
        /// </summary>
        public virtual void GetCharAffecteds(ref Dictionary<PlaneAttrType, float> result)
        {
            if (Component != null)
            {
                Component.GetCharAffecteds(ref result);
            }

            GetCharSelfAffecteds(ref result);
        }

        protected string GetCurConId()
        {
            return PlaneCharacter.ConId;
        }
        
        /// <summary>
        /// Links other than T_51 pass the query down the chain. An active T_51 link adds its
        /// bonuses whose type matches attrType to what the chain returns.
        /// </summary>
        public float GetDamageAddOnHit(PlaneAttrType attrType)
        {
            if (GetCurConId() != "T_51")
            {
                return Component != null ? Component.GetDamageAddOnHit(attrType) : 0;
            }

            if (Active == false)
            {
                return 0;
            }

            float result = 0;

            if (Component != null)
            {
                result += Component.GetDamageAddOnHit(attrType);
            }

            List<CharAffected> charAffecteds = GetCharSelfAffecteds();
            foreach (var charAffected in charAffecteds)
            {
                if (charAffected.AttrType == attrType)
                {
                    result += charAffected.AffectValue;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// One attribute bonus; ToString gives the attribute type name, an arrow and the value, for
    /// example "&lt;type&gt; -&gt; 0.05".
    /// </summary>
    public class CharAffected
    {
        public PlaneAttrType AttrType;
        public float AffectValue;

        public CharAffected(PlaneAttrType type, float value)
        {
            this.AffectValue = value;
            this.AttrType = type;
        }

        public override string ToString()
        {
            return string.Format("{0} -> {1}", AttrType.ToString(), AffectValue);
        }
    }
}
