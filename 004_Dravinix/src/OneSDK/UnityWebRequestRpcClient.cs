/*
 * Sends REST-style calls over UnityWebRequest and turns the response body into a typed value. A
 * caller fills a WebApiRequest, and InvokeAsync resolves the key against BaseUrl. It then applies
 * headers, query, form, body and content type in a fixed order, lets OnRequest adjust the request,
 * sends it and hands the text to TryDeserialize. That helper parses primitives and strings
 * directly and sends everything else through Newtonsoft JSON.
 */
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using static UnityEngine.Networking.UnityWebRequest;

namespace Dravinix.OneSDK
{
    public class RpcException : Exception
    {
        public RpcException()
        { }
        public RpcException(string message) : base(message)
        { }
        public RpcException(string message, Exception inner) : base(message, inner)
        { }
    }

    /// <summary>
    /// Describes one call; each part is optional and InvokeAsync applies only those that are set,
    /// using the enum name of Method verbatim as the HTTP verb.
    /// </summary>
    public class WebApiRequest
    {
        public HttpMethodType Method { get; set; }
        public object Body { get; set; }
        public string ContentType { get; set; }
        public KeyValuePair<string, string>[] Headers { get; set; }
        public KeyValuePair<string, string>[] Querys { get; set; }
        public KeyValuePair<string, string>[] Forms { get; set; }
    }

    public class InvokeOption : IInvokeOption
    {
        public int Timeout { get; set; }

        public InvokeOption(int timeout)
        {
            Timeout = timeout;
        }
    }

    public class UnityWebRequestRpcClient : IRpcClient
    {
        /// <summary>
        /// Invoked with the fully configured request just before sending, so a subscriber can add
        /// headers or inspect the final URL; null means no hook.
        /// </summary>
        public Action<UnityWebRequest> OnRequest;

        public UnityWebRequestRpcClient(string baseUrl)
        {
            BaseUrl = new Uri(baseUrl);
        }

        public Uri BaseUrl { get; private set; }

        public async UniTask<T> InvokeAsync<T>(string invokeKey, Type type, IInvokeOption invokeOption, WebApiRequest webApiRequest)
        {
            // Resolution follows Uri rules: if the base path lacks a trailing slash, its last
            // segment is replaced by invokeKey, and a key starting with a slash replaces the whole
            // path.
            var url = new Uri(this.BaseUrl, invokeKey);
            using (var unityWebRequest = new UnityWebRequest(url, webApiRequest.Method.ToString()))
            {
                if (invokeOption == null)
                {
                    invokeOption = new InvokeOption(10000); //10s
                }
                // Integer division to whole seconds: 10000 gives 10, 1500 gives 1, and anything
                // under 1000 gives 0, which UnityWebRequest treats as no timeout.
                unityWebRequest.timeout = invokeOption.Timeout / 1000;
                if (webApiRequest.Headers != null)
                {
                    foreach (var kv in webApiRequest.Headers)
                    {
                        unityWebRequest.SetRequestHeader(kv.Key, kv.Value);
                    }
                }

                // Keys are appended raw and only values are escaped, so a null value leaves a bare
                // key=; pairs (q, "a b") and (n, null) add ?q=a%20b&n= to the URL.
                if (webApiRequest.Querys != null && webApiRequest.Querys.Length > 0)
                {
                    bool isFirst = true;
                    StringBuilder sbQeury = new StringBuilder(unityWebRequest.url);
                    sbQeury.Append("?");
                    foreach (var kv in webApiRequest.Querys)
                    {
                        if (!isFirst)
                            sbQeury.Append("&");
                        string value = kv.Value == null ? string.Empty : Uri.EscapeDataString(kv.Value);
                        sbQeury.Append(kv.Key + "=" + value);
                        isFirst = false;
                    }

                    unityWebRequest.url = sbQeury.ToString();
                    Log.Debug("Final Url:{Url}", unityWebRequest.url);
                }

                // WWWForm encodes the fields and supplies its own Content-Type header, which is
                // set after the caller headers and so overrides them; null field values are sent
                // as empty strings.
                if (webApiRequest.Forms != null && webApiRequest.Forms.Length > 0)
                {
                    var form = new WWWForm();
                    foreach (var kv in webApiRequest.Forms)
                    {
                        form.AddField(kv.Key, kv.Value ?? "");
                    }

                    var bodyData = form.data;
                    // An empty encoded form attaches no upload handler, so the request goes out
                    // without a body.
                    if (bodyData != null && bodyData.Length > 0)
                    {
                        unityWebRequest.uploadHandler = new UploadHandlerRaw(bodyData);
                    }

                    foreach (var kv in form.headers)
                    {
                        unityWebRequest.SetRequestHeader(kv.Key, kv.Value);
                    }
                }

                // Runs after the form block, so a non-null Body replaces the form's upload handler
                // and Content-Type.
                if (webApiRequest.Body != null)
                {
                    var json = JsonConvert.SerializeObject(webApiRequest.Body);
                    var jsonBytes = Encoding.UTF8.GetBytes(json);
                    unityWebRequest.uploadHandler = new UploadHandlerRaw(jsonBytes);
                    unityWebRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
                }

                // Set last, so an explicit ContentType overrides the JSON or form Content-Type
                // while keeping the body bytes already attached.
                if (webApiRequest.ContentType != null)
                {
                    unityWebRequest.SetRequestHeader("Content-Type", webApiRequest.ContentType);
                }

                unityWebRequest.downloadHandler = new DownloadHandlerBuffer();

                OnRequest?.Invoke(unityWebRequest);
                await unityWebRequest.SendWebRequest();

                // Any non-success result, including HTTP error status codes, surfaces as
                // UnityWebRequestException carrying the request.
                if (unityWebRequest.result != Result.Success)
                {
                    throw new UnityWebRequestException(unityWebRequest);
                }

                var str = unityWebRequest.downloadHandler.text;
                var targetObject = typeof(T);

                if (TryDeserialize(str, targetObject, out var o))
                {
                    return (T)o;
                }
                else
                {
                    // The message reads that the text cannot be converted to the target type.
                    throw new Exception($"无法转换为{targetObject}类型。");
                }
            }
        }

