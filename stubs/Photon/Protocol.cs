// Replacement for Photon's wire serializer: own binary format; registered custom types go through their PhotonPeer.RegisterType methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    public static class Protocol
    {
        static readonly HashSet<string> s_Shown = new HashSet<string>();
        const byte TNull = 0, TByte = 1, TBool = 2, TShort = 3, TInt = 4, TLong = 5, TFloat = 6, TDouble = 7, TString = 8,
            TByteArr = 9, TIntArr = 10, TArray = 11, THashtable = 12, TDict = 13, TCustom = 14, TRef = 15, TObject = 16;

        /// <summary>Serializes a Photon-supported value; throws for types Photon cannot send.</summary>
        public static byte[] Serialize(object obj)
        {
            StreamBuffer sb = new StreamBuffer(64);
            new Writer(sb, null).Value(obj);
            return sb.ToArray();
        }

        public static object Deserialize(byte[] serializedData)
        {
            return new Reader(new StreamBuffer(serializedData), null).Value();
        }

        /// <summary>
        /// What a receiver gets for a sent value: a copy made through the serializer (custom types through their
        /// registered methods). Values Photon could not send are handed over as they are, because sender and
        /// receiver share the process.
        /// </summary>
        internal static object RoundTrip(object obj, string op = "an operation")
        {
            if (obj == null) return null;
            try
            {
                List<object> refs = new List<object>();
                StreamBuffer sb = new StreamBuffer(64);
                new Writer(sb, refs).Value(obj);
                sb.Position = 0;
                return new Reader(sb, refs, op).Value();
            }
            catch (Exception e)
            {
                // Where Photon would fail the send, this only logs a warning and hands over the
                // sender's own object, so a change made by either side is seen by both.
                UnityEngine.Debug.LogWarning("Photon serialization failed, value delivered as is: " + e.Message);
                return obj;
            }
        }

        internal static Hashtable RoundTrip(Hashtable h, string op)
        {
            return h == null ? null : RoundTrip((object)h, op) as Hashtable ?? h;
        }

        sealed class Writer
        {
            readonly StreamBuffer _s; readonly List<object> _refs;
            public Writer(StreamBuffer s, List<object> refs) { _s = s; _refs = refs; }

            void B(byte b) { _s.WriteByte(b); }
            void Bytes(byte[] b) { _s.Write(b, 0, b.Length); }
            void I16(short v) { B((byte)(v >> 8)); B((byte)v); }
            void I32(int v) { B((byte)(v >> 24)); B((byte)(v >> 16)); B((byte)(v >> 8)); B((byte)v); }
            void I64(long v) { I32((int)(v >> 32)); I32((int)v); }

            void Ref(object o)
            {
                if (_refs == null) throw new NotSupportedException("cannot serialize " + (o is Type t ? t : o.GetType()));
                // Photon fails to serialize a type it neither supports nor has registered. During
                // a round trip here, the object or Type is kept in the list instead, and the
                // receiver gets that same instance rather than a copy.
                B(TRef); I32(_refs.Count); _refs.Add(o);
            }

            public void TypeDesc(Type t)
            {
                if (t == typeof(object)) { B(TObject); return; }
                if (t == typeof(byte)) { B(TByte); return; }
                if (t == typeof(bool)) { B(TBool); return; }
                if (t == typeof(short)) { B(TShort); return; }
                if (t == typeof(int)) { B(TInt); return; }
                if (t == typeof(long)) { B(TLong); return; }
                if (t == typeof(float)) { B(TFloat); return; }
                if (t == typeof(double)) { B(TDouble); return; }
                if (t == typeof(string)) { B(TString); return; }
                if (t == typeof(Hashtable)) { B(THashtable); return; }
                if (t.IsArray && t.GetArrayRank() == 1) { B(TArray); TypeDesc(t.GetElementType()); return; }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    Type[] a = t.GetGenericArguments();
                    B(TDict); TypeDesc(a[0]); TypeDesc(a[1]); return;
                }
                PhotonPeer.CustomType ct;
                if (PhotonPeer.TypeDict.TryGetValue(t, out ct)) { B(TCustom); B(ct.Code); return; }
                Ref(t);
            }

            public void Value(object o)
            {
                if (o == null) { B(TNull); return; }
                Type t = o.GetType();
                switch (o)
                {
                    case byte v: B(TByte); B(v); return;
                    case bool v: B(TBool); B(v ? (byte)1 : (byte)0); return;
                    case short v: B(TShort); I16(v); return;
                    case int v: B(TInt); I32(v); return;
                    case long v: B(TLong); I64(v); return;
                    case float v: B(TFloat); I32(BitConverter.SingleToInt32Bits(v)); return;
                    case double v: B(TDouble); I64(BitConverter.DoubleToInt64Bits(v)); return;
                    case string v: { byte[] b = Encoding.UTF8.GetBytes(v); B(TString); I32(b.Length); Bytes(b); return; }
                    case byte[] v: B(TByteArr); I32(v.Length); Bytes(v); return;
                    case int[] v: B(TIntArr); I32(v.Length); foreach (int i in v) I32(i); return;
                }
                if (t == typeof(Hashtable))
                {
                    Hashtable h = (Hashtable)o;
                    B(THashtable); I32(h.Count);
                    foreach (KeyValuePair<object, object> kv in h) { Value(kv.Key); Value(kv.Value); }
                    return;
                }
                if (t.IsArray && t.GetArrayRank() == 1)
                {
                    Array a = (Array)o;
                    B(TArray); TypeDesc(t.GetElementType()); I32(a.Length);
                    foreach (object e in a) Value(e);
                    return;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    IDictionary d = (IDictionary)o;
                    Type[] ga = t.GetGenericArguments();
                    B(TDict); TypeDesc(ga[0]); TypeDesc(ga[1]); I32(d.Count);
                    foreach (DictionaryEntry kv in d) { Value(kv.Key); Value(kv.Value); }
                    return;
                }
                PhotonPeer.CustomType ct;
                if (PhotonPeer.TypeDict.TryGetValue(t, out ct))
                {
                    byte[] data = Written(ct, o);
                    B(TCustom); B(ct.Code); I16((short)data.Length); Bytes(data);
                    return;
                }
                Ref(o);
            }
        }

        /// <summary>The bytes a custom type's registered serialize method writes for the value.</summary>
        static byte[] Written(PhotonPeer.CustomType ct, object o)
        {
            byte[] data;
            if (ct.SerStream != null)
            {
                StreamBuffer sb = new StreamBuffer(64);
                short len = ct.SerStream(sb, o);
                data = sb.ToArray();
                if (len != data.Length) throw new InvalidDataException("custom type " + ct.Type + " wrote " + data.Length + " bytes but returned " + len);
            }
            else data = ct.Ser(o) ?? new byte[0];
            if (data.Length > short.MaxValue) throw new InvalidDataException("custom type " + ct.Type + " too long: " + data.Length);
            return data;
        }

        sealed class Reader
        {
            readonly StreamBuffer _s; readonly List<object> _refs; readonly string _op;
            public Reader(StreamBuffer s, List<object> refs, string op = null) { _s = s; _refs = refs; _op = op; }

            byte B() { return _s.ReadByte(); }
            byte[] Bytes(int n)
            {
                byte[] b = new byte[n];
                if (_s.Read(b, 0, n) != n) throw new EndOfStreamException("Photon data ends early");
                return b;
            }
            short I16() { return (short)((B() << 8) | B()); }
            int I32() { return (B() << 24) | (B() << 16) | (B() << 8) | B(); }
            long I64() { long hi = (uint)I32(); long lo = (uint)I32(); return (hi << 32) | lo; }

            PhotonPeer.CustomType Custom(byte code)
            {
                PhotonPeer.CustomType ct;
                if (!PhotonPeer.CodeDict.TryGetValue(code, out ct)) throw new InvalidDataException("unknown custom type code " + code);
                return ct;
            }

            public Type TypeDesc()
            {
                byte tag = B();
                switch (tag)
                {
                    case TObject: return typeof(object);
                    case TByte: return typeof(byte);
                    case TBool: return typeof(bool);
                    case TShort: return typeof(short);
                    case TInt: return typeof(int);
                    case TLong: return typeof(long);
                    case TFloat: return typeof(float);
                    case TDouble: return typeof(double);
                    case TString: return typeof(string);
                    case THashtable: return typeof(Hashtable);
                    case TArray: return TypeDesc().MakeArrayType();
                    case TDict: { Type k = TypeDesc(); Type v = TypeDesc(); return typeof(Dictionary<,>).MakeGenericType(k, v); }
                    case TCustom: return Custom(B()).Type;
                    case TRef: return (Type)_refs[I32()];
                }
                throw new InvalidDataException("bad type tag " + tag);
            }

            public object Value()
            {
                byte tag = B();
                switch (tag)
                {
                    case TNull: return null;
                    case TByte: return B();
                    case TBool: return B() != 0;
                    case TShort: return I16();
                    case TInt: return I32();
                    case TLong: return I64();
                    case TFloat: return BitConverter.Int32BitsToSingle(I32());
                    case TDouble: return BitConverter.Int64BitsToDouble(I64());
                    case TString: return Encoding.UTF8.GetString(Bytes(I32()));
                    case TByteArr: return Bytes(I32());
                    case TIntArr: { int[] a = new int[I32()]; for (int i = 0; i < a.Length; i++) a[i] = I32(); return a; }
                    case THashtable:
                    {
                        int n = I32(); Hashtable h = new Hashtable(n);
                        for (int i = 0; i < n; i++) { object k = Value(); h[k] = Value(); }
                        return h;
                    }
                    case TArray:
                    {
                        Type et = TypeDesc(); int n = I32();
                        Array a = Array.CreateInstance(et, n);
                        for (int i = 0; i < n; i++) a.SetValue(Value(), i);
                        return a;
                    }
                    case TDict:
                    {
                        Type k = TypeDesc(), v = TypeDesc(); int n = I32();
                        IDictionary d = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(k, v));
                        for (int i = 0; i < n; i++) { object key = Value(); d[key] = Value(); }
                        return d;
                    }
                    case TCustom:
                    {
                        PhotonPeer.CustomType ct = Custom(B());
                        short len = I16();
                        byte[] data = Bytes(len);
                        object read = ct.DeserStream != null ? ct.DeserStream(new StreamBuffer(data), len) : ct.Deser(data);
                        // What was read back is written again: the same bytes mean the receiver got the value that was sent.
                        if (_op != null && s_Shown.Add(_op + "/" + ct.Code))
                            UnityEngine.Debug.Log($"photon: {_op} carries {ct.Type.Name}: {len} bytes through its registered serializer, read back "
                                + (((IStructuralEquatable)data).Equals(Written(ct, read), StructuralComparisons.StructuralEqualityComparer) ? "equal" : "different"));
                        return read;
                    }
                    case TRef: return _refs[I32()];
                }
                throw new InvalidDataException("bad value tag " + tag);
            }
        }
    }
}
