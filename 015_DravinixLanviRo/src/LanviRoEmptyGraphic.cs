/*
 * Graphic whose mesh is always emptied, so it draws nothing yet remains a Graphic that UI raycasts
 * can hit.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    [RequireComponent(typeof(CanvasRenderer))]
    internal class LanviRoEmptyGraphic : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
