/*
 * Shows a welcome message set by SetWelcomeText. OnComplete destroys the whole GameObject, so the
 * component cannot be used after that.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    public class LanviRoWelcome : MonoBehaviour
    {
        public Text WelcomeText;

        public void SetWelcomeText(string welcomeText)
        {
            WelcomeText.text = welcomeText;
        }

        public void OnComplete()
        {
            Destroy(gameObject);
        }
    }
}
