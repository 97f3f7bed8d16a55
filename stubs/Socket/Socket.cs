// Stand-in for the outside "Socket" namespace: the parts only import it (no member is used).
namespace Socket { internal static class NamespaceMarker { } }
