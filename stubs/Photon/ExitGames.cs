// Replacement for the Photon client core (ExitGames.Client.Photon): own code written from the game's calls.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }
        public new object this[object key]
        {
            get { object v; return key != null && TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }

    public enum DeliveryMode { Unreliable, Reliable, UnreliableUnsequenced, ReliableUnsequenced }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public static readonly SendOptions SendUnreliable = new SendOptions { Reliability = false };
        public DeliveryMode DeliveryMode;
        public bool Encrypt;
        public byte Channel;
        public bool Reliability
        {
            get { return DeliveryMode == DeliveryMode.Reliable; }
            set { DeliveryMode = value ? DeliveryMode.Reliable : DeliveryMode.Unreliable; }
        }
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
        public byte SenderKey = 254;
        public byte CustomDataKey = 245;
        public object this[byte key]
        {
            get { object v; Parameters.TryGetValue(key, out v); return v; }
            set { Parameters[key] = value; }
        }
        public int Sender { get { object v = this[SenderKey]; return v is int i ? i : -1; } }
    }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);
    public delegate short SerializeStreamMethod(StreamBuffer outStream, object customobject);
    public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);

    /// <summary>A growable byte buffer with a read/write position.</summary>
    public class StreamBuffer
    {
        byte[] _buf;
        int _len, _pos;

        public StreamBuffer(int size = 0) { _buf = new byte[Math.Max(size, 16)]; }
        public StreamBuffer(byte[] buf) { _buf = buf ?? new byte[0]; _len = _buf.Length; }

        public int Length { get { return _len; } }
        public int Position { get { return _pos; } set { _pos = value; if (_pos > _len) { Grow(_pos); _len = _pos; } } }
        public int Available { get { return Math.Max(0, _len - _pos); } }

        public byte[] ToArray() { byte[] r = new byte[_len]; Buffer.BlockCopy(_buf, 0, r, 0, _len); return r; }

        void Grow(int needed)
        {
            if (needed <= _buf.Length) return;
            byte[] n = new byte[Math.Max(needed, _buf.Length * 2)];
            Buffer.BlockCopy(_buf, 0, n, 0, _len);
            _buf = n;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            Grow(_pos + count);
            Buffer.BlockCopy(buffer, offset, _buf, _pos, count);
            _pos += count;
            if (_pos > _len) _len = _pos;
        }

        public void WriteByte(byte value) { Write(new[] { value }, 0, 1); }

        public int Read(byte[] buffer, int offset, int count)
        {
            int n = Math.Min(count, Available);
            if (n <= 0) return 0;
            Buffer.BlockCopy(_buf, _pos, buffer, offset, n);
            _pos += n;
            return n;
        }

        public byte ReadByte()
        {
            if (_pos >= _len) throw new System.IO.EndOfStreamException("StreamBuffer.ReadByte() failed. Nothing left to read.");
            return _buf[_pos++];
        }
    }

    public class PhotonPeer
    {
        internal sealed class CustomType
        {
            public Type Type; public byte Code;
            public SerializeMethod Ser; public DeserializeMethod Deser;
            public SerializeStreamMethod SerStream; public DeserializeStreamMethod DeserStream;
        }

        internal static readonly Dictionary<Type, CustomType> TypeDict = new Dictionary<Type, CustomType>();
        internal static readonly Dictionary<byte, CustomType> CodeDict = new Dictionary<byte, CustomType>();

        public DebugLevel DebugOut { get; set; } = DebugLevel.ERROR;

        static bool Register(CustomType ct)
        {
            if (ct.Type == null || TypeDict.ContainsKey(ct.Type) || CodeDict.ContainsKey(ct.Code)) return false;
            TypeDict[ct.Type] = ct;
            CodeDict[ct.Code] = ct;
            return true;
        }

        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            return Register(new CustomType { Type = customType, Code = code, Ser = serializeMethod, Deser = constructor });
        }

        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            return Register(new CustomType { Type = customType, Code = code, SerStream = serializeMethod, DeserStream = constructor });
        }

        /// <summary>Commands are delivered in-process; nothing is queued.</summary>
        public bool SendOutgoingCommands() { return false; }
    }

    public static class SupportClass
    {
        public static uint GetTickCount() { return (uint)Environment.TickCount; }
    }
}