        /// <summary>
        /// Primitive types and string are parsed from the raw text, because a body such as 42 or
        /// plain text is not a JSON string literal; other types, including decimal and DateTime,
        /// which are not primitive, go through JSON. JSON failures return false, but parse
        /// exceptions from TryParseToType propagate.
        /// </summary>
        private static bool TryDeserialize(in string source, Type targetType, out object target)
        {
            if (targetType.IsPrimitive || targetType == typeof(string))
            {
                return TryParseToType(source, targetType, out target);
            }

            try
            {
                target = JsonConvert.DeserializeObject(source, targetType);
                return true;
            }
            catch
            {
                target = null;
                return false;
            }
        }

        private static bool TryParseToType(string value, Type destinationType, out object returnValue)
        {
            // Null or empty text succeeds with a null result before the type is examined.
            if (string.IsNullOrEmpty(value))
            {
                returnValue = null;
                return true;
            }

            // Enum.Parse accepts member names or numeric text, is case-sensitive in this overload,
            // and throws on unknown names.
            if (destinationType.IsEnum)
            {
                returnValue = Enum.Parse(destinationType, value);
                return true;
            }

            switch (Type.GetTypeCode(destinationType))
            {
                case TypeCode.Boolean:
                    {
                        // bool.Parse ignores case and surrounding whitespace, so "True" works but
                        // "1" throws FormatException.
                        returnValue = bool.Parse(value);
                        return true;
                    }

                case TypeCode.Char:
                    {
                        returnValue = char.Parse(value);
                        return true;
                    }

                case TypeCode.SByte:
                    {
                        // Integer cases use the current culture and throw FormatException or
                        // OverflowException; for example int.Parse of "3000000000" overflows.
                        returnValue = sbyte.Parse(value);
                        return true;
                    }

                case TypeCode.Byte:
                    {
                        returnValue = byte.Parse(value);
                        return true;
                    }

                case TypeCode.Int16:
                    {
                        returnValue = short.Parse(value);
                        return true;
                    }

                case TypeCode.UInt16:
                    {
                        returnValue = ushort.Parse(value);
                        return true;
                    }

                case TypeCode.Int32:
                    {
                        returnValue = int.Parse(value);
                        return true;
                    }

                case TypeCode.UInt32:
                    {
                        returnValue = uint.Parse(value);
                        return true;
                    }

                case TypeCode.Int64:
                    {
                        returnValue = long.Parse(value);
                        return true;
                    }

                case TypeCode.UInt64:
                    {
                        returnValue = ulong.Parse(value);
                        return true;
                    }

                case TypeCode.Single:
                    {
                        // Floating cases use the invariant culture, so "1.5" parses as one and a
                        // half even on a comma-decimal locale.
                        returnValue = float.Parse(value, CultureInfo.InvariantCulture);
                        return true;
                    }

                case TypeCode.Double:
                    {
                        returnValue = double.Parse(value, CultureInfo.InvariantCulture);
                        return true;
                    }
                case TypeCode.Decimal:
                    {
                        returnValue = decimal.Parse(value, CultureInfo.InvariantCulture);
                        return true;
                    }
                case TypeCode.DateTime:
                    {
                        returnValue = DateTime.Parse(value);
                        return true;
                    }
                case TypeCode.String:
                    {
                        returnValue = value;
                        return true;
                    }
                default:
                    {
                        // Unlisted codes, such as IntPtr, which is primitive but has TypeCode
                        // Object, return false, which makes InvokeAsync throw.
                        returnValue = null;
                        return false;
                    }
            }
        }
    }
}
