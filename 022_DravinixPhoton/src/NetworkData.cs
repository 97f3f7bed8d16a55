/*
 * Describes network records whose properties are counted selectively. A flag field of one, two or
 * four bytes holds one bit per property, and bit i stands for the i-th property in the
 * Order-sorted array from GetPropertyInfos. SetCheck marks a property, ClearFlag and SetFullFlag
 * empty or fill the flag, HasData reports set bits, and GetSize adds the flag's own length to the
 * sizes of the flagged properties. The Byte, Short and Int subclasses, plain or built on
 * NetworkData<TKey, TValue>, differ only in flag type and width. The property array passed to
 * GetSize must be the same sorted array whose positions decided the bits.
 */
namespace Dravinix.Photon
{
	using System;
	using System.Linq;
	using System.Reflection;
	using UnityEngine;


	public abstract class NetworkData
	{
		/// <summary>
		/// Only writable public instance properties that carry NDataOrderAttribute are kept.
		/// OrderBy is stable, so properties with equal Order stay in the order reflection returned
		/// them.
		/// </summary>
		protected static PropertyInfo[] GetPropertyInfos(Type type)
		{
			return type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => p.CanWrite && Attribute.IsDefined(p, typeof(NDataOrderAttribute)))
				.OrderBy(p => ((NDataOrderAttribute)p.GetCustomAttributes(typeof(NDataOrderAttribute), true).FirstOrDefault()).Order)
				.ToArray();
		}

		private const int LengthOfShortFlag = 2;
		private const int LengthOfIntFlag = 4;


		/// <summary>
		/// Each type has a fixed byte count: Vector3 is three 4-byte floats, an enum counts as 1,
		/// and a byte[] counts 4. Any other array adds 0, and any other type throws.
		/// </summary>
		public static int GetPropertySize(PropertyInfo propertyInfo)
		{
			int size = 0;
			Type propertyType = propertyInfo.PropertyType;
			if (propertyType == typeof(Vector3))
			{
				size += 12;
			}
			else if (propertyType == typeof(Single))
			{
				size += 4;
			}
			else if (propertyType == typeof(Int32))
			{
				size += 4;
			}
			else if (propertyType == typeof(Int16))
			{
				size += 2;
			}
			else if (propertyType == typeof(Byte))
			{
				size += 1;
			}
			else if (propertyType.IsEnum)
			{
				size += 1;
			}
			else if (propertyType.IsArray)
			{
				if (propertyType == typeof(Byte[]))
				{
					size += 4;
				}
			}
			else
			{
				throw new Exception(string.Format("type:{0} Not Support ", propertyType));
			}
			return size;
		}

		// ---------------
		// (Short, Short)
		// ---------------
		public static int GetSize<TKey, TValue> (ShortNetworkData<TKey, TValue> networkData, PropertyInfo[] propertyInfos)
		{
			// The count starts from the 2-byte flag and adds each property whose bit is set; bits
			// at or past propertyInfos.Length are never read. Example: properties [Vector3, float,
			// byte] with bits 0 and 2 set give 2 + 12 + 1 = 15.
			int size = LengthOfShortFlag;
			for (int i = 0; i < propertyInfos.Length; i++) {
				// Math.Pow returns a double, which is cast to the flag enum to get bit i; for
				// example, i = 3 gives 8.
				ShortNDataObjectFlag bit = (ShortNDataObjectFlag)Math.Pow(2, i);
				if ((networkData.Flag & bit) != 0) {
					size += NetworkData.GetPropertySize (propertyInfos[i]);
				}
			}
			return size;
		}

		// ---------------
		// (Short, None)
		// ---------------
		public static int GetSize (ShortNetworkData networkData, PropertyInfo[] propertyInfos)
		{
			// Same count as the generic two-byte overload, for records without key and value
			// types.
			int size = LengthOfShortFlag;
			for (int i = 0; i < propertyInfos.Length; i++) {
				ShortNDataObjectFlag bit = (ShortNDataObjectFlag)Math.Pow(2, i);
				if ((networkData.Flag & bit) != 0) {
					size += NetworkData.GetPropertySize (propertyInfos[i]);
				}
			}
			return size;
		}

		// ---------------
		// (Int, Short)
		// ---------------
		public static int GetSize<TKey, TValue> (IntNetworkData<TKey, TValue> networkData, PropertyInfo[] propertyInfos)
		{
			// The flag here is four bytes. With the properties above and bits 0 and 1 set, the
			// result is 4 + 12 + 4 = 20.
			int size = LengthOfIntFlag;
			for (int i = 0; i < propertyInfos.Length; i++) {
				IntNDataObjectFlag bit = (IntNDataObjectFlag)Math.Pow(2,i);
				if ((networkData.Flag & bit) != 0) {
					size += NetworkData.GetPropertySize (propertyInfos[i]);
				}
			}
			return size;
		}

