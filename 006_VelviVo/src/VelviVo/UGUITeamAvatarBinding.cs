/*
 * Text binding that turns a short digit code into two team sprites. ParseAvatar splits the code
 * into two numbers, and ApplyNewValue loads the Team_B_ and Team_F_ sprites named after them. It
 * then optionally resizes each Simple image to native size times Scale. UpdateScale repeats that
 * resizing with a given scale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    public class UGUITeamAvatarBinding : UIBinding.TextBinding
    {
        public Image Team_B;
        public Image Team_F;
        public bool MakePixelPerfect = true;

        [Scale("UpdateScale", 0f, 2f)]
        public float Scale = 1f;

        protected override void ApplyNewValue(string newValue)
        {
            // An empty value or a missing image leaves both images untouched.
            if (Team_B != null && Team_F &&
                !string.IsNullOrEmpty(newValue))
            {
                int badge, flag;
                // The out arguments are given in the opposite order to the parameter names. The
                // local badge therefore takes the leading digits and names the Team_B_ sprite, and
                // the local flag takes the trailing digits and names Team_F_.
                ParseAvatar(newValue, out flag, out badge);

                Sprite teamBack = Loader.SpriteLoader($"Team_B_{badge}");
                Sprite teamFlag = Loader.SpriteLoader($"Team_F_{flag}");
                // Sprites are assigned only as a pair; if either fails to load, both images keep
                // their old sprites.
                if (teamBack != null && teamFlag != null)
                {
                    Team_B.sprite = teamBack;
                    Team_F.sprite = teamFlag;

                    if (MakePixelPerfect && Team_B.type == Image.Type.Simple)
                    {
                        UGUIImageBinding.SetNativeSize(Team_B, Vector2.one * Scale);
                    }

                    if (MakePixelPerfect && Team_F.type == Image.Type.Simple)
                    {
                        UGUIImageBinding.SetNativeSize(Team_F, Vector2.one * Scale);
                    }
                }
            }
        }

        //头像协议, [国旗][勋章]-------[旗底][国旗]
        //规则：2位表示国旗1位，勋章1位. 3位表示国旗1位，勋章2位. 4位表示国旗2位，勋章2位.
        public static void ParseAvatar(string value, out int badge, out int flag)
        {
            // Length picks the split: "1203" gives leading 12 and trailing 3, and "57" gives 5 and
            // 7. A part that fails to parse becomes 0, and any other length falls back to 1 and 1.
            // A null value would throw here, which ApplyNewValue avoids with its empty check.
            switch (value.Length)
            {
                case 2:
                    int.TryParse(value.Substring(0, 1), out flag);
                    int.TryParse(value.Substring(1, 1), out badge);
                    break;
                case 3:
                    int.TryParse(value.Substring(0, 1), out flag);
                    int.TryParse(value.Substring(1, 2), out badge);
                    break;
                case 4:
                    int.TryParse(value.Substring(0, 2), out flag);
                    int.TryParse(value.Substring(2, 2), out badge);
                    break;
                default:
                    flag = 1;
                    badge = 1;
                    break;
            }
        }

        /// <summary>
        /// Uses the scale passed in, not the Scale field, and skips any image that is null or not
        /// Simple.
        /// </summary>
        public void UpdateScale(float scale)
        {
            if (Team_B != null && Team_B.type == Image.Type.Simple)
            {
                UGUIImageBinding.SetNativeSize(Team_B, Vector2.one * scale);
            }

            if (Team_F != null && Team_F.type == Image.Type.Simple)
            {
                UGUIImageBinding.SetNativeSize(Team_F, Vector2.one * scale);
            }
        }
    }
}
