/*
 * Shows a red-point marker as a child, driven by a text value. Empty text hides it, and
 * non-integer text or an integer above 0 shows it. The marker comes from Template or, when that is
 * empty, from UIMark.UGUIMark.GetMarkGo for the chosen type and status. It is instantiated once at
 * the anchored corner, and after that it is only shown or hidden. The text is also written into
 * the marker's Text child.
 */
using UnityEngine;
using UnityEngine.UI;
using UIBinding;

/// <summary>
/// 使用举例
///     创建Type.Text的文本绑定
///     并且定义Path属性 例如：ModelView.Stock.Property 填写为Stock
///     若属性值无法转换为int或值大于0，则创建预制件，否则隐藏。(可配置预制件，添加额外修饰项)
/// </summary>
namespace UIBindingExtend
{
    public class RedPointCreatorBinding : TextBinding
    {
        [Header("设定MarkTyp与MarkStatus后Template可不填[MarkType.Custom 除外]")]
        public GameObject Template;
        public UIMark.MarkType markTyp = UIMark.MarkType.PointNum;
        public UIMark.MarkStatus markStatus = UIMark.MarkStatus.Default;
        public TextAnchor AnchorType = TextAnchor.UpperRight;
        /// <summary>
        /// Offset from the anchor corner: with the default, the marker sits 32 units left of and 13
        /// units below the top-right corner.
        /// </summary>
        public Vector2 AnchorOffset = new Vector2(-32, -13f);
        public Vector3 ScaleOffset = Vector3.one;
        
        private GameObject Entity;
        private Text Label;

        protected override void ApplyNewValue(string newValue)
        {
            //若当前条件为自定义预制件但无设置预制件则跳出。
            if (Template == null && markTyp == UIMark.MarkType.Custom) return;
            // 根据状态刷新预制件
            ActiveRedPoint(GetState(newValue));
            // 根据刷新预制件内文本
            if (Label != null)
            {
                // Written even while the marker is hidden, so it shows the current text when shown
                // again.
                Label.text = newValue;
            }
        }

        private bool GetState(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            var intVal = 0;
            var convertSuccess = int.TryParse(val, out intVal);
            // "3" gives true, "0" and "-1" give false, "new" gives true because parsing fails, and
            // "" returns false earlier.
            var result = !convertSuccess || intVal > 0;
            return result;
        }

        /// <summary>
        /// 创建或者显隐红点
        /// </summary>
        /// <param name="active"></param>
        private void ActiveRedPoint(bool active)
        {
            if (active)
            {
                if (Entity == null)
                {
                    // The fetched prefab is stored in Template, so later changes to markTyp or
                    // markStatus do not select a different prefab.
                    Template = Template==null?UIMark.UGUIMark.GetMarkGo(markTyp,markStatus):Template;
                    Entity = GameObject.Instantiate(Template, this.transform);
                    Entity.transform.localRotation = Quaternion.identity;
                    Entity.transform.localScale = ScaleOffset;
                    Entity.transform.SetAsLastSibling();

                    RectTransform rt = Entity.GetComponent<RectTransform>();
                    // Text.GetTextAnchorPivot turns the anchor into a normalized point, for
                    // example UpperRight into (1,1), which both anchors are set to.
                    rt.anchorMin = rt.anchorMax = Text.GetTextAnchorPivot(AnchorType);
                    rt.anchoredPosition = AnchorOffset;
                    // Null when the marker has no Text child; the value is then not written.
                    Label = Entity.GetComponentInChildren<Text>();
                }
                else
                {
                    Entity.SetActive(true);
                }
            }
            else
            {
                if (Entity != null)
                {
                    Entity.SetActive(false);
                }
            }
        }
    }
}
