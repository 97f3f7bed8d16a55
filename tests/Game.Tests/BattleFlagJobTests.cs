using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 011 in a capture-flag battle: the flag objects show the status the room synced and carry the flag's position.
    public class BattleFlagJobTests
    {
        [Fact]
        public void FlagKeepersHideCapturedFlagsAndFollowTheirCarrier()
        {
            EngineLoop.Reset();
            // The renderer is a child of the flag and is set before SetUp, since SetUp shows or
            // hides it by the flag's status.
            FlagHierarchyKeeper Keeper(BattleFlag flag)
            {
                var keeper = new GameObject("Flag").AddComponent<FlagHierarchyKeeper>();
                keeper.Renderer = new GameObject("cloth", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                keeper.Renderer.sharedMaterial = new Material(Shader.Find("Standard"));
                keeper.Renderer.transform.SetParent(keeper.transform);
                keeper.SetUp(flag, new BattleFlagBase(Vector3.zero));
                return keeper;
            }
            var captured = Keeper(new BattleFlag { flagStatus = BattleFlagStatus.Capture, FlagIndex = 1 });
            var free = Keeper(new BattleFlag { flagStatus = BattleFlagStatus.Normal, FlagIndex = 2 });
            Assert.False(captured.Renderer.gameObject.activeSelf);
            Assert.True(free.Renderer.gameObject.activeSelf);
            Assert.Equal(2, free.FlagIndex);
            // SetUp scales the flag object to 10 on every axis.
            Assert.Equal(Vector3.one * 10, free.transform.localScale);

            // The carrier moves, not the flag. One step copies the flag's resulting world position
            // into BattleFlag.position.
            var carrier = new GameObject("plane");
            free.transform.SetParent(carrier.transform);
            carrier.transform.position = new Vector3(40, 12, -7);
            EngineLoop.Step();
            Assert.Equal(new Vector3(40, 12, -7), free.BattleFlag.position);
        }
    }
}
