// Stand-in for FancyScrollView's namespaces: the parts only import them (no member is used).
namespace FancyScrollView { internal static class NamespaceMarker { } }
namespace FancyScrollView.Example04 { internal static class NamespaceMarker { } }
