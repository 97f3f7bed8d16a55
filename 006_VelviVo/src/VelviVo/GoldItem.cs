/*
 * A store entry that trades diamonds for gold. SetUp stores the gold id, gold amount, diamond
 * price, icon and name. Click opens a confirm popup whose callback starts the purchase workflow.
 * When that workflow calls back, it sends a GoldExchange request with the id, shows the gold
 * reward once the request succeeds, and logs an analytics event.
 */
namespace VelviVo
{
    public class GoldItem : BaseStoreItem
    {
        string _id = "";

        public override void Click()
        {
            PageMgr.ShowPopPage(nameof(PopPage_BuyGoldPage), PopPage_BuyGoldPage.HashParam(
                ItemName,
                ItemIcon,
                ItemAmount,
                Price.Cost,
                () =>
                {
                    Dravinix.Singleton<Dravinix.PurchaseWorkflow>.Inst.StartPurchase(Price.Cost,
                        () =>
                        {
                            // Only the reward popup waits for success. The analytics call below
                            // sits outside this callback, so it is not tied to the request's
                            // result.
                            Client.BlockedRequest("StoreLogic:GoldExchange", _id).OnRequestSuccess(
                                result =>
                                {
                                    PageHepler.Workflow_ShowRewardBalance(new ()
                                    {
                                        new ("R", "gold", ItemAmount)
                                    });
                                });
                            
                            GA.GameAnalysis.GA_GoldExchange(Price.Cost, ItemAmount, _id);
                        });
                }));
        }

        public void SetUp(string goldId, Dravinix.GoldExchange goldExchange)
        {
            _id = goldId;
            ItemAmount = goldExchange.gold;
            // The price is set in diamonds, so goldExchange.diamond becomes the Price.Cost that
            // Click charges.
            SetUp("diamond", goldExchange.diamond, true);
            ItemIcon = Dravinix.UIDataUtils.GetGoldSprite(_id);
            ItemName = Dravinix.LocalizeUtils.GetExchangeGoldName(_id);
        }
    }

}
