using System.Collections.Generic;
using CustomUI;
using Dravinix;
using UGUIExtend;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // Part 018: the UGUI extensions, with the loaders Loader.Init sets.
    public class UguiJobTests
    {
        static RectTransform Rect(string name, Transform parent, Vector2 size)
        {
            var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            if (parent != null) rt.SetParent(parent, false);
            rt.sizeDelta = size;
            return rt;
        }

        static void Game()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
        }

        [Fact]
        public void CustomLayoutGroupsPlaceTheirChildren()
        {
            EngineLoop.Reset();
            // Grid: three 100-wide cells a row with 10 spacing; the last cell stretches to the row's end.
            var grid = Rect("Grid", null, new Vector2(320, 400));
            var cells = new List<RectTransform>();
            for (int i = 0; i < 4; i++) cells.Add(Rect("Cell" + i, grid, Vector2.zero));
            var gridGroup = grid.gameObject.AddComponent<CustomGridLayoutGroup>();
            gridGroup.spacing = new Vector2(10, 10);
            gridGroup.expandLast = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(grid);
            Assert.Equal(new Vector2(160, -50), cells[1].anchoredPosition);
            Assert.Equal(new Vector2(100, 100), cells[2].sizeDelta);
            Assert.Equal(new Vector2(320, 100), cells[3].sizeDelta);
            Assert.Equal(-160f, cells[3].anchoredPosition.y);

            // Reverse vertical: the last child goes on top.
            var column = Rect("Column", null, new Vector2(100, 300));
            var rows = new List<RectTransform>();
            for (int i = 0; i < 3; i++) rows.Add(Rect("Row" + i, column, new Vector2(100, 50)));
            column.gameObject.AddComponent<ReverseVerticalLayoutGroup>();
            LayoutRebuilder.ForceRebuildLayoutImmediate(column);
            Assert.True(rows[2].anchoredPosition.y > rows[1].anchoredPosition.y && rows[1].anchoredPosition.y > rows[0].anchoredPosition.y);

            // Circle: with childForceExpand the children split the circle evenly, clockwise from the start angle.
            var circle = Rect("Circle", null, new Vector2(300, 300));
            var dots = new List<RectTransform>();
            for (int i = 0; i < 4; i++) dots.Add(Rect("Dot" + i, circle, new Vector2(20, 20)));
            var group = circle.gameObject.AddComponent<CircleLayoutGroup>();
            group.radius = 100;
            group.angleSpacing = 30;
            group.childForceExpand = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(circle);
            Assert.Equal(100f, dots[0].anchoredPosition.x, 3);
            Assert.Equal(-100f, dots[1].anchoredPosition.y, 3);
            Assert.Equal(-100f, dots[2].anchoredPosition.x, 3);
            Assert.Equal(100f, dots[3].anchoredPosition.y, 3);
            Assert.Equal(220f, LayoutUtility.GetPreferredWidth(circle));
        }

        [Fact]
        public void ScrollRectsScrollToAChildAndSnapToTheNearestOne()
        {
            EngineLoop.Reset();
            var root = Rect("List", null, new Vector2(200, 200));
            var viewport = Rect("Viewport", root, new Vector2(200, 200));
            var content = Rect("Content", viewport, new Vector2(200, 1000));
            content.anchorMin = content.anchorMax = content.pivot = new Vector2(0.5f, 1);
            for (int i = 0; i < 10; i++)
            {
                var item = Rect("Item" + i, content, new Vector2(200, 100));
                item.anchorMin = item.anchorMax = item.pivot = new Vector2(0.5f, 1);
                item.anchoredPosition = new Vector2(0, -100 * i);
            }
            var scroll = root.gameObject.AddComponent<ElasticScrollRect>();
            scroll.viewport = viewport;
            scroll.content = content;
            scroll.horizontal = false;

            // Item 4 starts 400 down an 800-long scroll: 1 - 400/800 (the offset 0 asked).
            scroll.MoveTo(4, 0);
            Assert.Equal(0.5f, scroll.verticalNormalizedPosition, 3);
            scroll.MoveTo(20);
            Assert.Equal(0f, scroll.verticalNormalizedPosition, 3);

            // Released between items, the list snaps to the item nearest the viewport's pivot and reports its index.
            int snapped = -2;
            scroll.OnEndDragIndex.AddListener(i => snapped = i);
            scroll.verticalNormalizedPosition = 0.5f;
            content.anchoredPosition += new Vector2(0, 30);
            scroll.OnEndDrag(new PointerEventData(EventSystem.current));
            Assert.Equal(5, snapped);
        }

        [Fact]
        public void CustomButtonShrinksOnPressClicksWithItsSoundAndGrowsBack()
        {
            Game();
            new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
            UnitsAudioHelper.LoadAudioConfigData();
            var button = new GameObject("Button", typeof(RectTransform)).AddComponent<CustomButton>();
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);
            var press = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };

            button.OnPointerDown(press);
            for (int i = 0; i < 10; i++) EngineLoop.Step();
            Assert.True(button.transform.localScale.x < 1f);
            button.OnPointerUp(press);
            button.OnPointerClick(press);
            for (int i = 0; i < 10; i++) EngineLoop.Step();
            Assert.Equal(1, clicks);
            Assert.Equal(Vector3.one, button.transform.localScale);
            var source = Object.FindObjectOfType<AudioListener>().GetComponent<AudioSource>();
            Assert.NotNull(source);   // the click sound "BtnClip01" went to the listener's source

            // A button set to no sound clicks silently.
            source.Stop();
            button.m_sound = CustomButtonClickSound.None;
            button.OnPointerClick(press);
            Assert.Equal(2, clicks);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void ImageTextAndLinkImageTextTurnTheirTagsIntoImagesLinksAndEmoji()
        {
            Game();
            var imageText = new GameObject("Price", typeof(RectTransform)).AddComponent<ImageText>();
            imageText.text = "Cost <sprite name=coin /> 5";
            var icon = imageText.GetComponentInChildren<Image>();
            Assert.Equal("ui_sprite_coin", icon.sprite.name);
            Assert.DoesNotContain("<sprite", imageText.m_OutputText);

            var chat = new GameObject("Chat", typeof(RectTransform)).AddComponent<LinkImageText>();
            chat.text = "Take <a href=item:#ff0000 url=sword01>Sword</a> now" + EmojiUI.EmojiSetting.GetEmojiText(6);
            Assert.Equal("Take <color=#ff0000>Sword</color> now ", chat.GetTranslationSourceText());
            Assert.DoesNotContain("/06E", chat.m_OutputText);
            var emoji = chat.GetComponentInChildren<RawImage>();
            Assert.Equal("ui_texture_EmojiAtlas", emoji.texture.name);
            Assert.Equal(new Rect(0.5f, 0.5f, 0.25f, 0.25f), emoji.uvRect);   // index 6 of the 4x4 sheet, rows counted from the bottom
            Assert.False(LinkImageText.CanTranslate(EmojiUI.EmojiSetting.GetEmojiText(1) + " "));
        }

        [Fact]
        public void ImageTextWithASpriteTheLoaderLacksStillTurnsItsTagIntoAnImage()
        {
            Game();
            ImageText.SpriteLoader = name => null;   // as a package without the sprite answers
            try
            {
                var imageText = new GameObject("Price", typeof(RectTransform)).AddComponent<ImageText>();
                imageText.text = "Cost <sprite name=no_such_icon /> 5";
                Assert.Null(imageText.GetComponentInChildren<Image>().sprite);
                Assert.DoesNotContain("<sprite", imageText.m_OutputText);
            }
            finally { ImageText.SpriteLoader = Loader.SpriteLoader; }
        }

        [Fact]
        public void ParticleToUIDrawsTheSystemOnTheCanvasAndPlaysAndStopsIt()
        {
            EngineLoop.Reset();
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var go = new GameObject("Sparks", typeof(RectTransform), typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            go.transform.SetParent(canvas.transform, false);
            var system = go.GetComponent<ParticleSystem>();
            var main = system.main;
            main.maxParticles = 200;
            var material = new Material(Shader.Find("UI/Default"));
            go.GetComponent<ParticleSystemRenderer>().sharedMaterial = material;

            var ui = go.AddComponent<ParticleToUI>();
            Assert.Equal(ParticleToUI.MaxParticleCount, system.main.maxParticles);
            Assert.Same(material, ui.material);
            Assert.False(go.GetComponent<ParticleSystemRenderer>().enabled);

            ui.Play();
            EngineLoop.Step();
            Assert.True(system.isPlaying);
            ui.Stop();
            Assert.False(system.isPlaying);
        }

        [Fact]
        public void ParticleToUIGroupStopsSmoothlyASystemThatDoesNotPlayOnAwake()
        {
            EngineLoop.Reset();
            var system = new GameObject("Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            var group = new GameObject("Group").AddComponent<ParticleToUIGroup>();
            group.psArray = new[] { system };
            group.ActiveParticleSystemAutoPlay(false);
            group.Play();
            Assert.True(group.IsPlaying);
            group.StopSmoothly();
            Assert.False(group.IsPlaying);
        }
    }
}
