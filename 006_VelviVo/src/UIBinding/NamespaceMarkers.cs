// The game's UI binding framework: namespaces the parts import without using a type from them (kept present here).
namespace UIBinding.UGUIExtend { internal static class NamespaceMarker { } }
namespace UIBinding.Mapper { internal static class NamespaceMarker { } }
namespace DoNotChange { internal static class NamespaceMarker { } }
