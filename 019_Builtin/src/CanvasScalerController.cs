/*
 * Keeps the CanvasScaler's match setting tied to the screen's aspect ratio against a 1920x1080
 * reference. Static properties publish the resulting visible canvas size for other components to
 * read. Awake applies the match once, while the static properties recompute from Screen on every
 * read.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
[ExecuteInEditMode]
//保证得到的匹配度在EditorUpdateSetting之后
[DefaultExecutionOrder(int.MinValue)]
public class CanvasScalerController : MonoBehaviour {
    private const float ReferenceWidth = 1920f;
    private const float ReferenceHeight = 1080f;

    /// <summary>
    /// This is the canvas width in reference units. The two Active properties call each other only
    /// in opposite branches of IsMatchWidth, so they never recurse. For example, a 2400x1080 screen
    /// is wider than 16:9, so height stays 1080 and width is ceil(1080*2400/1080)=2400.
    /// </summary>
    public static float ActiveWidth {
        get {
            if (IsMatchWidth) {
                return ReferenceWidth;
            }

            return Mathf.CeilToInt(ActiveHeight * ((float)Screen.width / Screen.height));
        }
    }

    public static float ActiveHeight {
        get {
            if (IsMatchWidth) {
                // For example, a 1440x1080 (4:3) screen keeps width at 1920 and gets height
                // ceil(1920*0.75)=1440.
                return Mathf.CeilToInt(ActiveWidth * ((float)Screen.height / Screen.width));
            }

            return ReferenceHeight;
        }
    }

    public static bool IsMatchWidth {
        get {
            var currScreenRatio = (float)Screen.width / Screen.height;
            var referenceRatio = 1920f / 1080;
            // A screen that is exactly 16:9 counts as width-matched.
            if (currScreenRatio <= referenceRatio)
                return true;
            return false;
        }
    }


    private void Awake() {
        SetScaler();
    }

    public void SetScaler() {
        var scaler = GetComponent<CanvasScaler>();
        //适配
        if (IsMatchWidth) {
            // 0 makes the scaler match width and 1 matches height, mirroring which reference
            // dimension the Active properties hold fixed.
            scaler.matchWidthOrHeight = 0;
        }
        else {
            scaler.matchWidthOrHeight = 1;
        }
    }

    private const float MinRatio = 4f / 3;
    private const float MaxRatio = 16f / 9;

    [ContextMenu("设置 Scaler")]
    private void SetCannvasScaler() {
        var scaler = GetComponent<CanvasScaler>();
        var ratio = (float)Screen.width / Screen.height;
        // Lerp clamps its factor, so ratios at or below 4:3 give 0, ratios at or above 16:9 give
        // 1, and ratios in between blend both axes. Only the context menu runs this, not Awake.
        scaler.matchWidthOrHeight = Mathf.Lerp(0, 1, (ratio - MinRatio) / (MaxRatio - MinRatio));
    }
}
