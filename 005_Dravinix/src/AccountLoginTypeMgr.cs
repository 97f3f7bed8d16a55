/*
 * Persists the chosen login type and per-user binding flags in PlayerPrefs. The setters save to
 * disk immediately, while Clear deletes only the login type key and leaves every Binded_ flag in
 * place.
 */
using UnityEngine;
 
namespace Dravinix
{
    public static class AccountLoginTypeMgr
    {
        private const string Key = "AccountLoginType"; 

        public static AccountLoginType GetLoginType()
        {
            // Returns the enum value 0 when nothing has been stored yet.
            return (AccountLoginType)PlayerPrefs.GetInt(Key, 0);
        }
        public static void SetLoginType(AccountLoginType loginType)        
        {
            PlayerPrefs.SetInt(Key, (int)loginType);
            PlayerPrefs.Save();
        }
        public static void Clear()
        {
            PlayerPrefs.DeleteKey(Key);
        }
        public static void SetAccountBinded(string userId)
        {
            PlayerPrefs.SetInt("Binded_" + userId, 1);
            PlayerPrefs.Save();
        }

        public static bool IsAccoutBinded(string userId)
        {
            return PlayerPrefs.GetInt("Binded_" + userId, 0) != 0;
        }
    }
}
