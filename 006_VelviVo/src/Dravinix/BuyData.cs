/*
 * Holds the price of a purchase together with the action to run when its buy control is clicked;
 * both are set once in the constructor.
 */
using Cysharp.Threading.Tasks;
using System;

namespace Dravinix
{
    public class BuyData
    {
        public BuyData(ResCost price, Action onClickBuy)
        {
            Price = price;
            OnClickBuy = onClickBuy;
        }

        public ResCost Price { get; private set; }

        public Action OnClickBuy { get; private set; }
    }
}
