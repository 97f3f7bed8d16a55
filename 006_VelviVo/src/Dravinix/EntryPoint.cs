/*
 * On awake, starts loading the Level1 scene asynchronously, replacing the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dravinix
{
    public class EntryPoint : MonoBehaviour
    {
        void Awake()
        {
            Loader.LoadSceneAsync("Level1", LoadSceneMode.Single, 100u);
        }
    }
}
