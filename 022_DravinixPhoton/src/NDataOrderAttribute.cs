/*
 * Marks a property for network data; GetPropertyInfos sorts by its Order, which fixes the
 * property's flag bit.
 */
namespace Dravinix.Photon
{
	using System;

	[AttributeUsage(AttributeTargets.Property)]
	public class NDataOrderAttribute : Attribute
	{
		public int Order = 0;

		public NDataOrderAttribute(int order) {
			Order = order;
		}
	}

}
