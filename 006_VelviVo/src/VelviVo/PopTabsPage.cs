/*
 * Base for pages that show up to three tab pages, plus pages opened from within a tab, with a back
 * button. _tabPages maps tab indexes to page names, ActiveIndex marks the selected tab, and
 * _backStack holds the names of pages to return to inside the current tab. Every page change goes
 * through ShowTabPage, which updates the stack and BackVisible before the base class shows the
 * page. OnTapBtn shows a tab's root page, and OnTapBack reopens the top of the stack. OnDismiss
 * sets ActiveIndex to -1, so the next tab shown counts as a tab switch.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;


namespace VelviVo
{
    public abstract class PopTabsPage : AbstractPage
    {
        protected readonly IntProperty _privateActiveIndexProperty = new IntProperty();

        public int ActiveIndex
        {
            get { return _privateActiveIndexProperty.GetValue(); }
            set { _privateActiveIndexProperty.SetValue(value, false); }
        }

        protected readonly Property<string> _privateBtnText1Property = new Property<string>();

        public string BtnText1
        {
            get { return _privateBtnText1Property.GetValue(); }
            // Null stays null through the ?. operator, so ToTitleUpper only runs on actual text.
            set { _privateBtnText1Property.SetValue(value?.ToTitleUpper(), false); }
        }

        protected readonly Property<string> _privateBtnText2Property = new Property<string>();

        public string BtnText2
        {
            get { return _privateBtnText2Property.GetValue(); }
            set { _privateBtnText2Property.SetValue(value?.ToTitleUpper(), false); }
        }

        protected readonly Property<string> _privateBtnText3Property = new Property<string>();

        public string BtnText3
        {
            get { return _privateBtnText3Property.GetValue(); }
            set { _privateBtnText3Property.SetValue(value?.ToTitleUpper(), false); }
        }

        protected readonly BoolProperty _privateBackVisibleProperty = new BoolProperty();

        public bool BackVisible
        {
            get { return _privateBackVisibleProperty.GetValue(); }
            set { _privateBackVisibleProperty.SetValue(value, false); }
        }

        protected readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();

        public bool CloseVisible
        {
            get { return _privateCloseVisibleProperty.GetValue(); }
            set { _privateCloseVisibleProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Index i holds the page name for tab i; unused tabs stay null.
        /// </summary>
        protected string[] _tabPages = new string[3];
        protected List<string> _backStack = new List<string>();
        /// <summary>
        /// Holds the tab index that was active when the page was last dismissed.
        /// </summary>
        protected int PreActiveIndex = 0;
        /// <summary>
        /// Changing any tab name resets navigation: the back stack is cleared, the shown tab page
        /// is hidden and dropped, and the back button is hidden. Calling it again with the same
        /// names does nothing.
        /// </summary>
        public void SetTapPages(string tab1, string tab2 = null, string tab3 = null)
        {
            Boolean flag = false;
            if (_tabPages[0] != tab1)
            {
                _tabPages[0] = tab1;
                flag = true;
            }

            if (_tabPages[1] != tab2)
            {
                _tabPages[1] = tab2;
                flag = true;
            }

            if (_tabPages[2] != tab3)
            {
                _tabPages[2] = tab3;
                flag = true;
            }

            if (flag)
            {
                _backStack.Clear();
                if (CurrentShownTabPage != null)
                {
                    CurrentShownTabPage.Hide(false);
                    CurrentShownTabPage = null;
                }

                BackVisible = false;
            }
        }

        /// <summary>
        /// param[0] must be a boxed int from 0 to 2. It picks that tab's root page by name, shows
        /// it, and marks the tab active.
        /// </summary>
        public virtual void OnTapBtn(params object[] param)
        {
            if (param.Length > 0)
            {
                int index = (int) param[0];
                var pageName = _tabPages[index];
                ShowTabPage(pageName);
                ActiveIndex = index;
            }
        }

        /// <summary>
        /// Does not pop the stack itself: ShowTabPage sees that the requested name equals the top
        /// entry and removes it there. The isReturning flag is passed through to the shown page.
        /// </summary>
        public void OnTapBack()
        {
            if (_backStack.Count > 0)
            {
                int last = _backStack.Count - 1;
                var pageName = _backStack[last];
                ShowTabPage(pageName, PageParam.Hash("isReturning", true));
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            _backStack.Clear();
            // ActiveIndex is -1 after an earlier dismissal, so only a real tab index is saved.
            if (ActiveIndex >= 0)
            {
                PreActiveIndex = ActiveIndex;
            }

            ActiveIndex = -1;
        }

        /// <summary>
        /// Finds the tab index of pageName, or -1 when it is not a tab root, and switching to a
        /// different tab clears the stack. Otherwise, going to the page on top of the stack pops
        /// it, and going anywhere else pushes the current page's name unless it is the target.
        /// Example: on tab 0 showing its root A, opening B pushes A and shows the back button.
        /// OnTapBack then calls ShowTabPage(A), which matches the top, pops it and hides the back
        /// button.
        /// </summary>
        public override AbstractPage ShowTabPage(string pageName, PageParam param = null)
        {
            int index = -1;
            for (var i = 0; i < _tabPages.Length; i++)
            {
                if (pageName == _tabPages[i])
                {
                    index = i;
                }
            }

            if (index >= 0)
            {
                if (ActiveIndex != index)
                {
                    ActiveIndex = index;
                    _backStack.Clear();
                    BackVisible = false;
                }
                else
                {
                    if (_backStack.Count > 0)
                    {
                        var last = _backStack.Count - 1;
                        var preName = _backStack[_backStack.Count - 1];
                        if (pageName == preName)
                        {
                            _backStack.RemoveAt(last);
                        }
                        else if (CurrentShownTabPage != null && CurrentShownTabPage.PageName != pageName)
                        {
                            _backStack.Add(CurrentShownTabPage.PageName);
                        }
                    }
                    else if (CurrentShownTabPage != null && CurrentShownTabPage.PageName != pageName)
                    {
                        _backStack.Add(CurrentShownTabPage.PageName);
                    }
                    BackVisible = _backStack.Count > 0;
                }
            }
            else
            {
                // Pages outside the tab list follow the same stack rules as pages within the
                // active tab, but never change ActiveIndex.
                if (_backStack.Count > 0)
                {
                    var last = _backStack.Count - 1;
                    var preName = _backStack[_backStack.Count - 1];
                    if (pageName == preName)
                    {
                        _backStack.RemoveAt(last);
                    }
                    else if (CurrentShownTabPage != null && CurrentShownTabPage.PageName != pageName)
                    {
                        _backStack.Add(CurrentShownTabPage.PageName);
                    }
                }
                else if (CurrentShownTabPage != null && CurrentShownTabPage.PageName != pageName)
                {
                    _backStack.Add(CurrentShownTabPage.PageName);
                }
                BackVisible = _backStack.Count > 0;
            }

            return base.ShowTabPage(pageName, param);
        }

       
    }
}
