// The game's UI binding framework: the parts import namespace UGUIBinding but use no type from it; this keeps the namespace present.
namespace UGUIBinding
{
    internal static class NamespaceMarker { }
}
