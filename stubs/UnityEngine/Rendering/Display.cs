// Stand-in for UnityEngine.Display (plain .NET; one display the size of Screen).
namespace UnityEngine
{
    public class Display
    {
        private static readonly Display s_Main = new Display();
        public static Display main => s_Main;
        public static Display[] displays { get; } = { s_Main };
        public int systemWidth => Screen.width;
        public int systemHeight => Screen.height;
        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
        public bool active => true;
        public void Activate() { }
    }
}

// The parts import these namespaces; only the members below exist in them.
namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite sprite) => UV(sprite);
        public static Vector4 GetInnerUV(Sprite sprite) => UV(sprite);
        public static Vector4 GetPadding(Sprite sprite) => Vector4.zero;
        public static Vector2 GetMinSize(Sprite sprite) => sprite != null ? new Vector2(sprite.border.x + sprite.border.z, sprite.border.y + sprite.border.w) : Vector2.zero;
        private static Vector4 UV(Sprite s)
        {
            if (s == null || s.texture == null || s.texture.width == 0 || s.texture.height == 0) return new Vector4(0f, 0f, 1f, 1f);
            Rect r = s.rect; float w = s.texture.width, h = s.texture.height;
            return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
        }
    }
}
