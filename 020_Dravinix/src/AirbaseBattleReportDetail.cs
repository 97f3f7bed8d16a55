/*
 * Parses a JSON array of at least eight elements into airbase battle figures, read by position:
 * attacker flag, kills, losses, destroyed facilities, damage, parameter, then two raw strings. An
 * array shorter than eight, or text that does not deserialize to a list, leaves every property at
 * its default (false, 0 and null).
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AirbaseBattleReportDetail
    {
        public bool IsAttacker
        {
            get; set;
        }

        public int KillPlaneCount
        {
            get; set;
        }
        public int PlaneDeathCount
        {
            get; set;
        }
        public int DestroyFacilityCount
        {
            get; set;
        }
        public int CausePlaneDamage
        {
            get; set;
        }

        public int CauseParam
        {
            get; set;
        }

        public string AttackRewards
        {
            get; set;
        }
        public string DefenseLost
        {
            get; set;
        }

        public AirbaseBattleReportDetail(string resultDetail)
        {
            List<object> raw = Json.Deserialize<List<object>>(resultDetail);
            if (raw == null || raw.Count < 8)
            {
                return;
            }
            int isAttackInt;
            // A value that fails to parse leaves 0, so only an element reading exactly 1 marks the
            // attacker side.
            int.TryParse(raw[0].ToString(), out isAttackInt);
            IsAttacker = isAttackInt == 1;

            int killInt;
            int.TryParse(raw[1].ToString(), out killInt);
            KillPlaneCount = killInt;

            int deathInt;
            int.TryParse(raw[2].ToString(), out deathInt);
            PlaneDeathCount = deathInt;

            int destroyInt;
            int.TryParse(raw[3].ToString(), out destroyInt);
            DestroyFacilityCount = destroyInt;

            float damageFloat;
            // Damage is parsed as a float and truncated toward zero, so "12.9" becomes 12.
            float.TryParse(raw[4].ToString(), out damageFloat);
            CausePlaneDamage = (int)damageFloat;

            int paramInt;
            int.TryParse(raw[5].ToString(), out paramInt);
            CauseParam = paramInt;

            // The last two elements keep their string form and are not parsed further.
            AttackRewards = raw[6].ToString();
            DefenseLost = raw[7].ToString();
        }
    }
}
