// Stand-in for Spine's SkeletonAnimator namespace: the parts only import it (no member is used).
namespace SkeletonAnimator { internal static class NamespaceMarker { } }
