/*
 * Turns a category and a name into an asset key and loads it through the generic LoadAsset, for
 * language files, UI prefabs, sprites and textures; for example SystemLanguage.English gives the
 * key "language_English". The sprite and texture loaders return null for a null or empty path and
 * skip loading.
 */
using UnityEngine;
using Dravinix;
using YooAsset;

namespace Builtin
{
    public static partial class BuiltinLoader
    {
        public static TextAsset LoadLanguage(SystemLanguage systemLanguage)
        {
            return LoadAsset<TextAsset>($"language_{systemLanguage}");
        }

        public static GameObject UIPrefabLoader(string path)
        {
            return LoadAsset<GameObject>($"ui_prefab_{path}");
        }

        // resources 资源路径较麻烦，此方法进行封装
        public static Sprite SpriteLoader(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                return LoadAsset<Sprite>($"ui_sprite_{path}");
            }
            return null;
        }

        public static Texture2D TextureLoader(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                return LoadAsset<Texture2D>($"ui_texture_{path}");
            }
            return null;
        }
    }
}
