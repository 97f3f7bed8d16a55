/*
 * A key-value store for passing loosely typed data between scenes. Scene-scoped values live in a
 * dictionary on the singleton instance, and game-scoped values live in a static dictionary. Every
 * public call picks one of them by scope, with Scene as the default. Storing null removes a key,
 * and the typed getters and pops return the given default when the key is missing or holds another
 * type.
 */
using System.Collections.Generic;

namespace Dravinix
{
    /// <summary>
    ///     跨场景数据存储。测试需求
    /// </summary>
    public class SGData : MonoSingletonAC<SGData>
    {
        public enum DataScope
        {
            Scene,
            Game
        }

        /// <summary>
        /// Static, so game-scope values do not depend on the singleton instance and stay when
        /// Release runs.
        /// </summary>
        private static Dictionary<string, object> gameScopeDataDic = new Dictionary<string, object>();

        private Dictionary<string, object> sceneScopeDataDic = new Dictionary<string, object>();

        private static void PutVal(Dictionary<string, object> dic, string key, object value)
        {
            // Storing null deletes the key, so Get cannot tell a stored null from a missing key.
            if (null == value)
            {
                if (dic.ContainsKey(key))
                    dic.Remove(key);
            }
            else
            {
                dic[key] = value;
            }
        }

        private static object GetVal(Dictionary<string, object> dic, string key)
        {
            if (dic.ContainsKey(key))
                return dic[key];
            return null;
        }

        /// <summary>
        /// Returns the value and removes it, so popping the same key a second time yields null.
        /// </summary>
        private static object PopVal(Dictionary<string, object> dic, string key)
        {
            if (dic.ContainsKey(key))
            {
                var val = dic[key];
                dic.Remove(key);
                return val;
            }

            return null;
        }

        private static Dictionary<string, object> GetDataDic(DataScope scope)
        {
            // Scene scope goes through Inst; game scope never touches the instance.
            if (scope == DataScope.Scene)
                return Inst.sceneScopeDataDic;
            return gameScopeDataDic;
        }

        public static void Put(string key, object value, DataScope scope = DataScope.Scene)
        {
            // A non-null value overwrites any existing value under the same key.
            PutVal(GetDataDic(scope), key, value);
        }

        public static object Get(string key, DataScope scope = DataScope.Scene)
        {
            return GetVal(GetDataDic(scope), key);
        }

        public static object Pop(string key, DataScope scope = DataScope.Scene)
        {
            return PopVal(GetDataDic(scope), key);
        }

        public static bool HasKey(string key, DataScope scope = DataScope.Scene)
        {
            // A null or empty key reports false without touching either dictionary.
            if (string.IsNullOrEmpty(key)) return false;
            var dic = GetDataDic(scope);
            // Covers a scene dictionary that Release has set to null.
            if (null == dic) return false;
            return dic.ContainsKey(key);
        }

        public static bool GetBool(string key, bool defaultValue = false, DataScope scope = DataScope.Scene)
        {
            return Cast2Bool(Get(key, scope), defaultValue);
        }

        public static int GetInt(string key, int defaultValue = 0, DataScope scope = DataScope.Scene)
        {
            return Cast2Int(Get(key, scope), defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0, DataScope scope = DataScope.Scene)
        {
            return Cast2Float(Get(key, scope), defaultValue);
        }

        public static string GetString(string key, string defaultValue = null, DataScope scope = DataScope.Scene)
        {
            return Cast2String(Get(key, scope), defaultValue);
        }

        public static bool PopBool(string key, bool defaultValue = false, DataScope scope = DataScope.Scene)
        {
            // Pop variants remove the key even when the stored value has the wrong type and the
            // default is returned.
            return Cast2Bool(Pop(key, scope), defaultValue);
        }

        public static int PopInt(string key, int defaultValue = 0, DataScope scope = DataScope.Scene)
        {
            return Cast2Int(Pop(key, scope), defaultValue);
        }


        public static float PopFloat(string key, float defaultValue = 0, DataScope scope = DataScope.Scene)
        {
            return Cast2Float(Pop(key, scope), defaultValue);
        }


        public static string PopString(string key, string defaultValue = null, DataScope scope = DataScope.Scene)
        {
            return Cast2String(Pop(key, scope), defaultValue);
        }

        private static bool Cast2Bool(object val, bool defaultValue = false)
        {
            // The type test is exact: a stored int read with GetFloat returns the default, and so
            // does a boxed long read with GetInt.
            return null != val && val is bool ? (bool) val : defaultValue;
        }

        private static int Cast2Int(object val, int defaultValue = 0)
        {
            return null != val && val is int ? (int) val : defaultValue;
        }

        private static float Cast2Float(object val, float defaultValue = 0)
        {
            return null != val && val is float ? (float) val : defaultValue;
        }

        private static string Cast2String(object val, string defaultValue = null)
        {
            return null != val && val is string ? (string) val : defaultValue;
        }

        protected override void Construct()
        {
            gameObject.name = "SGData";
        }

        protected override void Release()
        {
            // Drops the scene dictionary together with the instance; game-scope data is kept.
            sceneScopeDataDic = null;
        }

        public static void ClearAll()
        {
            // Scene data is cleared only if an instance exists, while game data is cleared
            // unconditionally.
            if (Exist()) Inst.sceneScopeDataDic.Clear();
            gameScopeDataDic.Clear();
        }
    }
}
