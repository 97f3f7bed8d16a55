using Builtin.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Part 006's binding framework under a page of part 019: a value set on the page's property reaches the Text its
    // binding names, formatted as the binding says.
    public class BindingTests
    {
        [Fact]
        public void PagePropertyReachesItsBoundText()
        {
            EngineLoop.Reset();
            var page = new GameObject("BuiltinLoadingPage").AddComponent<BuiltinLoadingPage>();
            var label = new GameObject("LoadingText", typeof(RectTransform), typeof(Text));
            label.transform.SetParent(page.transform, false);
            var binding = label.AddComponent<UGUITextBinding>();
            binding.Path = "LoadingText";
            binding.Format = "[{0}]";
            EngineLoop.Step();

            page.LoadingText = "Connecting";
            Assert.Equal("[Connecting]", label.GetComponent<Text>().text);
            page.LoadingText = "Ready";
            Assert.Equal("[Ready]", label.GetComponent<Text>().text);
        }

        [Fact]
        public void RollTextShowsTheDecimalPointOfAValueBelowOne()
        {
            EngineLoop.Reset();
            var page = new GameObject("BuiltinLoadingPage").AddComponent<BuiltinLoadingPage>();
            var label = new GameObject("LoadingText", typeof(RectTransform), typeof(Text));
            label.transform.SetParent(page.transform, false);
            label.AddComponent<UIBindingExtend.UGUIRollTextBinding>().Path = "LoadingText";
            EngineLoop.Step();

            page.LoadingText = "0.05";
            Assert.Equal("0.05", label.GetComponent<Text>().text);
        }

        [Fact]
        public void GridHorizontalKeepsOneCopyPerCountAcrossChanges()
        {
            EngineLoop.Reset();
            var page = new GameObject("BuiltinLoadingPage").AddComponent<BuiltinLoadingPage>();
            var grid = new GameObject("Grid", typeof(RectTransform), typeof(GridLayoutGroup));
            grid.transform.SetParent(page.transform, false);
            var template = new GameObject("Cell", typeof(RectTransform));
            template.transform.SetParent(grid.transform, false);
            var binding = grid.AddComponent<UGUIGridHorizontalBinding>();
            binding.Path = "LoadingProgress";
            binding.template = template;
            EngineLoop.Step();

            page.LoadingProgress = 3;
            page.LoadingProgress = 4;
            Assert.Equal(4, grid.transform.childCount);
        }

        [Fact]
        public void IndexScaleKeepsTheZScale()
        {
            EngineLoop.Reset();
            var page = new GameObject("BuiltinLoadingPage").AddComponent<BuiltinLoadingPage>();
            var icon = new GameObject("Icon", typeof(RectTransform));
            icon.transform.SetParent(page.transform, false);
            var binding = icon.AddComponent<UIBindingExtend.IndexActiveScaleBinding>();
            binding.Path = "LoadingProgress";
            binding.Scales = new[] { Vector2.one, new Vector2(2, 2) };
            EngineLoop.Step();

            page.LoadingProgress = 1;
            Assert.Equal(new Vector3(2, 2, 1), icon.transform.localScale);
        }

        [Fact]
        public void PositionRatePlacesTheRectAtTheRateOfItsParentsWidth()
        {
            EngineLoop.Reset();
            var page = new GameObject("BuiltinLoadingPage", typeof(RectTransform)).AddComponent<BuiltinLoadingPage>();
            ((RectTransform)page.transform).sizeDelta = new Vector2(200, 40);
            var marker = new GameObject("Marker", typeof(RectTransform));
            marker.transform.SetParent(page.transform, false);
            marker.AddComponent<UGUIPositionRateBinding>().Path = "LoadingText";
            EngineLoop.Step();

            page.LoadingText = "0.25";
            Assert.Equal(new Vector2(50, -20), ((RectTransform)marker.transform).anchoredPosition);
        }
    }
}
