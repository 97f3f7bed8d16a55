/*
 * Waits one frame after the object is enabled, then shows the dot only when the input field's text
 * equals this item's account text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    public class LanviRoAccountItem : MonoBehaviour
    {
        public InputField input;
        public Text account;
        public Image dot;

        async void OnEnable()
        {
            await Cysharp.Threading.Tasks.UniTask.NextFrame();
            dot.gameObject.SetActive(input.text == account.text);
        }
    }
}
