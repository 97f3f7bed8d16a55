using Dravinix;
using Dravinix.BattleEfx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityObjectPool;
using Xunit;

namespace Game.Tests
{
    // Parts 002 and 010: the main light, the bird flocks of the battle scene and the swinging scenery, on the player loop.
    public class SceneryJobTests
    {
        static AnimalController LoadBattleScene(string sceneName)
        {
            EngineLoop.Reset();
            // A static, so it is cleared; the camera then comes from this scene, not from an
            // earlier test.
            AnimalController.GetMainCamera = null;
            AnimalController animals = null;
            EngineLoop.RegisterScene(sceneName, scene =>
            {
                var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
                var prefabs = new GameObject("prefabs");
                // Inactive so the bird template itself never flies.
                prefabs.SetActive(false);
                var bird = new GameObject("Bird", typeof(MeshRenderer));
                bird.transform.SetParent(prefabs.transform);
                bird.AddComponent<BirdAnimal>().MeshRenderers = new[] { bird.GetComponent<MeshRenderer>() };
                animals = new GameObject("Animals").AddComponent<AnimalController>();
                animals.BirdPrefab = bird;
                animals._camera = cam.GetComponent<Camera>();
            });
            SceneManager.LoadScene(sceneName);
            EngineLoop.Step();
            return animals;
        }

        [Fact]
        public void BattleSceneSendsOutAFlockThatFliesAndGoesBackToThePool()
        {
            // Level2_3D is the battle scene, where birds are shown.
            LoadBattleScene("Level2_3D");
            var pool = Singleton<GenericPoolManager<BirdAnimal>>.Inst;
            // After 16 s the first flock has been sent out, holding 5 to 7 birds.
            EngineLoop.Run(16f);
            Assert.InRange(pool.ActiveCount, 5, 7);
            var bird = Object.FindObjectOfType<BirdAnimal>();
            var before = bird.transform.position;
            EngineLoop.Step();
            // A bird flies 10 units a second, so one step of 1/30 s moves it about 0.333.
            Assert.Equal(10f / 30f, Vector3.Distance(before, bird.transform.position), 3);

            EngineLoop.Run(13.5f);  // every bird of the first flock has flown its 14 s; the next flock is not yet due
            Assert.Equal(0, pool.ActiveCount);
            Assert.False(bird.gameObject.activeSelf);
        }

        [Fact]
        public void OtherScenesShowNoBirds()
        {
            // Level3 shows no birds, however long it runs.
            var animals = LoadBattleScene("Level3");
            EngineLoop.Run(16f);
            Assert.False(animals._needShowBird);
            Assert.Null(Object.FindObjectOfType<BirdAnimal>());
        }

        [Fact]
        public void RotateTweenSwingsToItsRangeAndBack()
        {
            EngineLoop.Reset();
            var left = new GameObject("flag").AddComponent<RotateTween>();
            left.axis = RotateTween.Axis.Y;
            var right = new GameObject("flag2").AddComponent<RotateTween>();
            right.axis = RotateTween.Axis.Z;
            right.IsRigth = true;
            EngineLoop.Run(2f);  // 40 degrees out at 30 a second, then 20 back
            Assert.Equal(20f, left.transform.localEulerAngles.y, 2);
            // IsRigth swings the other way: -20 degrees reads as 340.
            Assert.Equal(340f, right.transform.localEulerAngles.z, 2);
        }

        [Fact]
        public void MainLightLightsOnlyTheBattleLayers()
        {
            EngineLoop.Reset();
            var light = new GameObject("Sun", typeof(Light)).GetComponent<Light>();
            light.gameObject.AddComponent<MainLightControl>().MainLight = light;
            EngineLoop.Step();
            // Each named layer adds its bit, 1 << layer, so the mask holds exactly these four
            // layers.
            int expected = (1 << LayerMask.NameToLayer("FightUnit")) | (1 << LayerMask.NameToLayer("Water"))
                           | (1 << LayerMask.NameToLayer("Glass")) | (1 << LayerMask.NameToLayer("Ship"));
            Assert.Equal(expected, light.cullingMask);
            // The shadow normal bias is set to zero as well.
            Assert.Equal(0f, light.shadowNormalBias);
        }
    }
}
