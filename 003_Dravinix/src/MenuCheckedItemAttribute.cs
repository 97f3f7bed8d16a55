using System;

namespace Dravinix
{
	/// <summary>
	/// 用于标记Menu中显示为勾选状态的item
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	internal sealed class MenuCheckedItemAttribute : Attribute
	{
		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="menuItemName">菜单显示的文字</param>
		public MenuCheckedItemAttribute(string menuItemName)
		{
			// Only the display text is required; the other settings are named properties.
			MenuItemName = menuItemName;
		}

		/// <summary>
		/// 菜单显示的文字
		/// </summary>
		public string MenuItemName { get; private set; }

		/// <summary>
		/// 默认是否被勾选
		/// </summary>
		public bool DefaultVal { get; set; }
		
		/// <summary>
		/// 可选字段
		/// 指定优先级，数值越高的会优先检测
		/// 可以解决各个配置字段可能相互冲突问题
		/// </summary>
		public int Priority { get; set; }

		/// <summary>
		/// 用于将配置值持久化保存到磁盘的KEY
		/// 若为空，则配置不会被持久化保存
		/// </summary>
		public string PersistKey { get; set; }
	}
}
