using System.Collections.Generic;
using System.Reflection;
using Builtin.UI;
using CustomUI;
using Dravinix;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // Part 019: the launcher's built-in UI.
    public class BuiltinJobTests
    {
        /// <summary>
        /// Page shows and hides run over frames; 30 steps give them time to finish.
        /// </summary>
        static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Step(); }

        static void Level0()
        {
            EngineLoop.Reset();
            typeof(BuiltinConfirmPage).Assembly.GetType("Builtin.UI.BuiltinPageMgr").GetMethod("Clear").Invoke(null, null);   // pages of an earlier world
            var uiParent = new GameObject("UIParent", typeof(RectTransform), typeof(Canvas));
            // The canvas and both parent objects exist before any page is shown.
            foreach (var parent in new[] { "BaseParent", "PopParent" })
                new GameObject(parent, typeof(RectTransform)).transform.SetParent(uiParent.transform, false);
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            new GameObject("LanguageManager").AddComponent<LanguageManager>().SetLanguage(SystemLanguage.English);
        }

        /// <summary>
        /// Calls a page handler by name, public or not, as a button tap would.
        /// </summary>
        static void Tap(BuiltinConfirmPage page, string handler) =>
            typeof(BuiltinConfirmPage).GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(page, null);

        [Fact]
        public void ConfirmPageRunsOnlyTheTappedButtonsActionAndCancelRunsNone()
        {
            Level0();
            var calls = new List<string>();
            // The arguments are title, message, null, left label, left action, right label, right
            // action. Two labelled buttons give BtnNum 2.
            BuiltinConfirmPage.Show("Tip", "Retry", null, "Cancel", () => calls.Add("left"), "Ok", () => calls.Add("right"));
            var page = GameObject.Find("BuiltinConfirmPage").GetComponent<BuiltinConfirmPage>();
            Assert.Equal("Retry", page.Message);
            Assert.Equal(2, page.BtnNum);
            Frames(30);
            Tap(page, "OnTapRightBtn");
            Frames(30);
            Assert.False(page.Shown);
            Assert.Equal(new[] { "right" }, calls);

            // One button, cancelable: closing runs nothing; not cancelable: closing is refused.
            BuiltinConfirmPage.Show("Tip", "Retry", null, "Ok", () => calls.Add("center"));
            Frames(30);
            Tap(page, "ClickClose");
            Frames(30);
            Assert.False(page.Shown);
            BuiltinConfirmPage.Show("Tip", "Retry", null, "Ok", () => calls.Add("center"), true, false);
            Frames(30);
            Tap(page, "ClickClose");
            Frames(30);
            Assert.True(page.Shown);
            Tap(page, "OnTapCenterBtn");
            Frames(30);
            Assert.Equal(new[] { "right", "center" }, calls);
        }

        [Fact]
        public void AnActionThatOpensTheConfirmPageAgainKeepsTheNewDialogsAction()
        {
            Level0();
            var calls = new List<string>();
            // The right action opens the page again from inside its own tap. The page ends up with
            // the second dialog's message and action, and only that action records a call.
            BuiltinConfirmPage.Show("Tip", "Retry", null, "Cancel", null, "Ok",
                () => BuiltinConfirmPage.Show("Tip", "Failed again", null, "Cancel", null, "Ok", () => calls.Add("second")));
            var page = GameObject.Find("BuiltinConfirmPage").GetComponent<BuiltinConfirmPage>();
            Frames(30);
            Tap(page, "OnTapRightBtn");
            Frames(30);
            Assert.True(page.Shown);
            Assert.Equal("Failed again", page.Message);
            Tap(page, "OnTapRightBtn");
            Frames(30);
            Assert.Equal(new[] { "second" }, calls);
        }

        [Fact]
        public void AScreenSizeChangeRefitsTheCanvasScalerAndTheBackground()
        {
            EngineLoop.Reset();
            // Screen is shared, so the finally puts the resolution back to 1920x1080.
            try
            {
                var canvas = new GameObject("UIParent", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(CanvasScalerController));
                var background = new GameObject("Background", typeof(RectTransform)).AddComponent<UGUIBackgroundSizeAdapter>();
                background.rect = (RectTransform)background.transform;
                background.originalSize = new Vector2(1000, 500);
                new GameObject("App").AddComponent<AppSettings>();
                EngineLoop.Step();
                Assert.Equal(0f, canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);   // 16:9 matches the width
                Assert.Equal(new Vector2(2160, 1080), background.rect.sizeDelta);           // covers 1920x1080 keeping 2:1

                // 2400/1080 is about 2.22, wider than the 2:1 background. The background is fitted
                // to the width, 2400 x 1200, and the scaler switches to matching height (1).
                Screen.SetResolution(2400, 1080, true);   // a wider phone
                EngineLoop.Step();
                Assert.Equal(1f, canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
                Assert.Equal(new Vector2(2400, 1200), background.rect.sizeDelta);
            }
            finally { Screen.SetResolution(1920, 1080, true); }
        }

        [Fact]
        public void CustomTextLimitsItsPreferredWidthOnlyWhenAsked()
        {
            EngineLoop.Reset();
            var text = new GameObject("Name", typeof(RectTransform)).AddComponent<CustomText>();
            text.fontSize = 20;
            text.text = "a long pilot name here";
            float full = text.preferredWidth;
            text.LimitPreferredWidth = true;
            text.MaxPreferredWidth = 100;
            Assert.True(full > 100);
            Assert.Equal(100f, text.preferredWidth);
            text.text = "ab";
            // The limit applies only above MaxPreferredWidth, so "ab" keeps its own width of 22.
            Assert.Equal(22f, text.preferredWidth, 3);
        }
    
        // The server list the server state answers (ServerStateChecker hands it to ServerConfig.SetServerAddress, as
        // AppDefine wires it): a server under maintenance shows the quit notice when the player taps enter.
        [Fact]
        public void AServerUnderMaintenanceShowsTheQuitNoticeInsteadOfEntering()
        {
            Level0();
            Loader.Init();
            new GameObject("BGM", typeof(AudioSource), typeof(BGMController));
            // The dialog prefab "ConfirmPage" carries the DialogPage component (the asset's name is not the class's).
            var holder = new GameObject("prefabs");
            // The holder is inactive, so the registered dialog template does not start by itself.
            holder.SetActive(false);
            var dialog = new GameObject("ConfirmPage", typeof(RectTransform), typeof(DialogPage));
            dialog.transform.SetParent(holder.transform, false);
            YooAsset.AssetProvider.Register("ui_prefab_ConfirmPage", dialog);
            // State 1 marks "down" as under maintenance, which gives the Maintain icon once it is
            // selected.
            ServerConfig.SetServerAddress(JObject.Parse("{\"ServerList\":[{\"id\":\"up\",\"url\":\"http://127.0.0.1:27186/index\",\"state\":0},{\"id\":\"down\",\"url\":\"http://127.0.0.1:27187/index\",\"state\":1}]}"));
            ServerConfig.SelectedServer = "down";
            var page = (SelectServerPage)PageMgr.ShowBasePage("SelectServerPage");
            var started = false;
            page.StartAction = () => started = true;
            Assert.Equal("Signin_icon_Maintain", page.FluencyIcon);

            // Entering a maintenance server never calls StartAction. It opens ConfirmPage and
            // leaves the selection on "down".
            page.OnTapEnterGame();
            Frames(10);
            Assert.False(started);
            Assert.True(PageMgr.IsPageActive("ConfirmPage"));
            Assert.Equal("down", ServerConfig.SelectedServer);
        }
    
        // The state address (data/ServerState.json, the host's port) with no server on it, as under the run lock
        // outside a host run: the check fails and hands no server list on.
        [Fact]
        public void AnUnreachableServerStateFailsTheCheckAndKeepsTheList()
        {
            EngineLoop.Reset();
            object handed = null;
            var checker = new GameObject("ServerStateChecker").AddComponent<ServerStateChecker>();
            checker.OnServerUrlUpdate = list => handed = list;
            var check = checker.CheckServerState();
            // Pumps the loop until the check completes or 500 rounds of 5 ms pass, so GetResult
            // reads a finished task.
            for (int i = 0; i < 500 && check.Status == Cysharp.Threading.Tasks.UniTaskStatus.Pending; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            Assert.False(check.GetAwaiter().GetResult());
            Assert.Null(handed);
        }
    }
}