		// ---------------
		// (Int, None)
		// ---------------
		public static int GetSize (IntNetworkData networkData, PropertyInfo[] propertyInfos)
		{
			int size = LengthOfIntFlag;
			for (int i = 0; i < propertyInfos.Length; i++) {
				IntNDataObjectFlag bit = (IntNDataObjectFlag)Math.Pow(2, i);
				if ((networkData.Flag & bit) != 0) {
					size += NetworkData.GetPropertySize (propertyInfos[i]);
				}
			}
			return size;
		}


		// ---------------
		// (Byte, Byte)
		// ---------------
		public static int GetSize<TKey, TValue> (ByteNetworkData<TKey, TValue> networkData, PropertyInfo[] propertyInfos)
		{
			// The flag here is a single byte with eight bits. The same properties with all three
			// bits set give 1 + 12 + 4 + 1 = 18.
			int size = 1; // flag
			for (int j = 0; j < propertyInfos.Length; j++) {
				ByteNDataObjectFlag bit = (ByteNDataObjectFlag)Math.Pow(2, j);
				if ((networkData.Flag & bit) != 0) {
					size += NetworkData.GetPropertySize (propertyInfos[j]);
				}
			}
			return size;
		}

		// ---------------
		// (Byte, None)
		// ---------------
		public static int GetSize (ByteNetworkData networkData, PropertyInfo[] propertyInfos)
		{
			int size = 1;// flag
			for (int j = 0; j < propertyInfos.Length; j++) {
				ByteNDataObjectFlag bit = (ByteNDataObjectFlag)Math.Pow(2, j);
				if ((networkData.Flag & bit) != 0) {
					size += NetworkData.GetPropertySize (propertyInfos[j]);
				}
			}
			return size;
		}

		abstract public object GetVal(int i);
		abstract public bool HasData();
		abstract public void ClearFlag();
		abstract public void SetFullFlag();
		abstract public bool HasData(int i);

		// (Short, Short)
		protected static void SetCheck<TKey, TValue> (ShortNetworkData<TKey, TValue> networkData, int order)
		{
			// order is the bit index, meaning the property's position in the sorted array rather
			// than its raw Order value. OR-ing keeps earlier marks, so marking the same property
			// twice changes nothing.
			networkData.Flag |= (ShortNDataObjectFlag)Math.Pow (2, order);
		}
		// (Byte, Byte)
		protected static void SetCheck<TKey, TValue> (ByteNetworkData<TKey, TValue> networkData, int order)
		{
			networkData.Flag |= (ByteNDataObjectFlag)Math.Pow (2, order);
		}
		// (Int, Short)
		protected static void SetCheck<TKey, TValue> (IntNetworkData<TKey, TValue> networkData, int order)
		{
			networkData.Flag |= (IntNDataObjectFlag)Math.Pow (2, order);
		}

