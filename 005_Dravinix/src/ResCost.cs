/*
 * A cost made of a type name and an integer amount, written and read as type:amount text.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    public class ResCost
    {
        public string CostType;
        public int CostValue;

        public ResCost(string costType, int costValue)
        {
            CostType = costType;
            CostValue = costValue;
        }

        public void SetValue(string costType, int costValue)
        {
            CostType = costType;
            CostValue = costValue;
        }

        public ResCost(string costStr)
        {
            try
            {
                // Splits at the first colon only, so gold:10 gives (gold, 10), and an amount that
                // is not a number gives 0. Text without a colon, or null, throws into the catch
                // and becomes none:0.
                var costs = costStr.Split(new[] {':'}, 2);
                CostType = costs[0];
                if (!Int32.TryParse(costs[1], out CostValue))
                {
                    CostValue = 0;
                }
            }
            catch (Exception exp)
            {
                Debug.LogException(exp);
                CostType = "none";
                CostValue = 0;
            }
        }

        public static ResCost FromString(string costStr)
        {
            return new ResCost(costStr);
        }

        public static ResCost ScaleResCost(ResCost originCost, int scale)
        {
            // Returns a new cost and leaves the original unchanged; the product is computed in
            // unchecked int arithmetic.
            var result = new ResCost(originCost.CostType, originCost.CostValue * scale);
            return result;
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", CostType, CostValue);
        }

        /// <summary>
        /// 是否是免费
        /// </summary>
        /// <returns></returns>
        public bool IsFree()
        {
            // Zero and negative amounts both count as free.
            return CostValue <= 0;
        }
    }
}
