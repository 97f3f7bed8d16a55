/*
 * Holds base, added and maximum bid prices as public ints, and joins them into comma-separated
 * labelled text.
 */
using UnityEngine;
namespace Dravinix {
    public class BidPriceCfgItem {
        public int basePrice;
        public int addPrice;
        public int maxPrice;

        public override string ToString () {
            return "basePrice = " + basePrice + ",addPrice = " + addPrice + ",maxPrice = " + maxPrice;
        }
    }
}
