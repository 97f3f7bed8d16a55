/*
 * Keeps a registry of page components by name, together with the navigation history used for going
 * back. A page enters the registry in one of two ways: GetPage finds a scene object of that name
 * carrying an AbstractPage, or Add registers it after PageMgr instantiates it. The history is a
 * stack of PagePathPoint entries. ForwardPathPoint pushes the current point when the base page
 * changes, and BackwardPathPoint pops it, falling back to a point on the start page. The bulk hide
 * and query helpers walk the cached pages, and Unload destroys them all and resets both the
 * registry and the history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix;

namespace VelviVo
{
    using UnityEngine;

    /// <summary>
    /// 页面的缓存容器, 相当于一个并不规范的对象池
    /// </summary>
    public class PageCaches : MonoSingleton<PageCaches>
    {
        /// <summary>
        /// Entries may refer to pages whose GameObject has been destroyed. The loops below test
        /// each item with Unity's overloaded bool or null check, which is false for destroyed
        /// objects.
        /// </summary>
        private readonly Dictionary<string, AbstractPage> _caches = new Dictionary<string, AbstractPage>();
        /// <summary>
        /// Holds earlier path points with the newest on top. CurrentPathPoint is not in this stack
        /// until ForwardPathPoint pushes it.
        /// </summary>
        private readonly Stack<PagePathPoint> _pathPointsStack = new Stack<PagePathPoint>();

        /// <summary>
        /// 当前路径点
        /// </summary>
        public PagePathPoint CurrentPathPoint = new PagePathPoint();

        /// <summary>
        /// 根据名字获取页面对象
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public AbstractPage GetPage(string pageName)
        {
            // On a miss, the code falls back to GameObject.Find by name, which only finds active
            // objects. A found object is cached only if it carries an AbstractPage, so a name
            // without one is searched again on every call.
            if (!_caches.ContainsKey(pageName))
            {
                var go = GameObject.Find(pageName);
                if (go != null)
                {
                    var page = go.GetComponent<AbstractPage>();
                    if (page != null)
                        _caches.Add(pageName, page);
                }
            }

            // Returns null when neither the cache nor the scene supplied the page.
            return _caches.GetValueOrDefault(pageName);
        }

        public void Add(string pageName, AbstractPage page)
        {
            // TryAdd keeps the first page registered under a name, so a later Add with the same
            // name is ignored.
            _caches.TryAdd(pageName, page);
        }

        protected override void Construct()
        {
            gameObject.name = GetType().ToString();
        }

        protected override void Release()
        {
        }

        /// <summary>
        /// 隐藏所有的弹窗
        /// </summary>
        public void HideAllPopPage()
        {
            foreach (var item in _caches.Values)
            {
                // Only pop and tip pages that are shown and not already dismissing are hidden.
                // Each gets false for the argument that PageMgr.Hide fills from its
                // eraseOnPathPoint flag.
                if (item && IsPopPage(item) && item.Shown && !item.Dismissing)
                    item.Hide(false);
            }
        }

        /// <summary>
        /// 隐藏所有的面板界面
        /// </summary>
        public void HideAllSurfacePage()
        {
            foreach (var item in _caches.Values)
            {
                if (item && item.Shown && !item.Dismissing && item.PageType == PageType.SurfacePage)
                    item.Hide(false);
            }
        }

        /// <summary>
        /// 是否弹窗
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public bool IsPopPage(AbstractPage page)
        {
            return page.PageType == PageType.PopPage || page.PageType == PageType.TipPage;
        }

        /// <summary>
        /// 卸载页面，保留
        /// </summary>
        public void Unload()
        {
            foreach (var item in _caches.Values)
            {
                // DestroyImmediate removes each page object within this call rather than at the
                // end of the frame.
                if (item) DestroyImmediate(item.gameObject);
            }

            _caches.Clear();
            _pathPointsStack.Clear();
            // CurrentPathPoint keeps its BasePageName; only its page records are emptied.
            CurrentPathPoint.ClearRecord();
        }

        /// <summary>
        /// 是否有弹出页面开启
        /// </summary>
        /// <param name="exceptPages">例外页面</param>
        /// <returns></returns>
        public bool AnyPopPageOn(params string[] exceptPages)
        {
            foreach (var item in _caches)
            {
                // Visibility here is judged by isActiveAndEnabled, not by the Shown flag the hide
                // helpers use.
                if (item.Value != null && IsPopPage(item.Value) && item.Value.isActiveAndEnabled)
                {
                    if (!exceptPages.Contains(item.Value.PageName))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the negation of AnyPopPageOn for the same exceptions. It returns false as soon as
        /// one active pop or tip page is not excepted.
        /// </summary>
        public bool AllPopPageHide(params string[] exceptPages)
        {
            foreach (var item in _caches)
            {
                if (item.Value != null &&
                    IsPopPage(item.Value) &&
                    !exceptPages.Contains(item.Value.PageName) &&
                    item.Value.isActiveAndEnabled)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 进入页面，存储上一次的页面
        /// </summary>
        /// <param name="basePageName"></param>
        public void ForwardPathPoint(string basePageName)
        {
            // Re-entering the current base page changes nothing, so the current point keeps its
            // page records.
            if (CurrentPathPoint.BasePageName != basePageName)
            {
                //当前的BasePage不为空，将其存储进入Stack<PagePathPoint>
                if (!string.IsNullOrEmpty(CurrentPathPoint.BasePageName))
                    //存储上一次的位置记录
                    _pathPointsStack.Push(CurrentPathPoint);

                // The new base page starts with empty records. The old point is kept in the stack
                // only if it had a base page name; otherwise it is discarded.
                CurrentPathPoint = new PagePathPoint();
                CurrentPathPoint.BasePageName = basePageName;
            }
        }

        /// <summary>
        /// 页面回退，获取上一次页面
        /// </summary>
        /// <returns></returns>
        public PagePathPoint BackwardPathPoint()
        {
            // An empty history yields a new point on StartPageName, so going back with no history
            // lands on the start page.
            return _pathPointsStack.Count > 0
                ? _pathPointsStack.Pop()
                : new PagePathPoint { BasePageName = PagePathPoint.StartPageName };
        }

        public void ClearPath()
        {
            if (_pathPointsStack.Count > 0) _pathPointsStack.Clear();
        }

        public bool CachedBasePage(string basePageName)
        {
            if (string.IsNullOrEmpty(basePageName)) return false;

            // Matches a point anywhere in the history, not only the top one.
            return _pathPointsStack.Count > 0 && _pathPointsStack.Any(p => p.BasePageName.Equals(basePageName));
        }
    }
}
