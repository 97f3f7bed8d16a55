// Sign-in part of the game-server stand-in: POST /onesdkv2_server/user/<name> with a url-encoded form; answers {"code","msg","data"}.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int UserNotExist = -400000, AccountOrPasswordIncorrect = -399998, PasswordRequirementNotMet = -399997,
            EmailAlreadyRegistered = -399994, VerifyCodeIncorrect = -399992, TokenInvalid = -399991, ApiParameterError = -399988,
            PhoneNumberAlreadyInUse = -399977, EmailAlreadyInUse = -399976, RealNameAlreadyVerified = -399979;

        private sealed class Account
        {
            public string Email, Phone, Password, NickName, SessionToken, UserToken, VerifyToken, RealName, IdentityCard;
            public int RoleId;
            public long PasswordUpdateTime;
            public bool RealNameVerified;
            // The devices the account logged in from, by the deviceId and deviceName headers each request carries.
            public readonly JsonArray Devices = new JsonArray();
        }

        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Account> _allAccounts = new List<Account>();
        private readonly Dictionary<string, string> _verifyCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private Account FindBySession(string session)
        {
            if (session == null) return null;
            foreach (var a in _allAccounts) if (a.SessionToken == session) return a;
            return null;
        }

        private string SignIn(string name, Dictionary<string, string> f, System.Net.HttpListenerRequest request)
        {
            _signInRequest = request;
            var account = FindBySession(Get(f, "sessionToken") ?? Get(f, "session"));
            switch (name)
            {
                case "requestphoneverifycodewithspecialphone": return SendCode(Get(f, "phone"));
                case "requestemailverifycodewithspecialemail": return SendCode(Get(f, "email"));
                case "forgetpasswordwithphone": return Find(Get(f, "phone")) == null ? Fail(UserNotExist, "user not exist") : SendCode(Get(f, "phone"));
                case "forgetpasswordwithemail": return Find(Get(f, "email")) == null ? Fail(UserNotExist, "user not exist") : SendCode(Get(f, "email"));
                case "requestphoneverifycode":
                    return account == null ? Fail(TokenInvalid, "token invalid") : SendCode(account.Phone ?? account.Email);
                case "requestemailverifycode":
                    return account == null ? Fail(TokenInvalid, "token invalid") : SendCode(account.Email ?? account.Phone);
                case "verifyphonewithverifycode": return CodeOk(Get(f, "phone"), Get(f, "verifyCode")) ? Ok(null) : Fail(VerifyCodeIncorrect, "verify code incorrect");
                case "verifyemailwithverifycode": return CodeOk(Get(f, "email"), Get(f, "verifyCode")) ? Ok(null) : Fail(VerifyCodeIncorrect, "verify code incorrect");
                case "registerwithemail": return Register(Get(f, "email"), null, Get(f, "verifyCode"), Get(f, "password"));
                case "registerwithphone": return Register(null, Get(f, "phone"), Get(f, "verifyCode"), Get(f, "password"));
                case "loginwithusernameandpass":
                {
                    var a = Find(Get(f, "userName"));
                    if (a == null) return Fail(UserNotExist, "user not exist");
                    var sent = Get(f, "password");
                    if (a.Password == null || sent == null || (sent != a.Password && !(Encrypted(sent) && Encrypted(a.Password))))
                        return Fail(AccountOrPasswordIncorrect, "account or password incorrect");
                    return LoginOk(a);
                }
                case "loginwithphoneandverifycode": return LoginByCode(null, Get(f, "phone"), Get(f, "verifyCode"));
                case "loginwithemailandverifycode": return LoginByCode(Get(f, "email"), null, Get(f, "verifyCode"));
                case "loginwithsession": return account == null ? Fail(TokenInvalid, "token invalid") : LoginOk(account);
                case "testlogin": case "thirdpartlogin": case "loginwithonekeytoken": return LoginOk(NewAccount(null, null, null));
                case "resetpasswordwithverifycode":
                {
                    var key = Get(f, "emailOrPhone");
                    var a = Find(key);
                    if (a == null) return Fail(UserNotExist, "user not exist");
                    if (!CodeOk(key, Get(f, "verifyCode"))) return Fail(VerifyCodeIncorrect, "verify code incorrect");
                    if (string.IsNullOrEmpty(Get(f, "newPassword"))) return Fail(PasswordRequirementNotMet, "password requirement not met");
                    a.Password = Get(f, "newPassword");
                    a.PasswordUpdateTime = Now;
                    return Ok(null);
                }
                case "changepassword":
                {
                    if (account == null) return Fail(TokenInvalid, "token invalid");
                    if (!AccountCodeOk(account, Get(f, "verifyCodeType"), Get(f, "verifyCode"))) return Fail(VerifyCodeIncorrect, "verify code incorrect");
                    if (string.IsNullOrEmpty(Get(f, "newPassword"))) return Fail(PasswordRequirementNotMet, "password requirement not met");
                    account.Password = Get(f, "newPassword");
                    account.PasswordUpdateTime = Now;
                    account.SessionToken = NewToken();
                    return Ok(new JsonObject { ["SessionToken"] = account.SessionToken, ["PasswordUpdateTime"] = account.PasswordUpdateTime });
                }
                case "getsessiontokenbyverifycode":
                    if (account == null) return Fail(TokenInvalid, "token invalid");
                    if (!AccountCodeOk(account, Get(f, "verifyCodeType"), Get(f, "verifyCode"))) return Fail(VerifyCodeIncorrect, "verify code incorrect");
                    account.VerifyToken = NewToken();
                    return Ok(account.VerifyToken);
                case "bindingphonenumber": return Bind(account, null, Get(f, "phone"), Get(f, "verifyCode"), null);
                case "bindingemail": return Bind(account, Get(f, "email"), null, Get(f, "verifyCode"), null);
                case "changemobilephone": return Bind(account, null, Get(f, "phoneNumber"), Get(f, "verifyCode"), Get(f, "verifyToken") ?? "");
                case "changeemail": return Bind(account, Get(f, "newEmail"), null, Get(f, "verifyCode"), Get(f, "verifyToken") ?? "");
                case "getuserdata": return account == null ? Fail(TokenInvalid, "token invalid") : Ok(UserJson(account, false));
                case "getusertoken":
                    return account == null ? Fail(TokenInvalid, "token invalid") : Ok(new JsonObject { ["RoleId"] = account.RoleId.ToString(), ["UserToken"] = account.UserToken });
                case "changenickname":
                    if (account == null) return Fail(TokenInvalid, "token invalid");
                    account.NickName = Get(f, "newNickName") ?? account.NickName;
                    return Ok(null);
                case "getcouponinfos": return account == null ? Fail(TokenInvalid, "token invalid") : Ok(new JsonArray());
                case "querybalance": return account == null ? Fail(TokenInvalid, "token invalid") : Ok(new JsonObject());
                case "realnameverify":
                    if (account == null) return Fail(TokenInvalid, "token invalid");
                    if (account.RealNameVerified) return Fail(RealNameAlreadyVerified, "real name verified");
                    if (Get(f, "realName") == null || Get(f, "identityCard") == null) return Fail(ApiParameterError, "parameter error");
                    account.RealName = Get(f, "realName");
                    account.IdentityCard = Get(f, "identityCard");
                    account.RealNameVerified = true;
                    return Ok(RealNameJson(account));
                case "getrealnameinfo":
                    if (account == null) return Fail(TokenInvalid, "token invalid");
                    if (!AccountCodeOk(account, Get(f, "verifyCodeType"), Get(f, "verifyCode"))) return Fail(VerifyCodeIncorrect, "verify code incorrect");
                    return Ok(RealNameJson(account));
                case "removelogindevice":
                {
                    if (account == null) return Fail(TokenInvalid, "token invalid");
                    var device = Get(f, "deviceId");
                    for (int i = account.Devices.Count - 1; i >= 0; i--)
                        if ((string)account.Devices[i]["DeviceId"] == device) account.Devices.RemoveAt(i);
                    return Ok(null);
                }
                case "setrealnameid": case "submitroleinfo": case "updatethirdpartaccountinfo":
                case "deleteroledata": case "canceldeleteroledata":
                    return account == null ? Fail(TokenInvalid, "token invalid") : Ok(null);
                case "sendwxminisubscribemessage": return Ok(null);
                case "decryptwxminidata": case "getwechatminiopenid": case "wechatcontentreview": return Ok("");
                case "getcountrycallingcode": return "86";
                case "getgameurl": return "";
                default: return null;
            }
        }

        // A password as the client's SDK sends it: encrypted to its sign-in service's public key (RSA-1024 with random
        // padding, in base64). The stand-in holds no private key, so it can't read or compare two such: an encrypted
        // password logs in an account whose password was set encrypted too. Others are compared as sent.
        private static bool Encrypted(string password) =>
            Convert.TryFromBase64String(password, new byte[password.Length], out var length) && length == 128;

        private Account Find(string key) => key != null && _accounts.TryGetValue(key, out var a) ? a : null;
        private bool CodeOk(string key, string code) => key != null && code != null && _verifyCodes.TryGetValue(key, out var c) && c == code;
        private bool AccountCodeOk(Account a, string type, string code) =>
            type == "1" || type == "Email" ? CodeOk(a.Email, code) : type == "0" || type == "Phone" ? CodeOk(a.Phone, code) : CodeOk(a.Phone, code) || CodeOk(a.Email, code);
        private static string NewToken() => Guid.NewGuid().ToString("N");

        private string SendCode(string key)
        {
            if (key == null) return Fail(ApiParameterError, "parameter error");
            var code = Random.Shared.Next(100000, 1000000).ToString();
            _verifyCodes[key] = code;
            Console.WriteLine($"game-server:   verify code for {key}: {code}");
            return Ok(null);
        }

        private Account NewAccount(string email, string phone, string password)
        {
            // A new account has no user name and no real name until the player sets them.
            var a = new Account { Email = email, Phone = phone, Password = password, RoleId = _nextPlayerId++, PasswordUpdateTime = Now };
            if (email != null) _accounts[email] = a;
            if (phone != null) _accounts[phone] = a;
            _allAccounts.Add(a);
            return a;
        }

        private string Register(string email, string phone, string code, string password)
        {
            var key = email ?? phone;
            if (key == null) return Fail(ApiParameterError, "parameter error");
            if (Find(key) != null) return email != null ? Fail(EmailAlreadyRegistered, "email already registered") : Fail(PhoneNumberAlreadyInUse, "phone already in use");
            if (!CodeOk(key, code)) return Fail(VerifyCodeIncorrect, "verify code incorrect");
            if (string.IsNullOrEmpty(password)) return Fail(PasswordRequirementNotMet, "password requirement not met");
            return LoginOk(NewAccount(email, phone, password));
        }

        private string LoginByCode(string email, string phone, string code)
        {
            var key = email ?? phone;
            if (!CodeOk(key, code)) return Fail(VerifyCodeIncorrect, "verify code incorrect");
            return LoginOk(Find(key) ?? NewAccount(email, phone, null));
        }

        private string Bind(Account a, string email, string phone, string code, string verifyToken)
        {
            if (a == null) return Fail(TokenInvalid, "token invalid");
            if (verifyToken != null && verifyToken != a.VerifyToken) return Fail(TokenInvalid, "verify token invalid");
            var key = email ?? phone;
            var other = Find(key);
            if (other != null && other != a) return email != null ? Fail(EmailAlreadyInUse, "email already in use") : Fail(PhoneNumberAlreadyInUse, "phone already in use");
            if (!CodeOk(key, code)) return Fail(VerifyCodeIncorrect, "verify code incorrect");
            if (email != null) { if (a.Email != null) _accounts.Remove(a.Email); a.Email = email; }
            else { if (a.Phone != null) _accounts.Remove(a.Phone); a.Phone = phone; }
            _accounts[key] = a;
            return Ok(new JsonObject { ["SessionToken"] = a.SessionToken, ["NewEmail"] = a.Email, ["NewPhoneNumber"] = a.Phone });
        }

        private string LoginOk(Account a)
        {
            a.SessionToken = NewToken();
            a.UserToken = NewToken();
            AddLoginDevice(a);
            return Ok(UserJson(a, true));
        }

        // The request the sign-in part answers now (its headers name the device).
        private System.Net.HttpListenerRequest _signInRequest;

        // The device of this login, once per device id, with the time of its last login.
        private void AddLoginDevice(Account a)
        {
            var id = _signInRequest?.Headers["deviceId"];
            if (id == null) return;
            var name = _signInRequest.Headers["deviceName"];
            try { name = name == null ? id : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(name)); }
            catch (FormatException) { }
            for (int i = a.Devices.Count - 1; i >= 0; i--)
                if ((string)a.Devices[i]["DeviceId"] == id) a.Devices.RemoveAt(i);
            a.Devices.Add(new JsonObject { ["DeviceId"] = id, ["DeviceName"] = name, ["CityName"] = "", ["LoginTime"] = Now });
        }

        private static JsonObject RealNameJson(Account a) =>
            new JsonObject { ["RealName"] = a.RealName, ["IdentityCard"] = a.IdentityCard, ["Age"] = Age(a.IdentityCard) };

        // The age an 18-digit identity card number gives (its digits 7-14 are the birth date).
        private static int Age(string card)
        {
            if (card == null || card.Length < 14 || !DateTime.TryParseExact(card.Substring(6, 8), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var born)) return 0;
            var today = DateTime.UtcNow.AddHours(8).Date;
            return today.Year - born.Year - (today < born.AddYears(today.Year - born.Year) ? 1 : 0);
        }

        private static JsonObject UserJson(Account a, bool login)
        {
            var o = new JsonObject
            {
                ["NickName"] = a.NickName, ["Avatar"] = "", ["MobilePhoneNumber"] = a.Phone, ["Email"] = a.Email, ["RealNameVerified"] = a.RealNameVerified,
                ["PasswordUpdateTime"] = a.PasswordUpdateTime, ["LoginDeviceInfos"] = a.Devices.DeepClone(), ["Coupons"] = new JsonArray(),
            };
            if (!login) return o;
            o["RoleId"] = a.RoleId.ToString();
            o["RoleState"] = 0;
            o["RoleInfos"] = new JsonArray();
            o["SessionToken"] = a.SessionToken;
            o["UserToken"] = a.UserToken;
            o["IsAuthenticatedAccount"] = true;
            o["SaveSessionToken"] = true;
            return o;
        }

        private static string Ok(JsonNode data) => new JsonObject { ["code"] = 0, ["msg"] = "Success", ["data"] = data }.ToJsonString();
        private static string Fail(int code, string msg) => new JsonObject { ["code"] = code, ["msg"] = msg }.ToJsonString();
    }
}
