/*
 * A serializable avatar record. ToString writes a JSON-like text of id, type, ord, price and
 * requireVip with unquoted values, and leaves out the remaining fields.
 */
using System;

namespace Dravinix
{
	// 对象数据类 - AvatarInfo
	[Serializable]
	public class AvatarInfo 
	{
		public string id;
		public AvatarType type;
		public int ord;
		public ResCost price;
		public bool requireVip;
		public bool isTimeLimited;
		public string tag;
		public DateTime startTime;
		public string region;

		public override string ToString()
		{
			return "{" + "\"id\":" + id + "," + "\"type\":" + type + "," + "\"ord\":" + ord + "," + "\"price\":" + price + "," + "\"requireVip\":" + requireVip + "}";
		}
	}

}
