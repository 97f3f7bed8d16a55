// The game's own keyed network data: the values of a NetworkData held by key (own code written from its users).
using System.Collections.Generic;

namespace Dravinix.Photon
{
	public abstract class NetworkData<TKey, TValue> : NetworkData
	{
		public readonly Dictionary<TKey, TValue> Parameters = new Dictionary<TKey, TValue>();
	}
}
