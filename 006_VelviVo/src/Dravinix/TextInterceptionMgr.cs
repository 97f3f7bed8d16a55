/*
 * Measures and trims strings for UI text using three hidden Text labels, one per TextTyp, that
 * Init builds under a single object. The single-line InterceptionText overloads set the chosen
 * label's font size and width, and DoInterception then cuts the string to fit and adds an
 * ellipsis. The size methods instead let the label wrap and return the rectangle it needs. The
 * private font field carries the chosen label from the public calls to DoInterception, DoEllipsis
 * and the width and height helpers, so it must be set first. These calls change the shared labels'
 * text, size and spacing.
 */
using CustomUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dravinix
{
    /// <summary>
    /// UI文本截取管理器：（分多行文本框使用）....
    /// </summary>
    public class TextInterceptionMgr : MonoSingleton<TextInterceptionMgr>
    {
        public static void Init(bool dontDestroy = true)
        {
            // A second call returns at once, so the labels are built only once.
            if (Exist()) return;
            var go = new GameObject(nameof(TextInterceptionMgr));
            var tx1 = new GameObject("Normal");
            var label1 = tx1.AddComponent<CustomText>();
            label1.raycastTarget = false;
            label1.font = Loader.FontLoader("BowlbyOneSC-Regular");
            var tx2 = new GameObject("Medium");
            var label2 = tx2.AddComponent<CustomText>();
            label2.raycastTarget = false;
            label2.font = Loader.FontLoader("HelveticaNeueBold");
            var tx3 = new GameObject("LinkText");
            var label3 = tx3.AddComponent<LinkImageText>();
            label3.supportRichText = true;
            label3.raycastTarget = false;
            label3.font = label1.font;
            label3.EmojiSize = 50;
            label3.EmojiOffsetY = -12.5f;
            // Children are parented in Normal, Medium, LinkText order, which is the order
            // Construct's lookups return and the index TextTyp gives.
            label1.transform.SetParent(go.transform, false);
            label2.transform.SetParent(go.transform, false);
            label3.transform.SetParent(go.transform, false);
            go.AddComponent<TextInterceptionMgr>();
            if (dontDestroy) DontDestroyOnLoad(go);
        }
        /// <summary>
        /// Indexed by TextTyp: 0 Normal, 1 Medium, 2 LinkText. rectTf uses the same indices, so a
        /// font value outside 0 to 2 throws.
        /// </summary>
        private Text[] Label;
        /// <summary>
        /// Index of the label in use. The InterceptionText overloads write it, and each helper
        /// reads it when given curFont -1.
        /// </summary>
        private int font;
        private RectTransform[] rectTf;
        protected override void Construct()
        {
            Label = transform.GetComponentsInChildren<Text>();
            rectTf = transform.GetComponentsInChildren<RectTransform>();
        }
        protected override void Release() { }
        /// <summary>
        /// 一行文本截取（按字体个数截取）校验调用
        /// </summary>
        public string InterceptionText(string str, int fontSize = 24, int chineseCharNum = 9, int font = 0)
        {
            this.font = font;
            Label[font].fontSize = fontSize;
            // The box allows fontSize units per character: 9 characters at size 24 give 216 units.
            rectTf[font].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, chineseCharNum * fontSize);
            return DoInterception(str);
        }
        /// <summary>
        /// 一行文本截取（按字体宽度截取）校验调用
        /// </summary>
        public string InterceptionText(string str, float rectWidth, int fontSize = 24, int font = 0)
        {
            this.font = font;
            Label[font].fontSize = fontSize;
            rectTf[font].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectWidth);
            return DoInterception(str);
        }

        /// <summary>
        /// 一行文本截取
        /// </summary>
        public void InterceptionText(Text label)
        {
            // The string is measured against the label's actual rect width and the default
            // Normal font.
            label.text = InterceptionText(label.text, label.rectTransform.rect.size.x, label.fontSize);
        }

        /// <summary>
        /// 多行显示文本的矩形大小（支持按字体个数截取数值）
        /// </summary>
        [InspectorButton]
        public Vector2 GetTextPreferredRectSize(string str, float rectWidth, int fontSize = 24, int font = 0, float lineSpace = 1f)
        {
            // Width is fixed first and the height comes from wrapping at that width; 2 units are
            // added on each axis, so a 300 by 56 rectangle comes back as 302 by 58.
            this.Label[font].lineSpacing = lineSpace;
            this.Label[font].fontSize = fontSize;
            this.Label[font].text = str;
            this.rectTf[font].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectWidth);
            this.rectTf[font].SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, GetPreferredHeight(str, rectWidth, font));
            return this.rectTf[font].rect.size + new Vector2(2, 2);
        }

        /// <summary>
        /// 多行显示文本的矩形大小（支持按字体个数截取数值）--根据单行宽度和最大限制宽度获取矩形大小
        /// </summary>
        [InspectorButton]
        public Vector2 GetTextPreferredRectSize2(string str, float lmitWidth, int fontSize = 24, int font = 0, float lineSpace = 1f)
        {
            this.Label[font].lineSpacing = lineSpace;
            this.Label[font].fontSize = fontSize;
            this.Label[font].text = str;
            //拿到单行宽度
            var width = GetPreferredWidth(str, font);
            //宽度取最小值
            var minWidth = Mathf.Min(lmitWidth, width);
            //根据宽度获取大小
            return GetTextPreferredRectSize(str, minWidth, fontSize, font, lineSpace);
        }

        /// <summary>
        /// 多行显示的超表联系文本显示的矩形大小
        /// </summary>
        [InspectorButton]
        public Vector2 GetLinkTextPreferredRectSize(string str, float rectWidth, int fontSize = 28, float lineSpace = 1)
        {
            // The link label is measured with rectWidth as an upper bound, through
            // GetTextPreferredRectSize2.
            return GetTextPreferredRectSize2(str, rectWidth, fontSize, (int)TextTyp.LinkText, lineSpace);
        }

        ///////外部不关心以下调用///////
        private static readonly string ELLIPSIS = "...";
        /// <summary>
        /// 处理一行显示-字符处理
        /// </summary>
        private string DoInterception(string newValue)
        {
            // Assigning the text first lets NeedsEllipsis read the label's preferredWidth for this
            // string.
            Label[font].text = newValue;
            //判断显示的文本是否需要截取
            if (!NeedsEllipsis(Label[font]))
            {
                return newValue;
            }
            //截取一行显示效果
            string trimmedString = string.Empty;
            // Each step measures the kept text plus the current and next character, so a character
            // is kept only if the one after it still fits. In a 100-wide box at 12 per character,
            // the first overflow comes with seven kept characters (84 + 24 = 108), and those seven
            // go to DoEllipsis.
            for (int i = 0; i < newValue.Length; i++)
            {
                //遍历文本，当前字符赋值
                string p = newValue.Substring(i, 1);
                //当前字符要小于文本最大值，拿到下一个字符
                string p2 = string.Empty;
                if (i + 1 < newValue.Length)
                {
                    p2 = newValue.Substring(i + 1, 1);
                }
                //拿到遍历文本与新增的两个字符的宽度
                float width = GetPreferredWidth(trimmedString + p + p2);
                //判断截取的文本宽度 是否小于显示文本框的大小
                if (IsOverSize(Label[font].rectTransform.rect.size.x, width))
                {
                    //处理尾部截取的最后一个字符，追加《...》
                    trimmedString = DoEllipsis(trimmedString);
                    break;
                }
                //追加当前遍历的一个字符
                trimmedString += p;
            }
            // If no step overflows, every character is kept and no ellipsis is added.
            return trimmedString;
        }

        /// <summary>
        /// 截取过多文本处理：追加《...》
        /// </summary>
        private string DoEllipsis(string newValue)
        {
            //加上省略号后的预期文本宽度
            float width = GetPreferredWidth(newValue + ELLIPSIS);
            //获取当前文本框的宽度
            float stringWidth = Label[font].rectTransform.rect.size.x;
            // Characters come off the end until the text plus the ellipsis fits. Continuing the
            // example with the ellipsis 36 wide, 84 + 36 and 72 + 36 are too wide, and 60 + 36 =
            // 96 fits, leaving five characters.
            bool needsEllipsis = newValue.Length > 0 && IsOverSize(stringWidth, width);
            while (needsEllipsis)
            {
                newValue = newValue.Remove(newValue.Length - 1);
                width = GetPreferredWidth(newValue + ELLIPSIS);
                needsEllipsis = newValue.Length > 0 && IsOverSize(stringWidth, width);
            }
            // An empty string still gets the ellipsis, even when the ellipsis alone is wider than
            // the box.
            return newValue + ELLIPSIS;
        }

        /// <summary>
        /// 检查是否需要截取
        /// </summary>
        private bool NeedsEllipsis(Text text)
        {
            return IsOverSize(text.rectTransform.rect.size.x, text.preferredWidth);
        }
        /// <summary>
        /// 截取的文本宽度 是否小于显示文本框的大小
        /// </summary>
        private bool IsOverSize(float textBoxWidth, float preferredWidth)
        {
            // The test is strictly less than, so text exactly as wide as the box counts as
            // fitting.
            return textBoxWidth < preferredWidth;
        }

        /// <summary>
        /// 计算单行文本的宽度
        /// </summary>
        /// <param name="str">文本</param>
        /// <param name="curFont">指定字体 应对多行显示-带有点击链接UI</param>
        private float GetPreferredWidth(string str, int curFont = -1)
        {
            var f = curFont == -1 ? font : curFont;
            //修复更新
            var pixelsPerUnit = ScreenHelper.Exist() && ScreenHelper.Inst.RootCanvas != null ? ScreenHelper.Inst.RootCanvas.scaleFactor : Label[f].pixelsPerUnit;
            var setttings = Label[f].GetGenerationSettings(Vector2.zero);
            //特殊处理(动态UI)
            if (Label[f] is LinkImageText)
            {
                // The link label measures itself, so its text is replaced with str before asking.
                Label[f].text = str;
                return (Label[f] as LinkImageText).GetPreferredWidthWithoutCanvas(pixelsPerUnit);
            }
            setttings.scaleFactor = pixelsPerUnit;
            // The generator measures in pixels at that scale, and dividing returns layout units:
            // 240 pixels at scale 2 give 120.
            return Label[f].cachedTextGeneratorForLayout.GetPreferredWidth(str, setttings) / pixelsPerUnit;
        }

        /// <summary>
        /// 计算文本高度
        /// </summary>
        /// <param name="str">文本</param>
        /// <param name="width">限制文本的宽度</param>
        /// <param name="curFont">指定字体 应对多行显示-带有点击链接UI</param>
        private float GetPreferredHeight(string str, float width, int curFont = -1)
        {
            var f = curFont == -1 ? font : curFont;
            //修复更新
            var pixelsPerUnit = ScreenHelper.Exist() && ScreenHelper.Inst.RootCanvas != null ? ScreenHelper.Inst.RootCanvas.scaleFactor : Label[f].pixelsPerUnit;
            //特殊处理(动态UI)
            if (Label[f] is LinkImageText)
                return (Label[f] as LinkImageText).GetPreferredHeightOnWidthWithoutCanvas(width, pixelsPerUnit);
            var setttings = Label[f].GetGenerationSettings(new Vector2(width, 0.0F));
            setttings.scaleFactor = pixelsPerUnit;
            return Label[f].cachedTextGeneratorForLayout.GetPreferredHeight(str, setttings) / pixelsPerUnit;
        }

        public enum TextTyp
        {
            /// <summary>
            /// 三角面数小的字体
            /// </summary>
            Normal = 0,
            /// <summary>
            /// 三角面数大的字体（可加粗的字体如：井字粗黑体，三角面数小的不能加粗没效果）
            /// </summary>
            Medium = 1,
            /// <summary>
            /// 添加链接的字体UI
            /// </summary>
            LinkText = 2,
        }
    }
}
