/*
 * Resizes a background RectTransform so an image of originalSize covers a target area while
 * keeping its aspect ratio. The target is either fixedSize or the visible canvas size from
 * CanvasScalerController. The size is applied on enable and again on Start.
 */
using UnityEngine;

public class UGUIBackgroundSizeAdapter : MonoBehaviour {
    public RectTransform rect;
    [Header("背景图片原始尺寸")]
    public Vector2 originalSize = Vector2.one;
    [Header("是否使用固定尺寸")]
    public bool useFixedSize = false;
    [Header("只有在 useFixedSize 尺寸的时候才有效")]
    public Vector2 fixedSize = Vector2.one;

    void OnEnable() {
        AdapteSize();
    }

    void Start() {
        AdapteSize();
    }

    /// <summary>
    /// 适配 UI 尺寸
    /// </summary>
    public void AdapteSize() {
        float targetWidth = 1;
        float targetHeight = 1;
        if (useFixedSize) {
            targetWidth = fixedSize.x;
            targetHeight = fixedSize.y;
        }
        else {
            targetWidth = CanvasScalerController.ActiveWidth;
            targetHeight = CanvasScalerController.ActiveHeight;
        }

        float scale = CalcAdaptScale(new Vector2(targetWidth, targetHeight), originalSize);
        SetSize(scale);
    }

    void SetSize(float scale) {
        // Rounding up keeps the covered area from falling a fraction of a unit short. Nothing
        // changes when rect is unassigned.
        int width = Mathf.CeilToInt(originalSize.x * scale);
        int height = Mathf.CeilToInt(originalSize.y * scale);
        if (rect != null) {
            var sizeDelta = new Vector2(width, height);
            rect.sizeDelta = sizeDelta;
        }
    }

    /// <summary>
    /// 计算适配比率
    /// </summary>
    /// <param name="screenActiveSize"></param>
    /// <param name="itemOriginalSize"></param>
    /// <returns></returns>
    public static float CalcAdaptScale(Vector2 screenActiveSize, Vector2 itemOriginalSize) {
        float sw = screenActiveSize.x;
        float sh = screenActiveSize.y;

        float iw = itemOriginalSize.x;
        float ih = itemOriginalSize.y;

        // 屏幕宽高比
        float ratioX = sw / iw;
        float ratioY = sh / ih;

        // 保持宽高比的情况下铺满整个可视场景
        float adaptValue = 1f;
        // Every branch ends at the larger ratio: when one side overflows and the other does not,
        // the short side's ratio is the larger one, so all cases reduce to Max(ratioX, ratioY),
        // the cover scale. For example, a 1000x500 image on 1920x1080 gives ratios 1.92 and 2.16,
        // so the scale is 2.16 and the size is 2160x1080.
        if (iw >= sw && ih >= sh)
            // 物体比屏幕大
            adaptValue = Mathf.Max(ratioX, ratioY);
        else if (iw < sw && ih < sh)
            // 物体比屏幕小
            adaptValue = Mathf.Max(ratioX, ratioY);
        else if (iw >= sw && ih < sh)
            adaptValue = ratioY;
        else if (iw < sw && ih >= sh) adaptValue = ratioX;
        else
            adaptValue = Mathf.Max(ratioX, ratioY);

        return adaptValue;
    }
}
