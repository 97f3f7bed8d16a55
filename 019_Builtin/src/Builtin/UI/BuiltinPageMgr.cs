/*
 * Static registry that opens builtin pages by name and keeps one instance per name. ShowPage
 * reuses a cached page, or on first use loads the prefab through BuiltinLoader.UIPrefabLoader. It
 * instantiates the prefab under a named child of UIParent ("BaseParent" or "PopParent"), shows it
 * and caches it. Clear empties the cache but leaves the page objects in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Builtin.UI
{
    internal static class BuiltinPageMgr
    {
        public static Transform UIParent
        {
            get
            {
                // Looked up by name once and cached; Unity's null check means a destroyed parent
                // is searched for again.
                if (_uiParent == null)
                {
                    var parent = GameObject.Find("UIParent");
                    if (parent != null)
                    {
                        _uiParent = parent.transform;
                    }
                }
                
                return _uiParent;
            }
            set => _uiParent = value;
        }

        private static Dictionary<string, BuiltinAbstractPage> _cache = new Dictionary<string, BuiltinAbstractPage>();
        private static Transform _uiParent;

        public static void Clear()
        {
            _cache.Clear();
        }

        /// <summary>
        /// 打开BasePage界面
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public static BuiltinAbstractPage ShowBasePage(string pageName)
        {
            // Base pages are shown without parameters.
            var page = ShowPage(pageName, "BaseParent");
            // 放到最后面
            if (page != null)
                page.transform.SetAsFirstSibling();

            return page;
        }

        /// <summary>
        /// 打开PopPage界面
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="param">界面参数</param>
        /// <returns></returns>
        public static BuiltinAbstractPage ShowPopPage(string pageName, PageParam param = null)
        {
            return ShowPage(pageName, "PopParent", param);
        }
            
        /// <summary>
        /// Tip pages use the same "PopParent" container as pop pages.
        /// </summary>
        public static BuiltinAbstractPage ShowTipPage(string pageName, PageParam param = null)
        {
            return ShowPage(pageName, "PopParent", param);
        }

        static BuiltinAbstractPage ShowPage(string pageName, string pageParent, PageParam param = null)
        {
            // A cached page is shown again, which ends in OnRefresh if it is already open.
            if (_cache.ContainsKey(pageName))
            {
                var page = _cache[pageName];
                page.Show(pageName, param);
                return page;
            }

            var returnPage = Show(pageName, pageParent);
            if (returnPage != null)
            {
                // The page is added to the cache only after Show returns, so if Show throws the
                // page is not cached.
                returnPage.Show(pageName, param);
                _cache.Add(pageName, returnPage);
            }
            return returnPage;
        }

        static BuiltinAbstractPage Show(string pageName, string pageParent)
        {
            var pagePrefab = BuiltinLoader.UIPrefabLoader(pageName);
            // A missing prefab returns null and nothing is cached, so the next call tries to load
            // it again.
            if(pagePrefab == null) return null;

            var page = Object.Instantiate(pagePrefab, GetPageRootParent(pageParent));
            if (page != null)
            {
                // Renaming drops Unity's "(Clone)" suffix, so the object name matches the cache
                // key.
                page.name = pageName;
                var p = page.GetComponent<BuiltinAbstractPage>();
                if (p != null)
                {
                    return p;
                }
            }
            
            return null;
        }

        public static Transform GetPageRootParent(string pageParent)
        {
            // Transform.Find looks for the container by name under UIParent.
            return UIParent.Find(pageParent);
        }
        
    }
}
