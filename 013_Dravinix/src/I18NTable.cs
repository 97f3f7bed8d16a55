// The game's own I18N namespace that I18N.cs and LanguageMgr import without using a type from it (kept present here).
namespace I18NTable { internal static class NamespaceMarker { } }
