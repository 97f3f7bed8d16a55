using System.Linq;
using Dravinix;
using UIBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelviVo;
using Xunit;
using YooAsset;

namespace Game.Tests
{
    // Parts 006, 016, 017, 018 and 019 on the UI stand-in: pages from their prefabs (buttons wired to the page's handlers by
    // persistent calls, texts bound to the page's properties), taps through the event system, UI tweens on the player
    // loop, and the language switch.
    public class UiTests
    {
        // Language, loaders and UI root as Level0 and Level1 set them up; the confirm dialog's prefab carries DialogPage.
        static void StartUi()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            var app = new GameObject("App"); // lives across scenes, as Level0's does
            // The language manager has to outlive the scene reload in the language test.
            Object.DontDestroyOnLoad(app);
            app.AddComponent<LanguageManager>().SetLanguage(SystemLanguage.English);
            Loader.Init();
            new GameObject("UIParent", typeof(RectTransform), typeof(Canvas));
            // The confirm dialog is registered under ConfirmPage with the DialogPage prefab.
            AssetProvider.Register("ui_prefab_ConfirmPage", YooAssets.LoadAssetSync<GameObject>("ui_prefab_DialogPage").AssetObject);
        }

        /// <summary>
        /// Down, up and click run in the order of a real tap, through ExecuteEvents, so the
        /// control's own checks apply.
        /// </summary>
        static void Tap(Selectable control)
        {
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            ExecuteEvents.Execute(control.gameObject, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(control.gameObject, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(control.gameObject, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// Single fails on none or on more than one match, so a handler wired to two buttons breaks
        /// the lookup.
        /// </summary>
        static Button WiredButton(Component page, string handler) =>
            page.GetComponentsInChildren<Button>(true).Single(b => b.onClick.GetPersistentEventCount() == 1
                && b.onClick.GetPersistentTarget(0) == page && b.onClick.GetPersistentMethodName(0) == handler);

        static string BoundText(Component page, string path) =>
            page.GetComponentsInChildren<UGUITextBinding>(true).Single(b => b.Path == path).Label.text;

        static DialogPage ShowDialog(System.Action onRight)
        {
            DialogPage.Show("ChangeLanguageTitle", "ChangeLanguageMsg", string.Empty, "Cancel", null, "Ok", onRight);
            // One frame lets the page finish showing before it is looked up.
            EngineLoop.Step(1f / 30f);
            return (DialogPage)PageMgr.GetExistedPage("ConfirmPage");
        }

        [Fact]
        public void TappingTheDialogsWiredButtonRunsItsHandler()
        {
            StartUi();
            bool confirmed = false;
            var dialog = ShowDialog(() => confirmed = true);
            Assert.True(dialog.Shown);

            Tap(WiredButton(dialog, "OnTapRightBtn"));
            EngineLoop.Step(1f / 30f);
            Assert.True(confirmed);
            Assert.False(dialog.Shown);
        }

        [Fact]
        public void ButtonRunsOnlyWhileActiveAndInteractable()
        {
            StartUi();
            int confirmed = 0;
            var dialog = ShowDialog(() => confirmed++);
            var ok = WiredButton(dialog, "OnTapRightBtn");

            // Each tap below is refused: the button not interactable, a CanvasGroup not
            // interactable, then the object inactive.
            ok.interactable = false;
            Tap(ok);
            ok.interactable = true;
            var group = ok.gameObject.AddComponent<CanvasGroup>();
            group.interactable = false;
            Tap(ok);
            Object.Destroy(group);
            ok.gameObject.SetActive(false);
            Tap(ok);
            ok.onClick.Invoke(); // the event itself still runs: only the tap is refused
            EngineLoop.Step(1f / 30f);
            // Only the direct Invoke counted.
            Assert.Equal(1, confirmed);
        }

        [Fact]
        public void PersistentCallsOfAPrefabTargetTheInstanceItMakes()
        {
            EngineLoop.Reset();
            var template = new GameObject("Login", typeof(RectTransform));
            template.SetActive(false);
            var login = template.AddComponent<Dravinix.LanviRo.BaseLogin>();
            login.AgreementToggle = new GameObject("AgreementToggle", typeof(RectTransform)).AddComponent<Toggle>();
            login.AgreementToggle.transform.SetParent(template.transform, false);
            // WireHandlers points the toggle's persistent call at the login component.
            AssetProvider.WireHandlers(login, typeof(Button));
            Assert.Same(login, login.AgreementToggle.onValueChanged.GetPersistentTarget(0));

            var copy = Object.Instantiate(template).GetComponent<Dravinix.LanviRo.BaseLogin>();
            // Instantiate moves that target to the copy, not the template.
            Assert.Same(copy, copy.AgreementToggle.onValueChanged.GetPersistentTarget(0));
            // LoginAgreed is reset first so the pref shows that the copy's handler ran.
            Dravinix.LanviRo.UserAgreementMgr.LoginAgreed = false;
            copy.AgreementToggle.isOn = true; // OnToggleAgreement takes no argument: it runs with none
            Assert.Equal(1, DravinixPlayerPrefs.GetInt("LoginAgreed", 0));
        }

        [Fact]
        public void PagePropertyReachesTheTextItsPrefabBindsIt()
        {
            StartUi();
            var page = (LoadingPage)PageMgr.ShowBasePage("LoadingPage");
            page.SetLoadingTip("Keep your speed up");
            EngineLoop.Step(1f / 30f);
            Assert.Equal("Keep your speed up", BoundText(page, "LoadingTip"));
            // The prefab's other text gets the localized value of its key.
            Assert.Equal(LanguageManager.GetValue("Loading"), BoundText(page, "LoadingText"));
        }

        [Fact]
        public void CollectionBindingMakesOneItemPerElementAndDropsRemovedOnes()
        {
            EngineLoop.Reset();
            var page = new GameObject("PopPage_SelectServer", typeof(RectTransform)).AddComponent<PopPage_SelectServer>();
            var list = new GameObject("ItemList", typeof(RectTransform));
            list.transform.SetParent(page.transform, false);
            var row = new GameObject("Row", typeof(RectTransform), typeof(Text));
            row.transform.SetParent(list.transform, false);
            row.AddComponent<UGUITextBinding>().Path = "ServerName";
            var binding = list.AddComponent<UGUIItemCollectionBinding>();
            binding.Path = "ItemList";
            binding.ItemTemplate = row;
            // The step starts the bindings before the list changes.
            EngineLoop.Step();

            foreach (var name in new[] { "East", "West", "North" }) page.ItemList.Add(new ServerItem { ServerName = name });
            // Removing index 1 drops West; index 1 is then North, renamed South, so the rows read
            // East and South.
            page.ItemList.Remove(1);
            page.ItemList.GetItem(1).ServerName = "South";
            EngineLoop.Step(); // a removed row goes at the frame's end, as Destroy does
            var rows = list.GetComponentsInChildren<ItemModelView>().Select(v => v.GetComponent<Text>().text);
            Assert.Equal(new[] { "East", "South" }, rows);
        }

        [Fact]
        public void ChoosingALanguageAndConfirmingSwitchesTheDialogsText()
        {
            StartUi();
            var chinese = new LanguageItem();
            chinese.SetUp(SystemLanguage.ChineseSimplified, "简体中文");
            chinese.Click();
            EngineLoop.Step(1f / 30f);
            var dialog = (DialogPage)PageMgr.GetExistedPage("ConfirmPage");
            string before = BoundText(dialog, "Title");
            Assert.Equal(LocalizeUtils.ToTitleUpper("Change Language"), before);

            Tap(WiredButton(dialog, "OnTapRightBtn"));
            EngineLoop.Step(1f / 30f); // the game sets the language and reloads the scene through Level3
            Assert.Equal(SystemLanguage.ChineseSimplified, LanguageManager.CurrentLanguage);
            // A second frame lets the reload finish.
            EngineLoop.Step(1f / 30f);
            new GameObject("UIParent", typeof(RectTransform), typeof(Canvas)); // the next scene's UI root
            new LanguageItem { language = SystemLanguage.English }.Click();
            EngineLoop.Step(1f / 30f);
            // After the switch, the same dialog's title comes out in the chosen language.
            Assert.Equal(LocalizeUtils.ToTitleUpper("切换语言"), BoundText(PageMgr.GetExistedPage("ConfirmPage"), "Title"));
        }
    }
}
