// Stand-in for the ChartAndGameTools namespace: the parts only import it (no member is used).
namespace ChartAndGameTools { internal static class NamespaceMarker { } }
