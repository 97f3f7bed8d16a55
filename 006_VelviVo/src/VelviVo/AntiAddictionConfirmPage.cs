/*
 * Opens a one-button pop-up dialog. The static Show fills a PageParam with the title, message,
 * centre-button text and handler, blanks the left and right buttons and the submessage, then opens
 * the page by name. A tap on the centre button first invokes the public OnTapBtn action and then
 * runs the base handling.
 */
using System;

namespace VelviVo
{
    public class AntiAddictionConfirmPage : DialogPage
    {
        public Action OnTapBtn;

        public override void OnTapCenterBtn()
        {
            OnTapBtn?.Invoke();
            base.OnTapCenterBtn();
        }

        public static new AbstractPage Show(
            string title,
            string message,
            string centerBtnTxt,
            Action btnEvtHandle,
            bool closeVisible = true,
            bool cancelable = true,
            PageParam pageParam = null)
        {
            var pageName = "AntiAddictionConfirmPage";
            // A caller can open a differently named page by passing a "pageName" key; a null
            // pageParam is replaced with a new one before use.
            if ((pageParam ?? (pageParam = new PageParam())).ContainsKey("pageName"))
            {
                pageName = (string)pageParam["pageName"];
            }

            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["submessage"] = null;
            pageParam["centerBtnTxt"] = centerBtnTxt;
            pageParam["centerbtnEvtHandle"] = btnEvtHandle;
            pageParam["leftBtnTxt"] = null;
            pageParam["leftBtnEvtHandle"] = null;
            pageParam["rightBtnTxt"] = null;
            pageParam["rightBtnEvtHandle"] = null;
            pageParam["cancelable"] = cancelable;
            pageParam["closeVisible"] = closeVisible;
            return PageMgr.ShowPopPage(pageName, pageParam);
        }
    }
}
