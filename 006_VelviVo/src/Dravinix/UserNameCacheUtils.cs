/*
 * Caches player aliases by id in a static dictionary. A lookup for an unknown id requests it from
 * "GameLogic:AsyncUserName" and then answers from the cache. Any reply listing more names stores
 * them all, and a later load for the same id overwrites the earlier alias.
 */
namespace Dravinix
{
	using System;
	using System.Collections.Generic;
	
	public static class UserNameCacheUtils
	{
		static Dictionary<int, string> _dictionary = new Dictionary<int, string>();
	
		/// <summary>
		/// Each item must be a dictionary with "id" and "UserAlias". Duplicate ids keep the last
		/// alias.
		/// </summary>
		public static void LoadNames(List<object> list)
		{
			foreach (var item in list)
			{
				var role = item as Dictionary<string, object>;
				int playerId = int.Parse(role["id"].ToString());
				_dictionary[playerId] = role["UserAlias"].ToString();
			}
		}
	
		public static void GetUserName(int playerId, Action<string> cbk)
		{
			// Ids of zero or below return without calling the callback.
			if (playerId <= 0) return;
	
			if (!_dictionary.ContainsKey(playerId))
			{
				// Each cache miss sends its own request, even if another request for the same id
				// is still pending.
				Client.Request("GameLogic:AsyncUserName", new List<int>
				{
					playerId
				}).OnRequestSuccess(reply =>
				{
					object infos;
					if(reply.TryGetValue("infos", out infos))
					{
						LoadNames(infos as List<object>);
					}
					if (cbk != null)
						cbk(_dictionary.ContainsKey(playerId) ? _dictionary[playerId] : "");
				});
			}
			else
			{
				if (cbk != null)
					cbk(_dictionary[playerId]);
			}
		}
	
		/// <summary>
		/// Only fills the cache; nothing is called back when the reply arrives.
		/// </summary>
		public static async void GetPlayerNameListAsync(List<int> playerIds)
		{
			Client.Request("GameLogic:AsyncUserName", new[]
			{
				playerIds
			}).OnRequestSuccess(reply =>
			{
				object infos;
				if(reply.TryGetValue("infos", out infos))
				{
					LoadNames(infos as List<object>);
				}
			});
		}
	}
}
