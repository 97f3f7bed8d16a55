// The game's own config namespaces that parts import without using a type from them (kept present here).
namespace Dravinix.CfgData { internal static class NamespaceMarker { } }
namespace Dravinix.ICFG { internal static class NamespaceMarker { } }
namespace Dravinix.Config { internal static class NamespaceMarker { } }
namespace DravinixCfgData { internal static class NamespaceMarker { } }
namespace cfgdata { internal static class NamespaceMarker { } }
namespace Config { internal static class NamespaceMarker { } }
namespace Configs.CS { internal static class NamespaceMarker { } }
