/*
 * Holds a weapon code, amount and cost set once in the constructor and exposed only through
 * read-only properties.
 */
namespace Dravinix
{
    public class WeaponPrice
	{
        private string code;
        private int amount;
		private ResCost cost;


        public WeaponPrice(string code, int amount, ResCost cost)
        {
            this.code = code;
            this.amount = amount;
			this.cost = cost;
        }

        public bool IsFree
        {
			// A non-positive cost counts as free unless its type is "HonorCoin", which is never
			// free, even at zero.
			get { return cost.CostValue <= 0 && !IsHonorCoin; }
        }
		public bool IsHonorCoin
		{
			get { return cost.CostType == "HonorCoin"; }
		}

        public string Code
        {
            get { return code; }
        }

        public int Amount
        {
            get { return amount; }
        }

		public ResCost Cost
        {
			get { return cost; }
        }

		///重写ToString方法
		public override string ToString()
		{
			return string.Format("[WeaponPrice: code={0}, amount={1}, cost={2}]", code, amount, cost);
		}
    }
}
