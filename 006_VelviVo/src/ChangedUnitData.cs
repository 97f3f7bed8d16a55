/*
 * Stores unit stats in the byte-keyed Parameters dictionary inherited from ByteNetworkData.
 * Sequence and HashCode read and write their keys directly. The five ordered stats write a new
 * value, and mark their slot with SetCheck, only if the value changed or HasData already reports
 * the slot. The static constructor caches the reflected properties once. GetVal and ToString index
 * that array, and ToString pairs bit i of Flag with PropertyInfos[i], printing only the marked
 * entries.
 */
using System;
using System.Reflection;
using System.Text;
using Dravinix;
using Dravinix.Photon;

public class ChangedUnitData : ByteNetworkData<byte, object>
{
    public static readonly PropertyInfo[] PropertyInfos;

    public short Sequence { get { return  Parameters.Get<short>((byte)157); } set { Parameters[(byte)157] = value; } }
    public byte HashCode { get { return Parameters.Get<byte>((byte)186); } set { Parameters[(byte)186] = value; } }

    /// <summary>
    /// HP compares floats with a 0.001 tolerance: setting 100 to 100.0005 writes nothing and leaves
    /// slot 0 unmarked, while 100 to 99 writes the value and marks slot 0.
    /// </summary>
    [NDataOrder(0)] public float HP { get { return Parameters.Get<float>((byte)103); } set { if (HasData((byte)0) || Math.Abs(HP - value) > 0.001f) { Parameters[(byte)103] = value; SetCheck(this, (byte)0); } } }
    /// <summary>
    /// The byte and int stats on this line and the next three use exact inequality, with the same
    /// HasData or change test, on slots 1 to 4.
    /// </summary>
    [NDataOrder(1)] public byte LifeCount { get { return Parameters.Get<byte>((byte)121); } set { if (HasData((byte)1) || LifeCount != value) { Parameters[(byte)121] = value; SetCheck(this, (byte)1); } } }
    [NDataOrder(2)] public byte DieCount { get { return Parameters.Get<byte>((byte)129); } set { if (HasData((byte)2) || DieCount != value) { Parameters[(byte)129] = value; SetCheck(this, (byte)2); } } }
    [NDataOrder(3)] public byte KillCount { get { return Parameters.Get<byte>((byte)128); } set { if (HasData((byte)3) || KillCount != value) { Parameters[(byte)128] = value; SetCheck(this, (byte)3); } } }
    [NDataOrder(4)] public int Score { get { return Parameters.Get<int>((byte)130); } set { if (HasData((byte)4) || Score != value) { Parameters[(byte)130] = value; SetCheck(this, (byte)4); } } }

    static ChangedUnitData()
    {
        // Runs once before the type is first used, so every instance shares one reflection lookup
        // instead of repeating it.
        PropertyInfos = NetworkData.GetPropertyInfos(typeof(ChangedUnitData));
    }

    #region override

    public override object GetVal(int i)
    {
        // Reads property i through reflection, boxing value types into object.
        return PropertyInfos[i].GetValue(this);
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("HashCode:{0},Sequence:{1}\n", HashCode, Sequence);
        for (int i = 0; i < PropertyInfos.Length; i++)
        {
            // Math.Pow(2, i) gives the flag bit for index i; for example i = 3 tests the value 8.
            if ((Flag & (ByteNDataObjectFlag)Math.Pow(2, i)) != 0)
            {
                // The null-conditional call turns a null property value into an empty entry
                // instead of throwing.
                builder.Append(PropertyInfos[i].Name + ":" + PropertyInfos[i].GetValue(this)?.ToString());
                builder.Append("\n");
            }
        }
        return builder.ToString();
    }

    #endregion
}
