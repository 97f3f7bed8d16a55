/*
 * Payment result that holds either an error in Code and Msg or a payload in Data; a string payload
 * is stored verbatim, while any other object is serialized to JSON.
 */
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class SDKPayResult : ApiResult
    {
        public string Data { get; set; }

        public SDKPayResult(int errorCode, string msg = null)
        {
            Code = errorCode;
            Msg = msg;
        }

        public SDKPayResult(object data)
        {
            if (data is string str)
            {
                Data = str;
            }
            else
            {
                Data = JsonConvert.SerializeObject(data);
            }
        }
    }
}
