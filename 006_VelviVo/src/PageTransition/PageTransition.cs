// The game's own namespace that playerBriefInfo.cs imports without using a type from it (kept present here).
namespace PageTransition { internal static class NamespaceMarker { } }
