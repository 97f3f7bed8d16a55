/*
 * Groups a notify URL, a JSON content string and a purchase token.
 */
namespace Dravinix.OneSDK
{
    public class SupplyOrderData
    {
        public string NotifyUrl { get; set; }
        public string JsonContent { get; set; }
        public string PurchaseToken { get; set; }
    }
}
