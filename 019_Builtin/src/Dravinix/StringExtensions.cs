// The game's string helpers, written from their callers: the extension form of string.IsNullOrWhiteSpace.
namespace Dravinix
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);
    }
}
