/*
 * Popup that hosts tab pages and keeps a stack of the page names shown, so a back button can
 * return to the previous tab. The optional Title parameter sets a base title for pages without a
 * title of their own, and the optional Tab parameter opens the first page. Each shown page sets
 * the title, and the back button appears when more than one page is stacked.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_Tabs : AbstractPage
    {
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        public bool BackVisible
        {
            get { return _privateBackVisibleProperty.GetValue(); }
            set { _privateBackVisibleProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            string titleOfSingle = Param.TryPopGet("Title", "");
            if (!string.IsNullOrEmpty(titleOfSingle))
            {
                Title = _baseTitle = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(titleOfSingle));
            }
            string tabPage = Param.TryPopGet("Tab", "");
            if (!string.IsNullOrEmpty(tabPage))
            {
                ShowTabPage(tabPage);
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);

            // The stack and the base title are reset, so the next opening starts without history.
            _backStackPage.Clear();
            _baseTitle = String.Empty;
        }

        public override AbstractPage ShowTabPage(string pageName, PageParam param = null)
        {
            // A page is pushed unless its parameters carry back = 1, which OnTapBack passes so
            // that returning does not push the page again.
            if (param == null || param.TryPopGet("back", 0) != 1)
            {
                _backStackPage.Push(pageName);
            }
            Title = LocalizeUtils.ToTitleUpper(GetCommonTitle(pageName));
            BackVisible = _backStackPage.Count > 1;
            return base.ShowTabPage(pageName, param);
        }

        public void OnTapBack()
        {
            // E.g. after A and then B the stack is A, B; back pops B and shows A with the back
            // flag, which leaves only A and hides the button.
            if (_backStackPage.Count > 0)
            {
                _backStackPage.Pop();
                ShowTabPage(_backStackPage.Peek(), PageParam.Hash("back", 1));
            }
        }

        private string GetCommonTitle(string tabPage)
        {
            switch (tabPage)
            {
                case "TabPage_TerritoryRank":
                    return LanguageManager.GetValue("EmpireWarListTitle");
                case "Team_TeamInfo":
                    return LanguageManager.GetValue("TeamInfoTitle");
                case "Profile_Person":
                    return LanguageManager.GetValue("PlayerProfileTitle");
                default:
                    // Pages not listed fall back to the base title.
                    return LanguageManager.GetValue(_baseTitle);
            }
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly BoolProperty _privateBackVisibleProperty = new BoolProperty();
        private readonly Stack<string> _backStackPage = new Stack<string>(3);
        private string _baseTitle = string.Empty;
    }
}
