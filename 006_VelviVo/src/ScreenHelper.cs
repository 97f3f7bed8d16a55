/*
 * Singleton that converts positions between screen pixels, viewport coordinates and a UI space
 * centered on the root canvas, scaled by height only. Construct reads UISize from the sizeDelta of
 * the root RectTransform.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Dravinix;

[DefaultExecutionOrder(int.MaxValue)]
public class ScreenHelper : MonoSingleton<ScreenHelper>
{
    /// <summary>
    /// 目标屏幕大小(默认以 height 为准)
    /// 手机频幕真实大小, 1920 * 1080, 1136 * 640
    /// </summary>
    public Vector2 UISize;

    /// <summary>
    /// 屏幕大小
    /// </summary>
    public Vector2 ScreenSize
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    /// <summary>
    /// 屏幕到 UI 的系数
    /// </summary>
    public float ScreenToUIScale
    {
        // For example, a UI height of 1080 on a 2160-pixel screen gives 0.5.
        get { return UISize.y / ScreenSize.y; }
    }

    /// <summary>
    /// UI 到 屏幕的系数
    /// </summary>
    public float UIToScreenScale
    {
        get { return 1.0f / ScreenToUIScale; }
    }

    /// <summary>
    /// 缩放比
    /// </summary>
    public float AspectRatio
    {
        get { return Screen.width * 1.0f / Screen.height; }
    }

    private Canvas rootCanvas;

    public Canvas RootCanvas
    {
        get
        {
            if (rootCanvas == null)
            {
                // Cached after the first lookup on this GameObject.
                rootCanvas = GetComponent<Canvas>();
            }
            return rootCanvas;
        }
    }

    protected override void Construct()
    {
        var rootRectTransform = transform.root.GetComponent<RectTransform>();
        UISize = rootRectTransform.sizeDelta;
    }

    protected override void Release()
    {
    }

    public Vector2 ScreenToUISpace(Vector2 position)
    {
        // For example, with a 1920x1080 screen and UI, the scale is 1 and the point (960,540) maps
        // to (0,0), the UI center.
        return position * ScreenToUIScale - UISize / 2;
    }

    public Vector2 UIToScreenSpace(Vector2 position)
    {
        // The inverse of ScreenToUISpace: it scales back to pixels and moves the origin from the
        // center to the corner.
        return position / ScreenToUIScale + ScreenSize / 2;
    }

    public Vector2 ViewToUISpace(Vector2 position)
    {
        // Viewport coordinates from 0 to 1 are scaled by UISize, so (0.5,0.5) maps to (0,0).
        return Vector2.Scale(position, UISize) - UISize / 2;
    }
}
