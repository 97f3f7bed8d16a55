// The game's own premium (timed boost) row, written from its callers (Weapon_Premium, PopPage_BuyPremium, PlaneAttrCalc).
namespace Dravinix
{
    public class Premium
    {
        public int Id;
        public PremiumType Type;
        /// <summary>Bonus amount: a fraction for percentage types, a count or multiple for the others.</summary>
        public float Affect;
        /// <summary>Seconds of boost one purchase adds.</summary>
        public int Time;
        public ResCost[] Price = new ResCost[0];
        /// <summary>Place in the shop list (1 first); 0 or less keeps it off the list.</summary>
        public int Show;

        public override string ToString()
        {
            return $"[Premium: Id={Id}, Type={Type}, Affect={Affect}, Time={Time}, Price={string.Join(",", (object[])Price)}]";
        }
    }
}
