/*
 * Keeps the server's record of redeemed gift codes and sends redemption requests. A missing record
 * counts as nothing redeemed.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix.GameFramework;

namespace Dravinix
{
    public class GiftCodeExchangeProfile : IProfile
    {
        private Dictionary<string, object> _exchangeDic;

        public void LoadProfile(Dictionary<string, object> dict)
        {
            _exchangeDic = dict;
        }

        public bool CanDoExchange(string giftCode)
        {
            return _exchangeDic == null || !_exchangeDic.ContainsKey(giftCode);
        }

        /// <summary>
        /// 交换兑换码
        /// </summary>
        /// <param name="giftCode">兑换码</param>
        [LogicCall("客户端兑换礼品码")]
        public UniTask<JsonRPCResult> ExchangeGiftCode(string giftCode)
        {
            // The request result goes back to the caller; the local record is not updated here.
            return Client.BlockedRequest("OALogic:ExchangeGiftCode", giftCode);
        }
    }
}
