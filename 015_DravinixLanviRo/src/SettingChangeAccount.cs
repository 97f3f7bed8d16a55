/*
 * Holds a reference to the text element for the current account; the class has no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class SettingChangeAccount : MonoBehaviour
    {
        public Text CurAccount;
    }
}
