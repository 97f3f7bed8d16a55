using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Part 017: the result page's reward items, the life icons of the HUD and the SetInit helpers, on the player loop.
    public class UITweenJobTests
    {
        [Fact]
        public void RewardItemShrinksInAndFadesInEvenWhileTheGameIsPaused()
        {
            EngineLoop.Reset();
            var go = new GameObject("reward", typeof(CanvasGroup));
            var item = go.AddComponent<TweenGameResultRewardItem>();
            item.CanvasGroup = go.GetComponent<CanvasGroup>();
            bool done = false;
            // Scaled time is stopped here, yet the tween must still finish within half a second;
            // finally restores the scale so a failed assertion leaves later tests unpaused.
            Time.timeScale = 0f;
            try
            {
                item.DoTween(() => done = true);
                // The item starts at double size and shrinks to one.
                Assert.Equal(Vector3.one * 2, go.transform.localScale);
                EngineLoop.Run(0.5f);
            }
            finally { Time.timeScale = 1f; }
            Assert.True(done);
            Assert.Equal(Vector3.one, go.transform.localScale);
            Assert.Equal(1f, item.CanvasGroup.alpha);

            var second = new GameObject("reward2").AddComponent<TweenGameResultRewardItem>();
            var routine = second.StartCoroutine(second.DoTween());
            EngineLoop.Step();
            // Complete after one step jumps the tween to its end state.
            second.Complete();
            Assert.Equal(Vector3.one, second.transform.localScale);
        }

        [Fact]
        public void LifeIconsCrashTheLostLifeAndMarkTheOnesBefore()
        {
            EngineLoop.Reset();
            TweenPlaneDestroyIcon Icon(int index)
            {
                var icon = new GameObject("life" + index).AddComponent<TweenPlaneDestroyIcon>();
                icon.LifeIndex = index;
                icon.SpriteLive = new GameObject("live", typeof(RectTransform)).AddComponent<Image>();
                icon.SpriteCrash = new GameObject("crash", typeof(RectTransform)).AddComponent<Image>();
                icon.Init();
                return icon;
            }
            // The icons are made out of index order so the result cannot depend on creation order.
            var lost = Icon(2);
            var earlier = Icon(3);
            var kept = Icon(1);
            // With Play(1), index 2 animates its crash, index 3 takes its crashed look at once,
            // and index 1 keeps its live sprite.
            foreach (var icon in new[] { lost, earlier, kept }) icon.Play(1);

            Assert.Equal(Color.clear, earlier.SpriteLive.color);
            Assert.Equal(0.5f, earlier.SpriteCrash.color.a);
            Assert.Equal(0f, lost.SpriteCrash.color.a);
            // After the animation, the lost life's live sprite has faded out at double scale and
            // its crash sprite sits at half alpha and normal scale.
            EngineLoop.Run(3f);
            Assert.Equal(0f, lost.SpriteLive.color.a);
            Assert.Equal(Vector3.one * 2, lost.SpriteLive.transform.localScale);
            Assert.Equal(0.5f, lost.SpriteCrash.color.a, 3);
            Assert.Equal(Vector3.one, lost.SpriteCrash.transform.localScale);
            Assert.Equal(Color.white, kept.SpriteLive.color);
        }

        [Fact]
        public void SetInitHelpersPutTheirValuesBackOnStartAndOnDisable()
        {
            EngineLoop.Reset();
            var go = new GameObject("panel", typeof(CanvasGroup));
            go.AddComponent<SetInitAlpha>().alpha = 0.25f;
            go.AddComponent<SetInitScale>().initScale = Vector3.one * 0.5f;
            go.AddComponent<SetInitLocalPosition>().localPotion = new Vector3(0, 40, 0);
            // The values go on at Start, which runs on the first step.
            EngineLoop.Step();
            Assert.Equal(0.25f, go.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(Vector3.one * 0.5f, go.transform.localScale);

            go.GetComponent<CanvasGroup>().alpha = 1f;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            // Deactivating restores all three at once, with no step between.
            go.SetActive(false);
            Assert.Equal(0.25f, go.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(Vector3.one * 0.5f, go.transform.localScale);
            Assert.Equal(new Vector3(0, 40, 0), go.transform.localPosition);
        }
    }
}
