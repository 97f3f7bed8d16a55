// Stand-in for TextMeshPro: the parts only import the TMPro and UnityEngine.TextCore namespaces (the pages' nodes are named TextMeshProUGUI).
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; }
    }
}

namespace UnityEngine.TextCore
{
    public struct FaceInfo
    {
    }
}
