// Stand-in for DarkTonic's MasterAudio namespace: the parts only import it (no member is used).
namespace DarkTonic.MasterAudio { internal static class NamespaceMarker { } }
