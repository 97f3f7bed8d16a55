using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Parts 002 and 017: effects and UI tweens advancing on the player loop.
    public class EffectsAndTweensTests
    {
        [Fact]
        public void UVAnimationScrollsTheTextureOffsetAndWrapsIt()
        {
            EngineLoop.Reset();
            var go = new GameObject("water", typeof(MeshRenderer));
            go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var uv = go.AddComponent<UVAnimation>();
            uv.xSpeed = 0.6f;
            uv.ySpeed = -0.3f;
            // 60 steps of 1/30 s are 2 s. x moves 0.6 x 2 = 1.2, shown as 0.2; y moves -0.3 x 2 =
            // -0.6 and is not wrapped.
            for (int i = 0; i < 60; i++) EngineLoop.Step(1f / 30f);
            var offset = go.GetComponent<MeshRenderer>().sharedMaterial.GetTextureOffset("_MainTex");
            Assert.Equal(0.2f, offset.x, 3);   // 1.2 wrapped into [0, 1)
            Assert.Equal(-0.6f, offset.y, 3);  // a negative speed stays negative
        }

        [Fact]
        public void HudPanelPartBringsItselfInFromItsStartPose()
        {
            EngineLoop.Reset();
            var part = new GameObject("panel").AddComponent<TweenHUDPanelPart>();
            part.FromLocalPosition = new Vector3(0, -200, 0);
            part.FromLocalScale = Vector3.zero;
            part.BringIn();
            // BringIn places the part at its start pose at once.
            Assert.Equal(new Vector3(0, -200, 0), part.transform.localPosition);
            // 12 steps of 1/30 s are 0.4 s, enough for the part to reach position zero and scale
            // one.
            for (int i = 0; i < 12; i++) EngineLoop.Step(1f / 30f);
            Assert.Equal(Vector3.zero, part.transform.localPosition);
            Assert.Equal(Vector3.one, part.transform.localScale);
        }
    }
}
