// The game's UI framework: the parts import UGUIFrameWork and UGUIFrameWork.UIData but use no type from them; this keeps the namespaces present.
namespace UGUIFrameWork
{
    internal static class NamespaceMarker { }
}

namespace UGUIFrameWork.UIData
{
    internal static class NamespaceMarker { }
}
