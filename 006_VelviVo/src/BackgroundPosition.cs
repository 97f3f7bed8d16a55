/*
 * Places this object along local z so a background of backgroundSize fills the 3D camera's view
 * vertically. It runs on Start, also in edit mode, and does nothing without camera3d.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BackgroundPosition : MonoBehaviour
{
    public Vector2 backgroundSize;

    public Camera camera3d;

    void Start()
    {
        RepositionBackground();
    }

    public void RepositionBackground()
    {
        if (camera3d)
        {
            Vector2 screenSize = new Vector2(Screen.width, Screen.height);
            // Example: a 1920x1080 screen with a 20x10 background gives width 11.25, so height
            // stays 10, and at a 60° field of view z is about 8.66.
            float width = (screenSize.y * backgroundSize.x) / screenSize.x;

            float height = backgroundSize.y;
            if (backgroundSize.y > width)
            {
                height = width;
            }

            //只计算y方向上的缩放
            float z = 0.5f * height / Mathf.Tan(camera3d.fieldOfView * 0.5f * Mathf.Deg2Rad);

            transform.localPosition = new Vector3(0, 0, z);
        }
    }
}
