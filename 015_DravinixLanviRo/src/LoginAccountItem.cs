/*
 * Persists a short list of recently used accounts, each an id and session token, and drives the
 * list row that shows one of them. AddLoginAccounts moves the account just logged in to the newest
 * position. A row's delete button and a rejected session switch both remove the entry through
 * DeleteLoginAccounts. Each change reads the whole list, edits it and writes it back as a JSON
 * array.
 */
using System;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using Debug = UnityEngine.Debug;

namespace Dravinix.LanviRo
{
    /// <summary>
    /// A persisted recent-login entry. The list is stored as JSON in DravinixPlayerPrefs, oldest
    /// first.
    /// </summary>
    public class LoginAccountItemData
    {
        public string AccountId;

        public string Session;

        private const string LanviRoLoginAccountsKey = "LanviRo_LoginAccounts";

        /// <summary>
        /// Never returns null: an empty stored string deserializes to null and malformed JSON
        /// throws, and both give an empty list.
        /// </summary>
        public static System.Collections.Generic.List<LoginAccountItemData> GetLoginAccounts()
        {
            System.Collections.Generic.List<LoginAccountItemData> list;
            try
            {
                list = JsonConvert.DeserializeObject<System.Collections.Generic.List<LoginAccountItemData>>(
                    DravinixPlayerPrefs.GetString(LanviRoLoginAccountsKey, ""));
            }
            catch (Exception e)
            {
                list = new System.Collections.Generic.List<LoginAccountItemData>();
                Debug.Log(e);
            }

            if (list == null)
            {
                list = new System.Collections.Generic.List<LoginAccountItemData>();
            }

            return list;
        }

        public static void AddLoginAccounts(LoginResult loginResult)
        {
            var accounts = GetLoginAccounts();
            // The phone number serves as the account id, so removing then appending moves a repeat
            // login to the end instead of duplicating it.
            accounts.RemoveAll(account => account.AccountId == loginResult.Data.MobilePhoneNumber);
            accounts.Add(new LoginAccountItemData()
            {
                AccountId = loginResult.Data.MobilePhoneNumber,
                Session = loginResult.Data.SessionToken
            });
            
            // One entry is added per call, so dropping index 0 once keeps the list at five when it
            // held at most five. For example, five stored plus a new id is six, and the oldest
            // goes.
            if (accounts.Count > 5)
            {
                accounts.RemoveAt(0);
            }
            
            
            DravinixPlayerPrefs.SetString(LanviRoLoginAccountsKey, JsonConvert.SerializeObject(accounts.ToArray()));
            DravinixPlayerPrefs.Save();
        }

        public static void DeleteLoginAccounts(LoginAccountItemData config)
        {
            var accounts = GetLoginAccounts();
            // Matches by AccountId alone; the stored session plays no part.
            accounts.RemoveAll(account => account.AccountId == config.AccountId);

            DravinixPlayerPrefs.SetString(LanviRoLoginAccountsKey, JsonConvert.SerializeObject(accounts.ToArray()));
            DravinixPlayerPrefs.Save();
        }
    }

    public class LoginAccountItem : MonoBehaviour
    {
        public Text Account;

        /// <summary>
        /// Set by UpdateItem, which must run before ShowDelete or either tap handler reads it.
        /// </summary>
        private LoginAccountItemData _config;


        public Button DeleteButton;

        public bool IsDelete;

        public Action OnChange;

        public void UpdateItem(LoginAccountItemData config)
        {
            _config = config;
            Account.text = config.AccountId;
            gameObject.SetActive(true);
        }

        public void ShowDelete(bool value)
        {
            // The signed-in account's row never offers delete, whatever value is passed.
            if (_config.AccountId == OneSDKAccountMgr.GetAccountPhoneOrEmail())
            {
                DeleteButton.gameObject.SetActive(false);
                return;
            }

            DeleteButton.gameObject.SetActive(value);
        }

        public void OnTapDelete()
        {
            LoginAccountItemData.DeleteLoginAccounts(_config);
            // Unity defers Destroy to the end of the frame, so the lines after it still run.
            Destroy(gameObject);
            IsDelete = true;
            OnChange?.Invoke();
        }

        public async void OnTapInfo()
        {
            if (_config.AccountId == OneSDKAccountMgr.GetAccountPhoneOrEmail())
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.当前账号已登录));
            }
            else
            {
                string session = _config.Session;
                if (!string.IsNullOrWhiteSpace(session))
                {
                    try
                    {
                        var loginResult = await OneSDKMgr.Inst.LoginWithSession(session);

                        if (loginResult.Successful)
                        {
                            LanviRoBasePage.ShowTips(
                                LanguageMgr.GetValue(LanviRoLanguageKey.已成功切换通行证账号X, _config.AccountId));
                            OnChange?.Invoke();
                        }
                        else
                        {
                            // A rejected session removes the stored entry and this row before the
                            // error is shown.
                            OnTapDelete();
                            LanviRoBasePage.ErrTips(loginResult);
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception message is used as a lookup key, so without an entry it is
                        // shown as-is, then rethrown.
                        LanviRoBasePage.ShowTips(LanguageMgr.GetValue(e.Message));
                        throw;
                    }
                }
            }
        }
    }
}
