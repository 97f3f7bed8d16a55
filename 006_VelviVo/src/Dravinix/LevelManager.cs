/*
 * Static scene navigation. Most routes set ClientData.NextScene2LoadName, and sometimes LastScene,
 * then load "Level3" as an intermediate scene; LoadToLevel1 loads Level1 directly.
 * IsStartFromBegin records whether the last route started from Level1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using Dravinix.UnityTimer;

namespace Dravinix
{
    public static class LevelManager
    {
        /// <summary>
        /// True only after LoadToLevel1; the return routes set it to false, and SwitchLanguage
        /// leaves it unchanged.
        /// </summary>
        public static bool IsStartFromBegin { get; private set; }

        public static void LoadToLevel1()
        {
            IsStartFromBegin = true;
            Loader.LoadSceneAsync("Level1");
        }


        public static void BackToLevel2()
        {
            //兼容外部调用示范回营地
            IsStartFromBegin = false;
            ClientData.LastScene = "Level4";
            ClientData.NextScene2LoadName = "Level2_3D";
            Loader.LoadSceneAsync("Level3");
        }

        public static void DelayBackToLevel2(float delay)
        {
            // Runs BackToLevel2 after delay seconds through Timer.Register.
            Timer.Register(delay,BackToLevel2);
        }

        public static void BackToMyAirbase()
        {
            IsStartFromBegin = false;
            // Leaves the viewed airbase state before loading the player's own airbase.
            ViewOtherAirbaseUtils.ExitAirbase();
            ClientData.NextScene2LoadName = "Level2_Airbase";
            Loader.LoadSceneAsync("Level3");
        }

        public static void SwitchLanguage(string nextSceneName)
        {
            ClientData.LastScene = "Level2_3D";
            ClientData.NextScene2LoadName = nextSceneName;
            Loader.LoadSceneAsync("Level3");
        }

        /// <summary>
        /// True only when neither Level1 nor Level3 is currently valid and loaded.
        /// </summary>
        public static bool IsLoadingLevelUnloadedCompleted()
        {
            string[] sceneNames = {"Level1", "Level3"};
            bool checkUnloadStatus = true;
            for (int i = 0; i < sceneNames.Length; i++)
            {
                var scene = SceneManager.GetSceneByName(sceneNames[i]);
                if (scene.IsValid() && scene.isLoaded)
                {
                    checkUnloadStatus = false;
                    break;
                }
            }

            return checkUnloadStatus;
        }
    }
}
