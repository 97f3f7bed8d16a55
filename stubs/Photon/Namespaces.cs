// Namespaces the parts import without using a type from them (Photon.Pun.UtilityScripts and the game's lost Photon.Modules, Photon.WatchFight).
namespace Photon.Pun.UtilityScripts { internal static class NamespaceMarker { } }
namespace Photon.Modules { internal static class NamespaceMarker { } }
namespace Photon.WatchFight { internal static class NamespaceMarker { } }
