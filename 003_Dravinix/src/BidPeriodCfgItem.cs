/*
 * Holds one bid period's start offset, duration and close delay as public fields, and prints them
 * as labelled name = value text.
 */
using UnityEngine;
namespace Dravinix {
    public class BidPeriodCfgItem {
        public float startTimeOffset;
        public float duration;
        public int bidCloseDelay;

        public override string ToString () {
            return string.Format ("startTimeOffset = {0}, duration = {1}, bidCloseDelay = {2}", startTimeOffset, duration, bidCloseDelay);
        }
    }
}
