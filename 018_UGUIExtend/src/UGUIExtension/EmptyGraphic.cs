/*
 * A Graphic whose mesh is always cleared, so it draws nothing but can still be a raycast target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtension
{
    /// <summary>
    /// 主UI挂在空的graphic会吃掉射线检测
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public class EmptyGraphic : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
