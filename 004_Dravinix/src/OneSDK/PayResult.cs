namespace Dravinix.OneSDK
{
    /// <summary>
    /// 支付回调结果
    /// </summary>
    public class PayResult : ApiResult
    {
        /// <summary>
        /// 返回一个订单
        /// </summary>
        public OrderData Data { get; set; }

        /// <summary>
        /// 如果iOS支付出现异常，提供直接的支付结果
        /// </summary>
        public SDKPayResult SDKPayResult { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="errorCode">错误代码</param>
        /// <param name="msg">消息</param>
        /// <param name="data">返回数据</param>
        public PayResult(int errorCode, string msg, OrderData data)
        {
            // Code and Msg come from ApiResult; this overload takes them directly, with no SDK
            // callback result attached.
            Code = errorCode;
            Msg = msg;
            Data = data;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sdkPayResult">渠道回调结果</param>
        /// <param name="data">返回数据</param>
        public PayResult(SDKPayResult sdkPayResult, OrderData data)
        {
            // Code and Msg are copied from the channel result, so sdkPayResult must not be null.
            SDKPayResult = sdkPayResult;
            Code = sdkPayResult.Code;
            Msg = sdkPayResult.Msg;
            Data = data;
        }
    }
}
