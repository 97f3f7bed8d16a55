namespace Dravinix
{
	/// <summary>
	/// 科技Etc数据, ([tech, tPos, icon, name])
	/// </summary>
	[System.Serializable]
	public class TechEtc
	{
		/// <summary>
		/// 科技位
		/// </summary>
		public int TechPos;

		/// <summary>
		/// 科技图标
		/// </summary>
		public string TechIcon;

		/// <summary>
		/// 科技名称
		/// </summary>
		public string TechName;

		///重写ToString方法
		public override string ToString()
		{
			// This is only a debug string, and nothing else depends on its format.
			return string.Format("[TechEtc: techPos={0}, techIcon={1}, techName={2}]", TechPos, TechIcon, TechName);
		}
	}
}
