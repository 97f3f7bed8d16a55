namespace Dravinix
{
	/// <summary>
	/// RPC调用的返回状态码
	/// </summary>
	public static class RPCCode
	{
		// 返回值 名称 说明
		public const int SuccessCode = 0;   // SUCCESS
		// 规范保留的错误码（可能会用到的）
		public const int JsonParseError = -1;   // JSON Parse Error
		/// <summary>
		/// These codes sit near the reserved JSON-RPC range but several meanings differ, so match
		/// them by constant, not by number.
		/// </summary>
		public const int InvalidRequestCode = -32600;   // Invalid Request
		public const int NoRPCVersionCode = -32601;   // No jsonrpc
		public const int IncompatibleRPCVersionCode = -32602;   // Incompatible rpc version
		public const int NoIdCode = -32603;   // No id
		public const int NoMethodCode = -32604;   // No method
		public const int InvalidModelStringCode = -32606;   // The model string is invalid
		public const int NoSuchModelCode = -32607;   // No such model
		public const int MethodNotFoundCode = -32608;   // Method not found
		public const int ArgumentDismatchCode = -32609;   // Argument dosen't match
		public const int CannotParseJsonCode = -32700;   // Cannot parse json
	}
}
