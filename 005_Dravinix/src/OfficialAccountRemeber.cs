/*
 * Keeps the official account's session token and user name in PlayerPrefs. The token is stored as
 * Base64 of its UTF-8 bytes and decoded on read; the name is stored as plain text.
 */
using System;
using UnityEngine;
using System.Text;

namespace Dravinix
{
    public static class OfficialAccountRemeber
    {
        private const string SessionKey = "OfficialSessionToken";
        private const string UserNameKey = "OfficialUserName";

        public static void RememberSession(string session)
        {
            // A null or empty session is ignored, which leaves any earlier token in place.
            if (!string.IsNullOrEmpty(session))
            {
                var bytes = Encoding.UTF8.GetBytes(session);
                var str = Convert.ToBase64String(bytes);
                PlayerPrefs.SetString(SessionKey, str);
                PlayerPrefs.Save();
            }
        }

        public static void RememberUserName(string userName)
        {
            PlayerPrefs.SetString(UserNameKey, userName);
            PlayerPrefs.Save();
        }

        public static string GetUserName()
        {
            // Returns an empty string when no name was ever stored.
            return PlayerPrefs.GetString(UserNameKey);
        }

        public static string GetSession()
        {
            if (PlayerPrefs.HasKey(SessionKey))
            {
                try
                {
                    var str = PlayerPrefs.GetString(SessionKey);
                    if (!string.IsNullOrEmpty(str))
                    {
                        // Stored text that is not valid Base64 throws here. The exception is
                        // logged and null is returned, the same as for a missing or empty value.
                        var bytes = Convert.FromBase64String(str);
                        var session = Encoding.UTF8.GetString(bytes);
                        return session;
                    }
                }
                catch (Exception exp)
                {
                    Debug.LogException(exp);
                }
            }

            return null;
        }

        public static void Clear()
        {
            // Removes only the token; the remembered user name stays, and nothing is saved here.
            PlayerPrefs.DeleteKey(SessionKey);
        }
    }
}
