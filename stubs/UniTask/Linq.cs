// Replacement for UniTask: the Cysharp.Threading.Tasks.Linq namespace, which a part imports but uses nothing from.
namespace Cysharp.Threading.Tasks.Linq
{
    internal static class UniTaskAsyncEnumerable { }
}
