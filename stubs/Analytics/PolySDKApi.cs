// Stand-in for the PolySDK API namespace: the parts only import it (no member is used).
namespace PolySDKApi { internal static class NamespaceMarker { } }
