/*
 * Sets the loading background texture from Resources when the component wakes, and does nothing if
 * BKG is unassigned. The scene named LEVEL1 or the IsLevel1 flag selects the sign image; otherwise
 * a default image is used unless a channel check picks another.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dravinix;

namespace Builtin.UI
{
    public class GameLoadingBKGBinding : MonoBehaviour
    {
        public RawImage BKG;
        public bool IsLevel1;

        private void Awake()
        {
            var scene = SceneManager.GetActiveScene();
            if(BKG!=null)
            {
                if (scene.name == "LEVEL1" || IsLevel1)
                {
                    BKG.texture = Resources.Load<Texture>("Loading/Sign");
                    return;
                }

                var path = "Loading/Loading_2436x1450";
                // The SuperJoy check comes first, so it wins when both checks would be true.
                if (GameConfigExtensions.IsSuperJoyChannel())
                {
                    path = "Loading/Loading_SuperJoy";
                }else if (GameConfigExtensions.IsChinaVersion())
                {
                    path = "Loading/Loading_2436x1450_2";
                }
                BKG.texture = Resources.Load<Texture>(path);
            }
        }
    }
}
