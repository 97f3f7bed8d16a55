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
            PhoneNumberAlreadyInUse = -399977, EmailAlreadyInUse = -399976;

        private sealed class Account
        {
            public string Email, Phone, Password, NickName, SessionToken, UserToken, VerifyToken;
            public int RoleId;
            public long PasswordUpdateTime;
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

        private string SignIn(string name, Dictionary<string, string> f)
        {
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
                    if (a.Password == null || a.Password != Get(f, "password")) return Fail(AccountOrPasswordIncorrect, "account or password incorrect");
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
                case "realnameverify": case "getrealnameinfo":
                    return account == null ? Fail(TokenInvalid, "token invalid")
                        : Ok(new JsonObject { ["RealName"] = Get(f, "realName") ?? "", ["IdentityCard"] = Get(f, "identityCard") ?? "", ["Age"] = 18 });
                case "setrealnameid": case "removelogindevice": case "submitroleinfo": case "updatethirdpartaccountinfo":
                case "deleteroledata": case "canceldeleteroledata":
                    return account == null ? Fail(TokenInvalid, "token invalid") : Ok(null);
                case "sendwxminisubscribemessage": return Ok(null);
                case "decryptwxminidata": case "getwechatminiopenid": case "wechatcontentreview": return Ok("");
                case "getcountrycallingcode": return "86";
                case "getgameurl": return "";
                default: return null;
            }
        }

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
            var a = new Account { Email = email, Phone = phone, Password = password, RoleId = _nextPlayerId++, PasswordUpdateTime = Now };
            a.NickName = "Pilot" + a.RoleId;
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
            return Ok(UserJson(a, true));
        }

        private static JsonObject UserJson(Account a, bool login)
        {
            var o = new JsonObject
            {
                ["NickName"] = a.NickName, ["Avatar"] = "", ["MobilePhoneNumber"] = a.Phone, ["Email"] = a.Email, ["RealNameVerified"] = true,
                ["PasswordUpdateTime"] = a.PasswordUpdateTime, ["LoginDeviceInfos"] = new JsonArray(), ["Coupons"] = new JsonArray(),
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
