// The game's own value conversion for player data read from the game server (JSON values to a property's type).
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dravinix
{
    public partial class DataUtil
    {
        public static object ConvertToType(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            // null gives 0 for a plain int and null for int? or any reference type.
            if (value == null) return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            // JSON.NET tokens are converted by the library itself.
            if (value is JToken token) return token.ToObject(type);
            if (target.IsEnum)
                return value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            // Last resort: a round trip through JSON text, e.g. a dictionary into a class.
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(value), type);
        }
    }
}
