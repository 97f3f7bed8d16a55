/*
 * Turns user-account operations into remote calls: each async method builds one POST WebApiRequest
 * and hands it to the IRpcClient held in Client. Every method takes the same path. It throws
 * RpcException when Client is null, puts appId into a header, copies its remaining arguments into
 * named form fields, and leaves Querys null. It then awaits InvokeAsync with a key made of
 * InvokeKeyPrefix plus a lowercase suffix, and the result type is chosen per method. Client, set
 * once by the constructor, is the only shared state. The class enforces no call order and keeps
 * nothing between calls.
 */
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using System;
namespace Dravinix.OneSDK{
/// <summary>
/// A thin request builder: no method inspects, validates or transforms its arguments beyond
/// converting them to strings, so every rule about allowed values lives behind IRpcClient.
/// </summary>
public class UserServer
{
    /// <summary>
    /// Shared first part of every invoke key. For example, RealNameVerifyAsync sends
    /// "onesdkv2_server/user/realnameverify". Editing this constant moves every method's key at
    /// once, while each suffix is spelled inline in its own method.
    /// </summary>
    private const string InvokeKeyPrefix = "onesdkv2_server/user";
    /// <summary>
    /// Stores the client without a null check, so a null client is accepted here and only fails
    /// later, on the first method call, through the guard each method repeats.
    /// </summary>
    public UserServer(IRpcClient client)
    {
        this.Client = client;
    }

    /// <summary>
    /// The private setter means the constructor is the only place in this class that assigns
    /// Client. A UserServer therefore keeps the client it was created with for its whole life.
    /// </summary>
    public IRpcClient Client { get; private set; }

