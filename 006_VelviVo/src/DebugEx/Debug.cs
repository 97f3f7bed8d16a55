// Named by "using Debug = DebugEx.Debug;" in two controllers that then log nothing through it.
namespace DebugEx
{
    public static class Debug
    {
    }
}
