using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // Pages the manager is tested with: plain pages with nothing of their own.
    public class JobBasePageA : AbstractPage { public override void OnCreate() { } public override void OnBringIn() { } }
    public class JobBasePageB : AbstractPage { public override void OnCreate() { } public override void OnBringIn() { } }
    public class JobPopPage : AbstractPage { public override void OnCreate() { } public override void OnBringIn() { } }
    public class JobPopPageB : AbstractPage { public override void OnCreate() { } public override void OnBringIn() { } }

    // Part 016: the page manager with its loader set by Loader.Init, in the scene where the path is kept (Level2_3D),
    // the tips manager and the bubble manager.
    public class PageMgrJobTests
    {
        static Transform Level2()
        {
            EngineLoop.Reset();
            Transform uiParent = null;
            EngineLoop.RegisterScene("Level2_3D", scene =>
            {
                uiParent = new GameObject("UIParent", typeof(RectTransform), typeof(Canvas)).transform;
                foreach (var parent in new[] { "BaseParent", "PopParent", "SurfaceParent", "BlockParent" })
                    new GameObject(parent, typeof(RectTransform)).transform.SetParent(uiParent, false);
                new GameObject("EventSystem", typeof(EventSystem));
            });
            SceneManager.LoadScene("Level2_3D");
            EngineLoop.Step();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            return uiParent;
        }

        static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Step(); }

        [Fact]
        public void PagesAreShownByNameCachedHiddenAndReturnedTo()
        {
            var uiParent = Level2();
            var a = PageMgr.ShowBasePage("JobBasePageA");
            Assert.Same(uiParent.Find("BaseParent"), a.transform.parent);
            var pop = PageMgr.ShowPopPage("JobPopPage");
            Assert.Same(uiParent.Find("PopParent"), pop.transform.parent);
            Frames(30);

            // A new base page hides the old one and its pop page; back brings both again.
            var b = PageMgr.ShowBasePage("JobBasePageB");
            Frames(30);
            Assert.True(PageMgr.IsPageActive("JobBasePageB"));
            Assert.False(PageMgr.IsPageActive("JobBasePageA"));
            Assert.False(PageMgr.IsPageActive("JobPopPage"));

            Assert.Equal("JobBasePageA", PageMgr.ReturnPage().BasePageName);
            Frames(30);
            Assert.True(PageMgr.IsPageActive("JobBasePageA"));
            Assert.True(PageMgr.IsPageActive("JobPopPage"));
            Assert.False(PageMgr.IsPageActive("JobBasePageB"));
            Assert.Same(a, PageMgr.ShowBasePage("JobBasePageA"));   // shown again from the cache, not loaded anew
            Assert.Same(b, PageMgr.GetExistedPage("JobBasePageB"));

            PageMgr.Hide("JobPopPage");
            Frames(30);
            Assert.False(PageMgr.IsPageActive("JobPopPage"));
            Assert.Null(PageMgr.GetExistedPage("NoSuchPage"));
        }

        [Fact]
        public void ReturningBringsBackPopPagesInTheOrderTheyWereOpened()
        {
            Level2();
            PageMgr.ShowBasePage("JobBasePageA");
            var first = PageMgr.ShowPopPage("JobPopPage");
            var second = PageMgr.ShowPopPage("JobPopPageB");
            Frames(30);
            PageMgr.ShowBasePage("JobBasePageB");
            Frames(30);

            PageMgr.ReturnPage();
            Frames(30);
            Assert.True(PageMgr.IsPageActive("JobPopPage") && PageMgr.IsPageActive("JobPopPageB"));
            Assert.True(second.transform.GetSiblingIndex() > first.transform.GetSiblingIndex());   // the newer one on top
        }

        [Fact]
        public void TipShowsItsLocalisedTextAndABubbleOpensAndClosesOnItsControl()
        {
            var uiParent = Level2();
            new GameObject("LanguageManager").AddComponent<LanguageManager>().SetLanguage(SystemLanguage.English);
            // The tip prefab as the asset holds it: the tip's text, canvas group and rect.
            var tipPrefab = new GameObject("TipsPrefab", typeof(RectTransform), typeof(CanvasGroup), typeof(TextTipData));
            var tip = tipPrefab.GetComponent<TextTipData>();
            tip.canvasGroup = tipPrefab.GetComponent<CanvasGroup>();
            tip.rectTransform = (RectTransform)tipPrefab.transform;
            tip.text = new GameObject("Text", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            tip.text.transform.SetParent(tipPrefab.transform, false);
            var holder = new GameObject("prefabs");
            holder.SetActive(false);
            tipPrefab.transform.SetParent(holder.transform, false);
            YooAsset.AssetProvider.Register("ui_prefab_TipsPrefab", tipPrefab);
            new GameObject("TipsParent", typeof(RectTransform)).transform.SetParent(uiParent, false);

            TipsMgr.Inst.Create("Retry");
            var shown = GameObject.Find("TipsParent").GetComponentInChildren<TextTipData>();
            Assert.Equal("Retry", shown.text.text);
            Assert.True(shown.IsPlaying);

            var button = new GameObject("InfoButton", typeof(RectTransform));
            button.transform.SetParent(uiParent, false);
            EventSystem.current.SetSelectedGameObject(button);
            var bubble = (GeneralBubble)BubbleManager.Inst.Show("GeneralBubble", BubbleDirection.Bottom, PageParam.Hash("title", "T", "msg", "M"));
            Assert.Equal("M", bubble.Msg);
            Assert.Same(bubble, BubbleManager.Inst.CurrentBubble);
            Frames(30);
            Assert.True(PageMgr.IsPageActive("GeneralBubble"));
            Assert.Null(BubbleManager.Inst.Show("GeneralBubble"));   // the same control again closes it
            Frames(30);
            Assert.False(PageMgr.IsPageActive("GeneralBubble"));
        }

        // A locked map area whose icon is the base's, tapped: its tip bubble says the base's tip.
        [Fact]
        public void ALockedBaseAreaTappedShowsTheBasesTip()
        {
            Level2();
            new GameObject("LanguageManager").AddComponent<LanguageManager>().SetLanguage(SystemLanguage.English);
            var mapController = new GameObject("UGUIMapController");
            mapController.SetActive(false);
            mapController.AddComponent<UGUIMapController>().mapCam = new GameObject("MapCamera").AddComponent<Camera>();
            mapController.SetActive(true);
            Frames(30);   // past the map's last gesture, so taps go through
            var items = new GameObject("Items", typeof(RectTransform));
            var cloud = new GameObject("Cloud", typeof(RectTransform));
            cloud.transform.SetParent(items.transform, false);
            new GameObject("SpecialIcon", typeof(RectTransform)).transform.SetParent(cloud.transform, false);
            new GameObject("MapCloudMgr").AddComponent<Dravinix.MapCloudMgr>().itemParent = items.transform;
            var item = new Dravinix.MapCloudItem { Config = new Dravinix.MapPosConfig("c1", new Dravinix.ResCost("gold", 0), 1, 99, "", ""), IsLock = true };
            item.Config.BuildingType = Dravinix.MapBuildingType.MBT_NFTZB;
            new UIBinding.Collection<Dravinix.MapCloudItem>().Add(item);
            item.Click();
            Assert.Equal("Build_BaseTest_Tip", ((GeneralBubble)BubbleManager.Inst.CurrentBubble).Msg);
        }
    }
}
