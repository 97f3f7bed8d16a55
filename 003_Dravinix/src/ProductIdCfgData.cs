// The game's own store product id table, written from its callers. File "productId":
// { "<IAP primary key>": "<store product id>", ... }
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class ProductIdCfgData : TextCfgData
    {
        private readonly Dictionary<string, string> _productIds = new Dictionary<string, string>();

        public override string ConfigFileName => "productId";

        /// <summary>Every configured store product id, once each.</summary>
        public IEnumerable<string> AllProductIds => _productIds.Values.Where(id => !string.IsNullOrEmpty(id)).Distinct();

        protected override void Load(string txt)
        {
            _productIds.Clear();
            var data = string.IsNullOrEmpty(txt) ? null : Json.Deserialize(txt) as Dictionary<string, object>;
            if (data == null) return;
            foreach (var kv in data) _productIds[kv.Key] = kv.Value?.ToString() ?? string.Empty;
        }

        /// <summary>The store product id of an IAP primary key; empty when it is not sold for money.</summary>
        public string FindProductID(string primaryKey)
        {
            if (primaryKey != null && _productIds.TryGetValue(primaryKey, out var productId)) return productId;
            return string.Empty;
        }
    }
}