		// (Short, None)
		protected static void SetCheck (ShortNetworkData networkData, int order)
		{
			// The non-generic overloads repeat the generic ones, so both record families share one
			// bit layout.
			networkData.Flag |= (ShortNDataObjectFlag)Math.Pow (2, order);
		}
		// (Byte, None)
		protected static void SetCheck (ByteNetworkData networkData, int order)
		{
			networkData.Flag |= (ByteNDataObjectFlag)Math.Pow (2, order);
		}
		// (Int, None)
		protected static void SetCheck (IntNetworkData networkData, int order)
		{
			networkData.Flag |= (IntNDataObjectFlag)Math.Pow (2, order);
		}

	}

	/// <summary>
	/// Two-byte flag variant. SetFullFlag sets bits 0..15, after which GetSize counts every
	/// property in the array.
	/// </summary>
	public abstract class ShortNetworkData : NetworkData
	{
		public ShortNDataObjectFlag Flag;

		public override void ClearFlag()
		{
			Flag = ShortNDataObjectFlag.None;
		}

		public override void SetFullFlag()
		{
			for (int i = 0; i < 16; i++) {
				this.Flag |= (ShortNDataObjectFlag)Math.Pow (2, i);
			}
		}
		public override bool HasData()
		{
			// Returns true as soon as any bit is set; the flag is compared against zero as a
			// ushort.
			return (ushort)Flag != ushort.MinValue;
		}

		public override bool HasData(int i)
		{
			var bit = (ShortNDataObjectFlag)Math.Pow (2, i);
			return (this.Flag & bit) != 0;
		}
	}

	/// <summary>
	/// Four-byte counterpart, whose SetFullFlag fills bits 0..31.
	/// </summary>
	public abstract class IntNetworkData : NetworkData
	{
		public IntNDataObjectFlag Flag;

		public override void ClearFlag()
		{
			Flag = IntNDataObjectFlag.None;
		}

		public override void SetFullFlag()
		{
			for (int i = 0; i < 32; i++) {
				this.Flag |= (IntNDataObjectFlag)Math.Pow (2, i);
			}
		}
		public override bool HasData()
		{
			return (uint)Flag != uint.MinValue;
		}

		public override bool HasData(int i)
		{
			var bit = (IntNDataObjectFlag)Math.Pow (2, i);
			return (this.Flag & bit) != 0;
		}
	}

	/// <summary>
	/// One-byte counterpart, whose SetFullFlag fills bits 0..7.
	/// </summary>
	public abstract class ByteNetworkData : NetworkData
	{
		public ByteNDataObjectFlag Flag;

		public override void ClearFlag()
		{
			Flag = ByteNDataObjectFlag.None;
		}
		public override bool HasData()
		{
			return (byte)Flag != byte.MinValue;
		}

		public override void SetFullFlag()
		{
			for (int i = 0; i < 8; i++) {
				this.Flag |= (ByteNDataObjectFlag)Math.Pow (2, i);
			}
		}


		/// <summary>
		/// Tests the same bit that SetCheck sets for index i; for example, i = 2 checks the value
		/// 4.
		/// </summary>
		public override bool HasData(int i)
		{
			var bit = (ByteNDataObjectFlag)Math.Pow (2, i);
			return (this.Flag & bit) != 0;
		}
	}

	/// <summary>
	/// The generic variants repeat the same flag logic on top of NetworkData&lt;TKey, TValue&gt;,
	/// matching the generic GetSize and SetCheck overloads.
	/// </summary>
	public abstract class IntNetworkData<TKey, TValue> : NetworkData<TKey, TValue>
	{
		public IntNDataObjectFlag Flag;

		public override void ClearFlag()
		{
			Flag = IntNDataObjectFlag.None;
		}

		public override void SetFullFlag()
		{
			for (int i = 0; i < 32; i++) {
				this.Flag |= (IntNDataObjectFlag)Math.Pow (2, i);
			}
		}
		public override bool HasData()
		{
			return (uint)Flag != uint.MinValue;
		}

		public override bool HasData(int i)
		{
			var bit = (IntNDataObjectFlag)Math.Pow (2, i);
			return (this.Flag & bit) != 0;
		}
	}

	/// <summary>
	/// Two-byte generic variant; ClearFlag resets to None and HasData() is true when any of the 16
	/// bits is set.
	/// </summary>
	public abstract class ShortNetworkData<TKey, TValue> : NetworkData<TKey, TValue>
	{
		public ShortNDataObjectFlag Flag;

		public override void ClearFlag()
		{
			Flag = ShortNDataObjectFlag.None;
		}

		public override void SetFullFlag()
		{
			for (int i = 0; i < 16; i++) {
				this.Flag |= (ShortNDataObjectFlag)Math.Pow (2, i);
			}
		}
		public override bool HasData()
		{
			return (ushort)Flag != ushort.MinValue;
		}

		public override bool HasData(int i)
		{
			var bit = (ShortNDataObjectFlag)Math.Pow (2, i);
			return (this.Flag & bit) != 0;
		}
	}

	/// <summary>
	/// One-byte generic variant; SetFullFlag sets bits 0..7, and HasData(i) checks bit i as in the
	/// plain byte variant.
	/// </summary>
	public abstract class ByteNetworkData<TKey, TValue> : NetworkData<TKey, TValue>
	{
		public ByteNDataObjectFlag Flag;

		public override void ClearFlag()
		{
			Flag = ByteNDataObjectFlag.None;
		}
		public override bool HasData()
		{
			return (byte)Flag != byte.MinValue;
		}

		public override void SetFullFlag()
		{
			for (int i = 0; i < 8; i++) {
				this.Flag |= (ByteNDataObjectFlag)Math.Pow (2, i);
			}
		}


		public override bool HasData(int i)
		{
			var bit = (ByteNDataObjectFlag)Math.Pow (2, i);
			return (this.Flag & bit) != 0;
		}
	}


}
