/*
 * Fetches store prices and runs purchases through OneSDK and the LanviRo pay page.
 * RequestProductData either asks the SDK for prices of every configured product ID and writes them
 * back into the IAP product config, or applies the config's own CN prices. PurchaseProduct reads
 * that config to show a pay page, and the pay page's callback starts Pay. Pay gets a signed order
 * from the server and hands it to LanviRoMgr. On one channel, the IDs in HuaweiNoCosumeIds are
 * requested and bought as non-consumables.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Dravinix.GameFramework;
using Dravinix.OneSDK;
using Dravinix.LanviRo;

namespace Dravinix {
    public class IAPOneSDK {
        public static List<string> HuaweiNoCosumeIds = new List<string>() {
            "com.elleza.ef5.cn.iap.15",
            "com.elleza.ef5.cn.iap.16",
            "com.elleza.ef5.cn.iap.17",
            "com.elleza.ef5.cn.iap.18",
            "com.elleza.ef5.cn.iap.19",
            "com.elleza.ef5.cn.iap.20",
            "com.elleza.ef5.cn.iap.21",
            "com.elleza.ef5.cn.iap.40",
            "com.elleza.ef5.cn.iap.41",
            "com.elleza.ef5.cn.iap.42",
            "com.elleza.ef5.cn.iap.43",
            "com.elleza.ef5.cn.iap.44",
            "com.elleza.ef5.cn.iap.45",
        };

        /// <summary>
        /// async void, so callers cannot await it; prices reach the IAP product config only when
        /// the request returns.
        /// </summary>
        public async void RequestProductData() {
            if (OneSDKMgr.Inst.NeedRequestProduct) {
                var productIds = CfgDataCollection.GetProductIdCfgData().AllProductIds.ToList();
                if (GameConfig.ChannelId == "huawei") {
                    // On that channel the listed IDs are removed from the normal list and sent
                    // under their own type key below, so each ID is requested under only one type.
                    productIds.RemoveAll(t => HuaweiNoCosumeIds.Contains(t));
                }
                // Keys are the ProductType numbers as strings; values are JSON arrays of product
                // IDs.
                Dictionary<string, string> jsonDict = new Dictionary<string, string> {
                                        { ((int)ProductType.Normal).ToString(), JsonConvert.SerializeObject(productIds)}
                };
                if (GameConfig.ChannelId == "huawei") {
                    jsonDict.Add(((int)ProductType.Nonconsumables).ToString(), JsonConvert.SerializeObject(HuaweiNoCosumeIds));
                }
                var payWay = OneSDKMgr.Inst.GetPayWay();
                SDKRequestProductResult productRequestResult = await OneSDKMgr.Inst.RequestProduct(jsonDict, payWay);
                // On failure the stored prices are left unchanged.
                if (productRequestResult.Successful) {
                    foreach (var info in productRequestResult.ProductInfos) {
                        string productId = info.ProductId;
                        CfgDataCollection.GetIAPProductCfgData().UpdateProductPrice(productId, info.Price, info.MicroPrice, info.Currency);
                    }
                }
            }
            else {
                CfgDataCollection.GetIAPProductCfgData().UpdateProductPriceCN();
            }
        }
        /// <summary>
        /// 进行购买
        /// </summary>
        public void PurchaseProduct(string productIdentifier, Dictionary<string, string> ext) {
            var product = CfgDataCollection.GetIAPProductCfgData().GetProductWithProductId(productIdentifier);
            string productName = LocalizeUtils.GetIAPName(product.PrimaryKey);
            // MicroPrice is in millionths of a unit: 6990000 becomes 6.99m.
            var unitPrice = product.MicroPrice / 1000000m;
            // Without a price or currency the pay page is not shown; the error is logged and shown
            // as a tip.
            if (string.IsNullOrWhiteSpace(product.Price) || string.IsNullOrWhiteSpace(product.Currency)) {
                Debug.LogError("Product price or currency is empty for productId: " + productIdentifier);
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("Product price or currency is empty for productId: " + productIdentifier);
                return;
            }
            LanviRoBasePage.ShowPay(Singleton<UserProfile>.Inst.PlayerTag, productName, product.Price, product.Currency, unitPrice,
                (payWay, payParams, couponId) => {
                    // Products in HuaweiNoCosumeIds are bought as non-consumables only on that
                    // channel; everything else is Normal.
                    ProductType productType = ProductType.Normal;
                    if (GameConfig.ChannelId == "huawei") {
                        if (HuaweiNoCosumeIds.Contains(productIdentifier)) {
                            productType = ProductType.Nonconsumables;
                        }
                    }
                    Pay(payWay, productIdentifier, productType, productName, product.Currency, product.MicroPrice, ext, couponId).Forget();
                });
        }

        private async UniTaskVoid Pay(PayWay payWay, string productId, ProductType productType, string productName, string currency, long microPrice, Dictionary<string, string> ext, int couponId) {
            var extInfo = ext == null ? null : (JsonConvert.SerializeObject(ext));
            if (payWay == PayWay.Editor) {
                // In the editor a 32-hex-digit GUID stands in as the order number and the server
                // is told about the purchase directly.
                var order = System.Guid.NewGuid().ToString("N");
                await Client.BlockedRequest("IAPLogic:InAppPurchase_Editor", GameConfig.ChannelId, order, productId);
            }
            else {
                var sign = await Client.Request("IAPLogic:GetOrderSign",
                    GameConfig.ServerId, GameConfig.ChannelId, productId,
                    (int)productType, productName, payWay.ToString(),
                    microPrice, currency, couponId, extInfo);
                if (sign.Success) {
                    // The signed order is rebuilt from the response's string form as
                    // IapOrderSignResult.
                    var payResult = await LanviRoMgr.Pay(JsonConvert.DeserializeObject<IapOrderSignResult>(sign.ToString()));
                    if (payResult.Successful && payResult.Data.PayType == PayType.Uniform) {
                        // A successful Uniform result starts Pay again with the same arguments,
                        // which asks the server for a new signed order.
                        Pay(payWay, productId, productType, productName, currency, microPrice, ext, couponId).Forget();
                    }
                }
            }
        }
    }

}