    /// <summary>
    /// Sends sessionToken, realName and identityCard as form fields and appId as a header, and
    /// returns the RealNameInfoResult that InvokeAsync yields. GetRealNameInfoAsync returns the
    /// same type, so both calls share one result shape.
    /// </summary>
    public async Task<RealNameInfoResult> RealNameVerifyAsync(string appId, string sessionToken, string realName, string identityCard, IInvokeOption invokeOption = null)
    {
        // Checked on every call because the constructor accepts null. With no client, this throws
        // before any request object is allocated, and the message is the same fixed text in every
        // method.
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        // A new request is built per call, so two calls running at once on the same UserServer
        // never share header or form arrays.
        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        // appId travels as a header named appId, not as a form field. Calling ?.ToString() on a
        // string returns that same string, and a null appId gives a pair whose value is null
        // instead of throwing.
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        // No query string is used in any method here; every argument goes into either the header
        // array or the form array.
        req.Querys = null;
                // The form keys are the names the endpoint receives. Renaming a C# parameter does
                // not change what is sent, but editing a key string here does.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("realName", realName?.ToString()),
            new KeyValuePair<string, string>("identityCard", identityCard?.ToString()),
        };
        // The generic argument and the typeof argument both name RealNameInfoResult, and they must
        // be changed together. Awaiting lets any exception from InvokeAsync reach the caller
        // unchanged.
        return await this.Client.InvokeAsync<RealNameInfoResult>($"{InvokeKeyPrefix}/realnameverify", typeof(RealNameInfoResult), invokeOption, req);
    }
    /// <summary>
    /// realNameId is an int, so unlike the string arguments it can never be sent as null.
    /// int.ToString() turns 1024 into the form value "1024", using the current culture's negative
    /// sign for negative ids.
    /// </summary>
    public async Task<ApiResult> SetRealNameIdAsync(string appId, string sessionToken, int realNameId, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Two fields only, sessionToken and realNameId. The id is formatted without the ?.
                // operator because a value type has no null case.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("realNameId", realNameId.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/setrealnameid", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends five form fields in this order: sessionToken, verifyToken, phoneNumber, verifyCode,
    /// extraData. ChangeEmailOrPhoneNumberResult is shared with ChangeEmailAsync,
    /// BindingPhoneNumberAsync and BindingEmailAsync.
    /// </summary>
    public async Task<ChangeEmailOrPhoneNumberResult> ChangeMobilePhoneAsync(string appId, string sessionToken, string verifyToken, string phoneNumber, string verifyCode, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Null arguments are not dropped. Each becomes a pair with a null value, and the
                // array length stays five whatever the caller passes.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("verifyToken", verifyToken?.ToString()),
            new KeyValuePair<string, string>("phoneNumber", phoneNumber?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        // The key suffix changemobilephone gives "onesdkv2_server/user/changemobilephone".
        return await this.Client.InvokeAsync<ChangeEmailOrPhoneNumberResult>($"{InvokeKeyPrefix}/changemobilephone", typeof(ChangeEmailOrPhoneNumberResult), invokeOption, req);
    }
    /// <summary>
    /// Matches ChangeMobilePhoneAsync field for field, except that the new address goes under the
    /// key newEmail instead of phoneNumber and the suffix is changeemail.
    /// </summary>
    public async Task<ChangeEmailOrPhoneNumberResult> ChangeEmailAsync(string appId, string sessionToken, string verifyToken, string newEmail, string verifyCode, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // The order is the same as in ChangeMobilePhoneAsync, with newEmail in the third
                // slot.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("verifyToken", verifyToken?.ToString()),
            new KeyValuePair<string, string>("newEmail", newEmail?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<ChangeEmailOrPhoneNumberResult>($"{InvokeKeyPrefix}/changeemail", typeof(ChangeEmailOrPhoneNumberResult), invokeOption, req);
    }
    /// <summary>
    /// Sends just sessionToken and newNickName and returns the general ApiResult. The nickname
    /// string is forwarded exactly as given, with no trimming or length check here.
    /// </summary>
    public async Task<ApiResult> ChangeNickNameAsync(string appId, string sessionToken, string newNickName, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("newNickName", newNickName?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/changenickname", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Unlike RealNameVerifyAsync, this sends no name or identity number. It sends only
    /// sessionToken, verifyCode and verifyCodeType. verifyCodeType is a free string whose allowed
    /// values are not checked in this class.
    /// </summary>
    public async Task<RealNameInfoResult> GetRealNameInfoAsync(string appId, string sessionToken, string verifyCode, string verifyCodeType, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // The verifyCode plus verifyCodeType pair also appears in ChangePasswordAsync and
                // GetSessionTokenByVerifyCodeAsync under the same key names.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("verifyCodeType", verifyCodeType?.ToString()),
        };
        return await this.Client.InvokeAsync<RealNameInfoResult>($"{InvokeKeyPrefix}/getrealnameinfo", typeof(RealNameInfoResult), invokeOption, req);
    }
    /// <summary>
    /// The number goes under the form key phone, not phoneNumber as in ChangeMobilePhoneAsync, and
    /// there is no verifyToken field. Keep the two methods' keys distinct when editing either one.
    /// </summary>
    public async Task<ChangeEmailOrPhoneNumberResult> BindingPhoneNumberAsync(string appId, string sessionToken, string phone, string verifyCode, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Four fields: sessionToken, phone, verifyCode, extraData.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("phone", phone?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<ChangeEmailOrPhoneNumberResult>($"{InvokeKeyPrefix}/bindingphonenumber", typeof(ChangeEmailOrPhoneNumberResult), invokeOption, req);
    }
    /// <summary>
    /// The address goes under the key email, while ChangeEmailAsync uses newEmail. This method also
    /// omits verifyToken, like BindingPhoneNumberAsync.
    /// </summary>
    public async Task<ChangeEmailOrPhoneNumberResult> BindingEmailAsync(string appId, string sessionToken, string email, string verifyCode, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("email", email?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        // Returns the same ChangeEmailOrPhoneNumberResult type as the other three phone and email
        // change or binding calls.
        return await this.Client.InvokeAsync<ChangeEmailOrPhoneNumberResult>($"{InvokeKeyPrefix}/bindingemail", typeof(ChangeEmailOrPhoneNumberResult), invokeOption, req);
    }
    /// <summary>
    /// Combines the verifyCode and verifyCodeType pair with newPassword and extraData. It returns
    /// ChangePasswordResult, a type no other method here uses. newPassword is placed in the form as
    /// given, and this method neither hashes nor inspects it.
    /// </summary>
    public async Task<ChangePasswordResult> ChangePasswordAsync(string appId, string sessionToken, string verifyCode, string verifyCodeType, string newPassword, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Five fields, with newPassword fourth and extraData last.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("verifyCodeType", verifyCodeType?.ToString()),
            new KeyValuePair<string, string>("newPassword", newPassword?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<ChangePasswordResult>($"{InvokeKeyPrefix}/changepassword", typeof(ChangePasswordResult), invokeOption, req);
    }
    /// <summary>
    /// Sends sessionToken and deviceId. deviceId is a string that is passed through unchanged, so
    /// any format rules are enforced elsewhere.
    /// </summary>
    public async Task<ApiResult> RemoveLoginDeviceAsync(string appId, string sessionToken, string deviceId, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("deviceId", deviceId?.ToString()),
        };
        // The suffix is removelogindevice, and the result is the general ApiResult.
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/removelogindevice", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// The smallest authenticated request here: a single form field, sessionToken, plus the appId
    /// header. It returns CouponInfoResult.
    /// </summary>
    public async Task<CouponInfoResult> GetCouponInfosAsync(string appId, string sessionToken, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // A one-element form array is still built, unlike GetCountryCallingCodeAsync,
                // which sends no form array at all.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
        };
        return await this.Client.InvokeAsync<CouponInfoResult>($"{InvokeKeyPrefix}/getcouponinfos", typeof(CouponInfoResult), invokeOption, req);
    }
    /// <summary>
    /// roleInfo is one opaque string passed through unchanged. Any structure inside it has to be
    /// built by the caller before this call.
    /// </summary>
    public async Task<ApiResult> SubmitRoleInfoAsync(string appId, string sessionToken, string roleInfo, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("roleInfo", roleInfo?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/submitroleinfo", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// The only method here that sets Forms to null, so appId is its sole input. It also asks
    /// InvokeAsync for a plain string instead of an ApiResult-derived type.
    /// </summary>
    public async Task<string> GetCountryCallingCodeAsync(string appId, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        // Adds Accept: text/plain after the appId header. GetGameUrlAsync is the only other method
        // that sends it; both are the two methods typed as string.
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),new KeyValuePair<string, string>("Accept", "text/plain"),
        };
        req.Querys = null;
                // Null rather than an empty array, in the same way every method here leaves Querys
                // null.
                req.Forms = null;
        // Both the type argument and typeof(string) ask for a string. If this moves to a wrapper
        // type, both arguments and the Accept header choice need revisiting together.
        return await this.Client.InvokeAsync<string>($"{InvokeKeyPrefix}/getcountrycallingcode", typeof(string), invokeOption, req);
    }
    /// <summary>
    /// Needs no sessionToken: game and channelId are the only form fields. Like
    /// GetCountryCallingCodeAsync, it sends Accept: text/plain and returns a plain string.
    /// </summary>
    public async Task<string> GetGameUrlAsync(string appId, string game, string channelId, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),new KeyValuePair<string, string>("Accept", "text/plain"),
        };
        req.Querys = null;
                // Two fields, game then channelId, each of which may be null.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("game", game?.ToString()),
            new KeyValuePair<string, string>("channelId", channelId?.ToString()),
        };
        return await this.Client.InvokeAsync<string>($"{InvokeKeyPrefix}/getgameurl", typeof(string), invokeOption, req);
    }
    /// <summary>
    /// Sends sessionToken, accountType and accountInfo. accountType is a free string and is not
    /// limited to a fixed set in this code, and accountInfo is forwarded unchanged.
    /// </summary>
    public async Task<ApiResult> UpdateThirdPartAccountInfoAsync(string appId, string sessionToken, string accountType, string accountInfo, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("accountType", accountType?.ToString()),
            new KeyValuePair<string, string>("accountInfo", accountInfo?.ToString()),
        };
        // The suffix is updatethirdpartaccountinfo, and the result is ApiResult.
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/updatethirdpartaccountinfo", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends only sessionToken, like GetCouponInfosAsync, but returns UserResult under the suffix
    /// getuserdata.
    /// </summary>
    public async Task<UserResult> GetUserDataAsync(string appId, string sessionToken, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
        };
        return await this.Client.InvokeAsync<UserResult>($"{InvokeKeyPrefix}/getuserdata", typeof(UserResult), invokeOption, req);
    }
    /// <summary>
    /// Five string form fields: sessionToken, channel, payWay, sdkPayInfo, extraData. It returns
    /// QueryBalanceResult. sdkPayInfo and extraData are opaque strings that the caller prepares.
    /// </summary>
    public async Task<QueryBalanceResult> QueryBalanceAsync(string appId, string sessionToken, string channel, string payWay, string sdkPayInfo, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // The field order follows the parameter order, sessionToken first and extraData
                // last.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("channel", channel?.ToString()),
            new KeyValuePair<string, string>("payWay", payWay?.ToString()),
            new KeyValuePair<string, string>("sdkPayInfo", sdkPayInfo?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<QueryBalanceResult>($"{InvokeKeyPrefix}/querybalance", typeof(QueryBalanceResult), invokeOption, req);
    }
    /// <summary>
    /// The token is sent under the form key session, not sessionToken as in most methods here, and
    /// the parameter is also named session. CancelDeleteRoleDataAsync uses the same two keys,
    /// session and roleId.
    /// </summary>
    public async Task<ApiResult> DeleteRoleDataAsync(string appId, string session, string roleId, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Exactly two fields, session and roleId, both strings that may be null.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("session", session?.ToString()),
            new KeyValuePair<string, string>("roleId", roleId?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/deleteroledata", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Builds the same request as DeleteRoleDataAsync field for field. Only the suffix differs,
    /// canceldeleteroledata versus deleteroledata, so a slip in either suffix would send the
    /// opposite operation.
    /// </summary>
    public async Task<ApiResult> CancelDeleteRoleDataAsync(string appId, string session, string roleId, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("session", session?.ToString()),
            new KeyValuePair<string, string>("roleId", roleId?.ToString()),
        };
        // The key becomes "onesdkv2_server/user/canceldeleteroledata".
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/canceldeleteroledata", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends sessionToken and extraData and returns LoginResult, the type shared by every Login,
    /// Register and TestLogin method here.
    /// </summary>
    public async Task<LoginResult> LoginWithSessionAsync(string appId, string sessionToken, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/loginwithsession", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// The token goes under the form key token, not sessionToken, alongside extraData, and the
    /// result is LoginResult.
    /// </summary>
    public async Task<LoginResult> LoginWithOneKeyTokenAsync(string appId, string token, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Two fields, token then extraData.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("token", token?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/loginwithonekeytoken", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// Sends sessionToken, initUserId and extraData and returns UserTokenResult. initUserId is a
    /// string here, so numeric ids must be formatted by the caller.
    /// </summary>
    public async Task<UserTokenResult> GetUserTokenAsync(string appId, string sessionToken, string initUserId, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("initUserId", initUserId?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        // The suffix is getusertoken, the only method returning UserTokenResult.
        return await this.Client.InvokeAsync<UserTokenResult>($"{InvokeKeyPrefix}/getusertoken", typeof(UserTokenResult), invokeOption, req);
    }
    /// <summary>
    /// userName and password are sent as plain form fields along with extraData. This method adds
    /// no encoding or hashing of its own before handing the request to the client.
    /// </summary>
    public async Task<LoginResult> LoginWithUserNameAndPassAsync(string appId, string userName, string password, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Three fields: userName, password, extraData.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("userName", userName?.ToString()),
            new KeyValuePair<string, string>("password", password?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/loginwithusernameandpass", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// Sends phone, verifyCode and extraData, with no sessionToken, and returns LoginResult. The
    /// phone key matches the one used by BindingPhoneNumberAsync.
    /// </summary>
    public async Task<LoginResult> LoginWithPhoneAndVerifyCodeAsync(string appId, string phone, string verifyCode, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("phone", phone?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/loginwithphoneandverifycode", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// Uses the same layout as LoginWithPhoneAndVerifyCodeAsync, with email in place of phone,
    /// under the suffix loginwithemailandverifycode.
    /// </summary>
    public async Task<LoginResult> LoginWithEmailAndVerifyCodeAsync(string appId, string email, string verifyCode, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("email", email?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/loginwithemailandverifycode", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// Sends channel, accountType and extraData, with no session or credential fields of its own,
    /// and returns LoginResult.
    /// </summary>
    public async Task<LoginResult> ThirdPartLoginAsync(string appId, string channel, string accountType, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("channel", channel?.ToString()),
            new KeyValuePair<string, string>("accountType", accountType?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/thirdpartlogin", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// Sends only roleId as a form field and returns LoginResult under the suffix testlogin.
    /// </summary>
    public async Task<LoginResult> TestLoginAsync(string appId, string roleId, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("roleId", roleId?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/testlogin", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// Forwards sessionToken, encryptedData and iv as strings. No decryption happens in this
    /// method; it only passes them on and returns the ApiStringResult from InvokeAsync.
    /// </summary>
    public async Task<ApiStringResult> DecryptWXMiniDataAsync(string appId, string sessionToken, string encryptedData, string iv, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Three fields, with iv last, all passed through as given.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("encryptedData", encryptedData?.ToString()),
            new KeyValuePair<string, string>("iv", iv?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiStringResult>($"{InvokeKeyPrefix}/decryptwxminidata", typeof(ApiStringResult), invokeOption, req);
    }
    /// <summary>
    /// Seven parameters besides the option map to six form fields plus the appId header. The target
    /// is identified by roleId, not by sessionToken. data is a single opaque string that the caller
    /// must already have serialized.
    /// </summary>
    public async Task<ApiResult> SendWXMiniSubscribeMessageAsync(string appId, string roleId, string templateId, string data, string page, string miniprogramState, string lang, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // The order is roleId, templateId, data, page, miniprogramState, lang; any of them
                // may be null.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("roleId", roleId?.ToString()),
            new KeyValuePair<string, string>("templateId", templateId?.ToString()),
            new KeyValuePair<string, string>("data", data?.ToString()),
            new KeyValuePair<string, string>("page", page?.ToString()),
            new KeyValuePair<string, string>("miniprogramState", miniprogramState?.ToString()),
            new KeyValuePair<string, string>("lang", lang?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/sendwxminisubscribemessage", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends only sessionToken and returns ApiStringResult, the same result type as
    /// DecryptWXMiniDataAsync and WechatContentReviewAsync.
    /// </summary>
    public async Task<ApiStringResult> GetWechatMiniOpenIdAsync(string appId, string sessionToken, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiStringResult>($"{InvokeKeyPrefix}/getwechatminiopenid", typeof(ApiStringResult), invokeOption, req);
    }
    /// <summary>
    /// scene is an int and is formatted with int.ToString(), so scene 3 becomes the form value "3".
    /// The other five values are strings passed as given, with roleId in place of a session.
    /// </summary>
    public async Task<ApiStringResult> WechatContentReviewAsync(string appId, string roleId, string content, int scene, string title, string nickName, string signature, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Six fields: roleId, content, scene, title, nickName, signature.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("roleId", roleId?.ToString()),
            new KeyValuePair<string, string>("content", content?.ToString()),
            new KeyValuePair<string, string>("scene", scene.ToString()),
            new KeyValuePair<string, string>("title", title?.ToString()),
            new KeyValuePair<string, string>("nickName", nickName?.ToString()),
            new KeyValuePair<string, string>("signature", signature?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiStringResult>($"{InvokeKeyPrefix}/wechatcontentreview", typeof(ApiStringResult), invokeOption, req);
    }
    /// <summary>
    /// Sends email, verifyCode, password and extraData and returns LoginResult, so a caller gets
    /// the same result shape as from the login methods.
    /// </summary>
    public async Task<LoginResult> RegisterWithEmailAsync(string appId, string email, string verifyCode, string password, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("email", email?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("password", password?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/registerwithemail", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// Matches RegisterWithEmailAsync, with phone in place of email, under the suffix
    /// registerwithphone.
    /// </summary>
    public async Task<LoginResult> RegisterWithPhoneAsync(string appId, string phone, string verifyCode, string password, string extraData, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                // Four fields, phone first and extraData last.
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("phone", phone?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("password", password?.ToString()),
            new KeyValuePair<string, string>("extraData", extraData?.ToString()),
        };
        return await this.Client.InvokeAsync<LoginResult>($"{InvokeKeyPrefix}/registerwithphone", typeof(LoginResult), invokeOption, req);
    }
    /// <summary>
    /// Sends one form field, phone, with no token or code, and returns ApiResult.
    /// </summary>
    public async Task<ApiResult> ForgetPasswordWithPhoneAsync(string appId, string phone, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("phone", phone?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/forgetpasswordwithphone", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// The email counterpart of ForgetPasswordWithPhoneAsync: a single email field under the suffix
    /// forgetpasswordwithemail.
    /// </summary>
    public async Task<ApiResult> ForgetPasswordWithEmailAsync(string appId, string email, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("email", email?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/forgetpasswordwithemail", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// One key, emailOrPhone, carries either kind of address, and this method does not tell which.
    /// verifyCode and newPassword follow it in the form.
    /// </summary>
    public async Task<ApiResult> ResetPasswordWithVerifyCodeAsync(string appId, string emailOrPhone, string verifyCode, string newPassword, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("emailOrPhone", emailOrPhone?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("newPassword", newPassword?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/resetpasswordwithverifycode", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends one phone field and no sessionToken; RequestPhoneVerifyCodeAsync is the variant that
    /// takes a session instead.
    /// </summary>
    public async Task<ApiResult> RequestPhoneVerifyCodeWithSpecialPhoneAsync(string appId, string phone, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("phone", phone?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/requestphoneverifycodewithspecialphone", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends phone and verifyCode and returns ApiResult; nothing in this method keeps or reuses the
    /// outcome.
    /// </summary>
    public async Task<ApiResult> VerifyPhoneWithVerifyCodeAsync(string appId, string phone, string verifyCode, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("phone", phone?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/verifyphonewithverifycode", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends sessionToken and usage in place of a phone number. usage is a free string that this
    /// class does not check.
    /// </summary>
    public async Task<ApiResult> RequestPhoneVerifyCodeAsync(string appId, string sessionToken, string usage, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("usage", usage?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/requestphoneverifycode", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// The email counterpart of RequestPhoneVerifyCodeWithSpecialPhoneAsync, with a single email
    /// field.
    /// </summary>
    public async Task<ApiResult> RequestEmailVerifyCodeWithSpecialEmailAsync(string appId, string email, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("email", email?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/requestemailverifycodewithspecialemail", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends email and verifyCode, mirroring VerifyPhoneWithVerifyCodeAsync under the suffix
    /// verifyemailwithverifycode.
    /// </summary>
    public async Task<ApiResult> VerifyEmailWithVerifyCodeAsync(string appId, string email, string verifyCode, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("email", email?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/verifyemailwithverifycode", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Takes the same arguments as RequestPhoneVerifyCodeAsync, sessionToken and usage, and differs
    /// only in the suffix requestemailverifycode.
    /// </summary>
    public async Task<ApiResult> RequestEmailVerifyCodeAsync(string appId, string sessionToken, string usage, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("usage", usage?.ToString()),
        };
        return await this.Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/requestemailverifycode", typeof(ApiResult), invokeOption, req);
    }
    /// <summary>
    /// Sends an existing sessionToken together with verifyCode and verifyCodeType and returns
    /// SessionResult, the only method here with that type.
    /// </summary>
    public async Task<SessionResult> GetSessionTokenByVerifyCodeAsync(string appId, string sessionToken, string verifyCode, string verifyCodeType, IInvokeOption invokeOption = null)
    {
        if (this.Client == null)
        {
            throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
        }

        WebApiRequest req = new WebApiRequest();
        req.Method = HttpMethodType.Post;
        req.Headers = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("appId", appId?.ToString()),
        };
        req.Querys = null;
                req.Forms = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
            new KeyValuePair<string, string>("verifyCode", verifyCode?.ToString()),
            new KeyValuePair<string, string>("verifyCodeType", verifyCodeType?.ToString()),
        };
        // The key is "onesdkv2_server/user/getsessiontokenbyverifycode", and any exception from
        // InvokeAsync reaches the caller through the await.
        return await this.Client.InvokeAsync<SessionResult>($"{InvokeKeyPrefix}/getsessiontokenbyverifycode", typeof(SessionResult), invokeOption, req);
    }
    }
}
