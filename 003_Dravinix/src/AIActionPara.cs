/*
 * Holds one set of AI action tuning values keyed by aiID and actionLev, with public fields set
 * from outside and no behavior beyond ToString. ToString runs searchInterval through MiniJSON so
 * the log shows the array's numbers rather than the array type name.
 */
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    public class AIActionPara
    {
        public int aiID;
        public int actionLev;
        public float searchDuration;
        public float[] searchInterval;
        public float fireProb;
        public float reactDelay;
        public float enterSpecialProb;
        public float doubleMissileProb;
        public bool dynamicAgility;

        public override string ToString()
        {
            return string.Format(
                "[AIActionPara: aiID={0}, actionLev={1}, searchDuration={2}, searchInterval={3}, fireProb={4}, reactDelay={5}, enterSpecialProb={6}, doubleMissileProb={7}, dynamicAgility={8}]",
                aiID, actionLev, searchDuration, Json.Serialize(searchInterval),
                fireProb, reactDelay, enterSpecialProb, doubleMissileProb, dynamicAgility);
        }
    }
}
