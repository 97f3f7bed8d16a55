using UnityEngine;
using Dravinix;

namespace Dravinix
{
    /// <summary>
    /// Mutes its sibling AudioSource on the in-game audio toggle, but only while the sound setting
    /// is on. The component needs an AudioSource on the same object.
    /// </summary>
    public class AudioSourceExtend : MonoBehaviour
    {
        void Awake()
        {
            Messenger<bool>.AddListener("TurnInGameAudio", TurnAudio);
        }

        void OnDestroy()
        {
            Messenger<bool>.RemoveListener("TurnInGameAudio", TurnAudio);
        }

        void TurnAudio(bool on)
        {
            if (BGMController.SoundOn == false)
                return;
            GetComponent<AudioSource>().mute = !on;
        }
    }
}
