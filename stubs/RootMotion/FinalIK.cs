// Stand-in for RootMotion's FinalIK namespace: the parts only import it (no member is used).
namespace RootMotion.FinalIK { internal static class NamespaceMarker { } }
