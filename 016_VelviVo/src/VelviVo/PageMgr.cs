/*
 * Acts as the static entry point for showing, hiding, loading and navigating UI pages. Each page
 * is first looked up through PageCaches. If it is absent, it is built from the prefab PageLoader
 * returns and parented under the root mapped to its PageType, so PageLoader must be set before any
 * page can be created. Base pages replace one another and record a path point, and pop pages are
 * recorded against the current base page. ReturnPage replays that record to restore the previous
 * base page and its pops. Tip, block, bubble and surface pages are shown on their own layers
 * without entering the history.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace VelviVo
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using Debug = UnityEngine.Debug;
    using Object = UnityEngine.Object;
    using Dravinix;

    /// <summary>
    /// 界面管理器 用于界面的显示和隐藏
    /// </summary>
    public static class PageMgr
    {
        //用静态构造函数原因
        //1: 本身就是静态类
        //2: 是非泛型类
        //3: 全部是静态成员
        //4: 必须在第一次使用PageMgr的任意静态成员之前完成初始化
        //静态构造函数会在第一次使用类之前自动调用其静态构造函数，执行静态初始化工作，以确保这些对象在使用前已经初始化
        static PageMgr()
        {
            // Pop, tip and bubble pages share one parent, so sibling order alone decides which of
            // them draws on top. Types missing from this map use UIParent itself.
            pageRootParentDic.Add(PageType.BasePage, "BaseParent");
            pageRootParentDic.Add(PageType.PopPage, "PopParent");
            pageRootParentDic.Add(PageType.TipPage, "PopParent");
            pageRootParentDic.Add(PageType.BubblePage, "PopParent");
            pageRootParentDic.Add(PageType.SurfacePage, "SurfaceParent");
            pageRootParentDic.Add(PageType.BlockPage, "BlockParent");
        }

        /// <summary>
        /// 获取页面预设的功能接口
        /// </summary>
        public static Func<string, GameObject> PageLoader;

        /// <summary>
        /// UI父节点
        /// </summary>
        private static Transform _uiParent;
        /// <summary>
        /// Resolved lazily by name. While no object named "UIParent" exists, the search repeats on
        /// every access and null is returned; assigning the setter replaces the search result.
        /// </summary>
        public static Transform UIParent
        {
            get
            {
                if (_uiParent == null)
                {
                    //PageGenerator 生成
                    var go = GameObject.Find("UIParent");
                    if (go != null)
                        _uiParent = go.transform;
                }

                return _uiParent;
            }
            set => _uiParent = value;
        }

        public static Camera UICam;
        private static readonly Dictionary<PageType, string> pageRootParentDic = new Dictionary<PageType, string>();

        /// <summary>
        /// 不可作为返回目标的BasePage
        /// </summary>
        private static List<string> NonReturnBasePageNames = new List<string> { "CloseUpPage" };

        public static bool ShowLog = false;

        public static Transform GetPageRootParent(PageType pageType)
        {
            // Transform.Find returns null when UIParent has no child with the mapped name.
            // Instantiate with a null parent then places the page at the scene root.
            if (pageRootParentDic.ContainsKey(pageType) && UIParent != null)
            {
                return UIParent.Find(pageRootParentDic[pageType]);
            }
            return UIParent;
        }

        private static AbstractPage Show(string pageName, PageType pageType, PageParam param)
        {
            // GetPage builds the page under the root for pageType only when it is not cached; a
            // cached page keeps whatever parent it already has.
            var page = GetPage(pageName, pageType);
            if (page != null) page.Show(pageName, pageType, param);
            return page;
        }

        public static AbstractPage Hide(string pageName, bool withTween = true, bool eraseOnPathPoint = false)
        {
            var page = GetExistedPage(pageName);
            if (page != null)
            {
                // Passing withTween as false calls HideNow and ignores eraseOnPathPoint.
                if (withTween)
                    page.Hide(eraseOnPathPoint);
                else
                    page.HideNow();
            }

            return page;
        }

        #region BasePage操作，包括单独的ShowBasePage和HideBasePage组合而成的JumpBasePage

        public static event Action<string> OnBasePageShow;

        public static T ShowBasePage<T>(PageParam param = null) where T : AbstractPage
        {
            return ShowBasePage(typeof(T).Name, param) as T;
        }

        public static AbstractPage ShowBasePage(string pageName, PageParam param = null)
        {
            // Open pop and tip pages are closed before anything else. The event then fires with
            // the name of the page about to appear, before any hiding or showing.
            HideAllPopPage();
            OnBasePageShow?.Invoke(pageName);
            var currentPathPointBasePageName = PageCaches.InstAC.CurrentPathPoint.BasePageName;
            // The previous base page is hidden only if it differs from the target and is active.
            // Re-showing the current base page therefore just shows it again.
            if (currentPathPointBasePageName != pageName && IsPageActive(currentPathPointBasePageName))
            {
                Hide(PageCaches.Inst.CurrentPathPoint.BasePageName,true);
            }
            // Recording runs before Show, so on a base page change the old point is pushed with
            // its pop record intact and a fresh point is started.
            RecordPathPoint(pageName, PageType.BasePage);

            var page = Show(pageName, PageType.BasePage, param);
            // The first sibling draws beneath the other children of BaseParent.
            page.transform.SetAsFirstSibling();
            return page;
        }

        /// <summary>
        /// 返回页面
        /// </summary>
        
        public static PagePathPoint  ReturnPage()
        {
            // Pops one history entry, or gets a point on StartPageName when the history is empty.
            var point = PageCaches.Inst.BackwardPathPoint();
            //返回BasePage页面
            var backwardBasePageName = string.IsNullOrEmpty(point.BasePageName) || NonReturnBasePageNames.Contains(point.BasePageName)
                ? PagePathPoint.StartPageName
                : point.BasePageName;
            // Unnamed points and names in NonReturnBasePageNames send navigation to StartPageName
            // instead. The current base page is hidden whenever it is not the target.
            if (PageCaches.Inst.CurrentPathPoint.BasePageName != backwardBasePageName)
                Hide(PageCaches.Inst.CurrentPathPoint.BasePageName,true); //通过点击按钮关闭页面的操作
            // The popped point becomes current as it is, keeping its own BasePageName even when
            // the shown page was swapped for StartPageName above.
            PageCaches.Inst.CurrentPathPoint = point;

            // Only an already existing page is reused here.
            var page = GetExistedPage(backwardBasePageName);
            if (page != null)
            {
                // Raised only for base pages, the same event ShowBasePage raises.
                if (page.PageType == PageType.BasePage) OnBasePageShow?.Invoke(page.PageName);
                page.ShowByReturn();
            }
            else
            {
                // ShowBasePage records a new path point and shows the page normally. The method
                // then returns null, and the popped point's pops are not replayed.
                ShowBasePage(backwardBasePageName);
                return null;
            }
            page.transform.SetAsFirstSibling();

            //返回弹出界面
            if (point.ReturnablePageNameRecord != null)
            {
                // The stack is walked oldest first, each page set last, so the newest returnable
                // pop ends on top.
                foreach (var popPageName in Enumerable.Reverse(point.ReturnablePageNameRecord))
                {
                    var popPage = GetExistedPage(popPageName);
                    if (popPage != null)
                    {
                        // Pops that were never created are skipped.
                        popPage.ShowByReturn();
                        popPage.transform.SetAsLastSibling();
                    }
                }
            }

            return point;
        }

        /// <summary>
        /// 记录路径点
        /// </summary>
        /// <param name="pageName">页面名字</param>
        /// <param name="pageType">页面类型</param>
        private static void RecordPathPoint(string pageName, PageType pageType)
        {
            var sceneName = SceneManager.GetActiveScene().name;
            // History is recorded only in these two scenes. Elsewhere, base and pop pages are
            // shown without any path point.
            if (sceneName != "Level2_3D" && sceneName != "Level2_Airbase")
                return; //目前只实现输赢场景
            // Tip, block, bubble and surface pages never enter the history.
            if (pageType != PageType.BasePage && pageType != PageType.PopPage)
                return; //特殊页面不存储

            // Showing the start page empties the whole stack and reuses the current point with
            // cleared records. The start page therefore always begins a fresh path.
            if (pageName == PagePathPoint.StartPageName && PageCaches.Exist())
            { //记录了一条正确的路径之后得到 MainPage的返回，清空页面路径栈
              //据我们的设计，路径栈在不断的重构，而MainPage始终是栈底最深处
                PageCaches.Inst.ClearPath();
                PageCaches.Inst.CurrentPathPoint.BasePageName = pageName;
                PageCaches.Inst.CurrentPathPoint.ClearRecord();
                return;
            }

            switch (pageType)
            {
                case PageType.BasePage:
                    PageCaches.Inst.ForwardPathPoint(pageName);
                    break;
                case PageType.PopPage:
                    // A pop page goes into the current point's returnable record, newest on top,
                    // capped at PagePathPoint.StackCapacity.
                    PageCaches.Inst.CurrentPathPoint.RecordPage(pageName, pageType);
                    break;
            }
        }
        #endregion

        #region Pop，Tip, Block, Bubble, Surface 特殊页面

        public static AbstractPage ShowPopPage(string pageName, PageParam param = null)
        {
            // The pop is recorded after showing, and last sibling puts the newest pop above the
            // earlier ones in PopParent.
            var page = Show(pageName, PageType.PopPage, param);
            RecordPathPoint(pageName, PageType.PopPage);
            page.transform.SetAsLastSibling();
            return page;
        }

        public static T ShowPopPage<T>(PageParam param = null) where T : AbstractPage
        {
            string name = typeof(T).Name;
            return ShowPopPage(name, param) as T;
        }

        public static T ShowTipPage<T>(PageParam param = null) where T : AbstractPage
        {
            return ShowTipPage(typeof(T).Name, param) as T;
        }

        //tip界面类似于popup界面，但是不会受到及其他popup界面放到最前面的影响
        public static AbstractPage ShowTipPage(string pageName, PageParam param = null)
        {
            // Shares PopParent with pop pages and is hidden by HideAllPopPage, but it is never
            // recorded, so ReturnPage does not restore it.
            var page = Show(pageName, PageType.TipPage, param);
            page.transform.SetAsLastSibling();
            return page;
        }

        public static AbstractPage ShowBlockPage(string pageName, PageParam param = null)
        {
            // Block, bubble and surface pages are each raised to the top of their own parent and
            // left out of the history.
            var page = Show(pageName, PageType.BlockPage, param);
            page.transform.SetAsLastSibling();
            return page;
        }

        public static AbstractPage ShowBubblePage(string pageName, PageParam param = null)
        {
            var page = Show(pageName, PageType.BubblePage, param);
            page.transform.SetAsLastSibling();
            return page;
        }

        public static AbstractPage ShowSurfacePage(string pageName, PageParam param = null)
        {
            var page = Show(pageName, PageType.SurfacePage, param);
            page.transform.SetAsLastSibling();
            return page;
        }

        #endregion

        #region TabPage操作

        /// <summary>
        /// Shows the base page first, with all its path bookkeeping, then asks it for the tab. The
        /// same param goes to both calls.
        /// </summary>
        public static AbstractPage ShowBaseTabPage(string parentPageName, string tabPageName, PageParam param = null)
        {
            var parentPage = ShowBasePage(parentPageName, param);
            return parentPage.ShowTabPage(tabPageName, param);
        }

        /// <summary>
        /// 打开一个BasePage上打开两个tabPage
        /// </summary>
        /// <param name="parentPageName">父界面</param>
        /// <param name="tabPageName1">之下一层TabPage，如：SystemPage</param>
        /// <param name="tabPageName2">之下两层TabPage，如：SystemPage下的SysFightingPage</param>
        /// <param name="param">参数</param>
        /// <returns></returns>
        public static AbstractPage ShowBaseTabPage(string parentPageName, string tabPageName1, string tabPageName2,
            PageParam param = null)
        {
            var parentPage = ShowBasePage(parentPageName, param);
            // Each ShowTabPage result hosts the next call, so the chain opens two nested tab
            // levels.
            return parentPage.ShowTabPage(tabPageName1, param).ShowTabPage(tabPageName2, param);
        }

        public static AbstractPage ShowPopTabPage(string parentPageName, string tabPageName, PageParam param = null)
        {
            // The parent is shown and recorded as a pop page; the tab itself is not recorded.
            var parentPage = ShowPopPage(parentPageName, param);
            return parentPage.ShowTabPage(tabPageName, param);
        }

        public static AbstractPage ShowTipTabPage(string parentPageName, string tabPageName, PageParam param = null)
        {
            var parentPage = ShowTipPage(parentPageName, param);
            return parentPage.ShowTabPage(tabPageName, param);
        }

        public static AbstractPage ShowPopTabPage(string parentPageName, string tabPageName1, string tabPageName2,
            PageParam param = null)
        {
            var parentPage = ShowPopPage(parentPageName, param);
            return parentPage.ShowTabPage(tabPageName1, param)
                .ShowTabPage(tabPageName2, param);
        }

        public static AbstractPage ShowTipTabPage(string parentPageName, string tabPageName1, string tabPageName2,
            PageParam param = null)
        {
            var parentPage = ShowTipPage(parentPageName, param);
            return parentPage.ShowTabPage(tabPageName1, param)
                .ShowTabPage(tabPageName2, param);
        }

        #endregion

        #region GetPage操作

        public static T GetExistedPage<T>() where T : AbstractPage
        {
            // Uses the type's simple name, so the page must be registered or named after its
            // class.
            return GetExistedPage(typeof(T).Name) as T;
        }

        public static AbstractPage GetExistedPage(string pageName)
        {
            // Never loads anything. An empty name, or a page absent from both the cache and the
            // active scene, yields null.
            if (!string.IsNullOrEmpty(pageName))
            {//从PageCaches中获取Page
                var page = PageCaches.InstAC.GetPage(pageName);
                if (page != null) return page;
            }

            return null;
        }

        /// <summary>
        /// 获取页面对象
        /// </summary>
        /// <param name="pageName">界面名字</param>
        /// <param name="pageType">要显示的界面类型</param>
        /// <param name="createIfNot">false:不加载, true:加载显示</param>
        /// <returns></returns>
        public static AbstractPage GetPage(string pageName, PageType pageType = PageType.BasePage, bool createIfNot = true)
        {
            // Lookup order is cache, then active scene by name, then PageLoader. Passing
            // createIfNot as false stops after the first two.
            if (!string.IsNullOrEmpty(pageName))
            {
                var page = PageCaches.InstAC.GetPage(pageName);
                if (page != null)
                    return page;

                if (createIfNot && PageLoader != null)
                {
                    var prefab = PageLoader(pageName);
                    if (prefab != null)
                    {
                        //用指定类型的root
                        var go = Object.Instantiate(prefab, GetPageRootParent(pageType));
                        if (go != null)
                        {
                            // The clone is renamed from Unity's "(Clone)" name to pageName, so a
                            // later GameObject.Find by that name also finds it.
                            go.name = pageName;
                            page = go.GetComponent<AbstractPage>();

                            if (page != null)
                            {
                                // Registering the page makes the next lookup return this instance
                                // instead of loading the prefab again.
                                PageCaches.Inst.Add(pageName, page);
                                return page;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 获取页面对象
        /// </summary>
        /// <param name="pageName">界面名字</param>
        /// <param name="parentTransform">指定父节点</param>
        /// <param name="createIfNot">false:不加载, true:加载显示</param>
        /// <returns></returns>
        public static AbstractPage GetTabPage(string pageName, Transform parentTransform, bool createIfNot = true)
        {
            if (!string.IsNullOrEmpty(pageName))
            {
                var page = PageCaches.InstAC.GetPage(pageName);
                if (page != null)
                {
                    // A cached tab is moved under parentTransform with worldPositionStays false,
                    // keeping its local position, rotation and scale.
                    if (parentTransform != null)
                        page.transform.SetParent(parentTransform, false);

                    return page;
                }

                if (createIfNot && PageLoader!=null)
                {
                    var prefab = PageLoader(pageName);
                    if (prefab != null)
                    {//用指定节点
                        // A new tab is created directly under parentTransform rather than under a
                        // type root.
                        var go = Object.Instantiate(prefab,parentTransform);
                        if (go != null)
                        {
                            go.name = pageName;
                            page = go.GetComponent<AbstractPage>();
                            if (page != null)
                            {
                                PageCaches.Inst.Add(pageName,page);
                                return page;
                            }
                        }
                    }
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// 预加载页面
        /// </summary>
        public static void PreLoadPage(string pageName)
        {
            // A preloaded page goes under UIParent rather than its type root. It is deactivated so
            // it stays hidden until shown.
            var page = PageCaches.Inst.GetPage(pageName);
            if (page == null && PageLoader != null)
            {
                var prefab=PageLoader(pageName);
                var instance = Object.Instantiate(prefab, UIParent);
                if (instance != null)
                {
                    instance.name = pageName;
                    page = instance.GetComponent<AbstractPage>();
                    if (page != null)
                    {
                        PageCaches.Inst.Add(pageName, page);
                    }
                    instance.SetActive(false);
                }
            }
        }


        /// <summary>
        /// 界面是否处于激活状态
        /// </summary>        
        public static bool IsPageActive(string pageName)
        {
            if (!string.IsNullOrEmpty(pageName))
            {
                var page = PageCaches.InstAC.GetPage(pageName);
                // activeInHierarchy is also false when any parent is inactive.
                if (page != null && page.gameObject.activeInHierarchy)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 隐藏所有弹窗页面
        /// </summary>
        public static void HideAllPopPage(bool includeSurfacePage = false)
        {
            // Does nothing when PageCaches has no instance. Passing includeSurfacePage as true
            // adds surface pages to the sweep.
            if (PageCaches.Exist())
            {
                PageCaches.Inst.HideAllPopPage();
                if (includeSurfacePage)
                    PageCaches.Inst.HideAllSurfacePage();
            }
        }

        public static void HideAllSurfacePage()
        {
            if (PageCaches.Exist()) PageCaches.Inst.HideAllSurfacePage();
        }

        /// <summary>
        /// 清空路径记录
        /// </summary>
        public static void ClearCurrentPagePathPointRecord()
        {
            // Empties only the current point's page records; the history stack is kept.
            if (PageCaches.Exist())
                PageCaches.Inst.CurrentPathPoint.ClearRecord();
        }

        public static void ClearAllPagePath()
        {
            // Clears the stack but keeps CurrentPathPoint, so the next ReturnPage falls back to
            // StartPageName.
            if (PageCaches.Exist())
                PageCaches.Inst.ClearPath();
        }

        public static bool AnyPopPageOn()
        {
            if (PageCaches.Exist())
            {
                // No pages are excepted in this overload.
                return PageCaches.Inst.AnyPopPageOn();
            }

            return false;
        }
    }
}
