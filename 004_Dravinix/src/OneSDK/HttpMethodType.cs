namespace Dravinix.OneSDK
{
	/// <summary>
	/// Http请求方式
	/// </summary>
	public enum HttpMethodType
	{
		/// <summary>
		/// Post is 1 by implicit numbering, so inserting a member would shift every later value.
		/// </summary>
		Get = 0,
		Post,
		Put,
		Delete,
	}
}
