// The project's resource helper: amounts, costs, shortfalls and their diamond price (own code from the callers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public static class ResHelper
    {
        // Set by ProfileMgr's and CfgDataCollection's static constructors.
        public static Func<string, int> GetResAmountByProfile;
        /// <summary>
        /// Takes (resId, amount) and returns diamonds. While it is unset, non-diamond shortfalls
        /// are priced at 0 diamonds.
        /// </summary>
        public static Func<string, int, int> GetDiamond2ExchangeRes;

        static readonly string[] PartIds = { "P1", "P2", "P3", "P4", "P5", "P6" };

        /// <summary>
        /// Each access builds a new ResCost, so callers never share one instance.
        /// </summary>
        public static ResCost EmptyRes => new ResCost("none", 0);
        public static ResCost FreeRes => new ResCost("free", 0);
        public static ResCost CreateEmptyRes() => new ResCost("none", 0);

        public static string UnifyResId(string resId)
        {
            switch (resId)
            {
                case "g": case "JB": return ResId.RES_Gold;
                case "d": case "ZS": return ResId.RES_Diamond;
                default: return resId;
            }
        }

        public static int GetResAmount(string resId)
        {
            // Returns 0 until the profile lookup is installed, so any positive cost then counts as
            // a shortfall.
            if (string.IsNullOrEmpty(resId) || GetResAmountByProfile == null) return 0;
            return GetResAmountByProfile(UnifyResId(resId));
        }

        public static bool IsResEnough(string resId, int amount, bool useDiamond = false) => IsResEnough(new ResCost(resId, amount), useDiamond);

        public static bool IsResEnough(ResCost cost, bool useDiamond = false)
        {
            if (cost == null || cost.IsFree()) return true;
            int lack = cost.CostValue - GetResAmount(cost.CostType);
            if (lack <= 0) return true;
            // Diamonds never cover a diamond shortfall; only other resources can be bought.
            return useDiamond && UnifyResId(cost.CostType) != ResId.RES_Diamond
                   && GetResAmount(ResId.RES_Diamond) >= CalDiamondForMissing(cost.CostType, lack);
        }

        /// <summary>Enough of every cost; with useDiamond, shortfalls may be bought with the diamonds left over.</summary>
        public static bool IsResEnough(this IList<ResCost> costs, bool useDiamond = false)
        {
            if (costs == null) return true;
            var missing = MissingCost(costs, out int diamond);
            int needDiamond = diamond + (useDiamond ? CalDiamondForMissing(missing) : 0);
            // Without useDiamond any shortfall fails. Diamonds the list asks for directly must
            // always fit, plus the purchase price when useDiamond is set. Example: the list asks
            // 10 diamonds and lacks 50 gold priced at 5 diamonds, so 15 diamonds are needed.
            return (useDiamond || missing.Count == 0) && GetResAmount(ResId.RES_Diamond) >= needDiamond;
        }

        public static List<ResCost> MissingCost(IList<ResCost> costs) => MissingCost(costs, out _);

        /// <summary>The shortfall of each non-diamond resource (same ids summed); diamond = the diamonds the list asks for.</summary>
        public static List<ResCost> MissingCost(IList<ResCost> costs, out int diamond)
        {
            diamond = 0;
            var need = new Dictionary<string, int>();
            var order = new List<string>();
            foreach (var c in costs)
            {
                if (c == null || c.IsFree()) continue;
                var id = UnifyResId(c.CostType);
                // Diamond costs are not checked against holdings here; they go out through diamond
                // so the caller can add them to the price of the shortfalls.
                if (id == ResId.RES_Diamond) { diamond += c.CostValue; continue; }
                // order keeps the first-seen order of ids, so the result follows the input order
                // rather than the dictionary's.
                if (!need.ContainsKey(id)) { need[id] = 0; order.Add(id); }
                need[id] += c.CostValue;
            }
            var missing = new List<ResCost>();
            foreach (var id in order)
            {
                int lack = need[id] - GetResAmount(id);
                if (lack > 0) missing.Add(new ResCost(id, lack));
            }
            return missing;
        }

        /// <summary>Diamonds that buy the given amount of a resource.</summary>
        public static int CalDiamondForMissing(string resId, int amount)
        {
            if (amount <= 0) return 0;
            resId = UnifyResId(resId);
            // A diamond shortfall costs its own amount, one for one.
            if (resId == ResId.RES_Diamond) return amount;
            return GetDiamond2ExchangeRes != null ? GetDiamond2ExchangeRes(resId, amount) : 0;
        }

        public static int CalDiamondForMissing(IList<ResCost> missing)
        {
            int sum = 0;
            if (missing == null) return 0;
            foreach (var c in missing)
                if (c != null) sum += CalDiamondForMissing(c.CostType, c.CostValue);
            return sum;
        }

        public static string GetAmountDesc(string resId, int amount) => amount.ToString();

        public static CostCategory GetCostCategory(this string resId)
        {
            switch (UnifyResId(resId))
            {
                case ResId.RES_Gold: return CostCategory.Gold;
                case ResId.RES_Diamond: return CostCategory.Diamond;
                case ResId.RES_T1: return CostCategory.Chip;
                case "P1": case "P2": case "P3": case "P4": case "P5": case "P6": return CostCategory.Parts;
                default: return CostCategory.None;
            }
        }

        public static bool IsPlane(RewardContentItem reward) => reward != null && reward.k1 == "FJ";
        public static bool IsBlueprint(RewardContentItem reward) => reward != null && (reward.k1 == "LT" || reward.k1 == "BP");

        /// <summary>
        /// A part converts into the other part the player holds least of, at equal sell value
        /// (originValue of this part give convertValue of the other).
        /// </summary>
        public static void CheckGearConvertDetail(string partType, out string toPartType, out int originValue, out int convertValue)
        {
            toPartType = null; originValue = 0; convertValue = 0;
            var cfg = CfgDataCollection.GetPartsCfgData();
            int fromPrice = cfg.GetSellPartPrice(partType).CostValue;
            if (fromPrice <= 0) return;
            foreach (var id in PartIds)
                if (id != partType && cfg.GetSellPartPrice(id).CostValue > 0
                    && (toPartType == null || GetResAmount(id) < GetResAmount(toPartType))) toPartType = id;
            if (toPartType == null) return;
            // The ratio is reduced by the GCD. Example: fromPrice 20, toPrice 30, g 10 gives
            // originValue 3 and convertValue 2, so 3 of this part (60) buy 2 of the other (60).
            int toPrice = cfg.GetSellPartPrice(toPartType).CostValue, g = Gcd(fromPrice, toPrice);
            originValue = toPrice / g;
            convertValue = fromPrice / g;
        }

        public static bool CanGearConvertToOther(string partType)
        {
            CheckGearConvertDetail(partType, out var to, out int origin, out _);
            return to != null && origin > 0 && GetResAmount(partType) >= origin;
        }

        /// <summary>
        /// Never returns less than 1, so the divisions in CheckGearConvertDetail cannot divide by
        /// zero.
        /// </summary>
        static int Gcd(int a, int b) => b == 0 ? Mathf.Max(a, 1) : Gcd(b, a % b);
    }
}
