// Stand-in for UnityEngine.Display (plain .NET; one 1920x1080 display; Screen.SetResolution changes the render size, not the display's).
namespace UnityEngine
{
    public class Display
    {
        private static readonly Display s_Main = new Display();
        public static Display main => s_Main;
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }
}

// The parts import these namespaces; only the members below exist in them.
namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        private static Vector4 UV(Sprite s)
        {
            if (s == null || s.texture == null || s.texture.width == 0 || s.texture.height == 0) return new Vector4(0f, 0f, 1f, 1f);
            Rect r = s.rect; float w = s.texture.width, h = s.texture.height;
            return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
        }
    }
}
