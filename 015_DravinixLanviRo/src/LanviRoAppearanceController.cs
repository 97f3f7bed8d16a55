/*
 * Its Awake runs first by execution order and, whenever the static FallbackFont is set, assigns
 * that font to every Text below this object, inactive ones included.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    [DefaultExecutionOrder(int.MinValue)]
    public class LanviRoAppearanceController : MonoBehaviour
    {
        public static Font FallbackFont;

        void Awake()
        {
            if (FallbackFont != null)
            {
                foreach (var text in GetComponentsInChildren<Text>(true))
                {
                    text.font = FallbackFont;
                }
            }
        }
    }
}
