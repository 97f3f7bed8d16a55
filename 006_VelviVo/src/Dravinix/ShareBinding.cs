// The game's own bridge to the device's share sheet; plain here: it logs what would be shared.
using UnityEngine;

namespace Dravinix
{
    public static class ShareBinding
    {
        public static void ShareTextTo(string text, string url)
        {
            Debug.Log("[Share] text: " + text + " url: " + url);
        }

        public static void ShareImgTo(Texture2D texture)
        {
            Debug.Log("[Share] image " + (texture != null ? texture.width + "x" + texture.height : "none"));
        }
    }
}
