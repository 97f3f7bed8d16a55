// The game's own hand-over store: values one page or scene leaves for the next (Put, then Pop once).
using System.Collections.Generic;

namespace Dravinix
{
    public class TempData : MonoSingletonAC<TempData>
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        protected override void Construct() { DontDestroyOnLoad(gameObject); }

        protected override void Release() { _values.Clear(); }

        public void Put(string key, object value) { _values[key] = value; }

        public object Pop(string key)
        {
            if (!_values.TryGetValue(key, out var value)) return null;
            _values.Remove(key);
            return value;
        }

        public static void Clear()
        {
            if (Exist()) Inst._values.Clear();
        }
    }
}
