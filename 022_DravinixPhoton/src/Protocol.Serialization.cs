/*
 * Converts values to and from a big-endian byte layout inside caller-supplied arrays. Each method
 * reads or writes at offset and moves offset past the bytes it used, so one offset can be chained
 * through many calls. A reader must call the Deserialize methods in the same order and with the
 * same types the writer used. Obscured overloads convert to the plain type and reuse the plain
 * path. Floats go through locked static scratch arrays to reach their raw bytes, and strings and
 * byte arrays carry a two-byte length prefix.
 */
using System;
using System.Text;
using UnityEngine;
using Dravinix.ObscuredTypes;

namespace Dravinix.Photon
{
    public static class Protocol
    {
        #region Static and Read-only Properties

        /// <summary>
        /// Scratch holder that lets Buffer.BlockCopy read a float's raw bytes. The lock around it
        /// keeps concurrent callers from overwriting each other's value between the store and the
        /// copy.
        /// </summary>
        private static readonly float[] MemFloatBlock = new float[1];
        /// <summary>
        /// Four-byte scratch used to reverse a float's bytes before BitConverter.ToSingle; locked
        /// for the same reason as MemFloatBlock.
        /// </summary>
        private static readonly byte[] MemDeserialize = new byte[4];

        /// <summary>
        /// Reused decode buffer for strings; it is replaced only when a longer string arrives and
        /// is kept afterwards.
        /// </summary>
        static private byte[] _memString = null;

        #endregion

        #region Serializations

        /// <summary>
        /// Writes one byte and advances offset by one; the caller must leave room, since only array
        /// indexing checks bounds.
        /// </summary>
        public static void Serialize(byte value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = value;
        }
        public static void Serialize(Dravinix.ObscuredTypes.ObscuredByte value, byte[] target, ref int targetOffset)
        {
            Serialize((byte)value, target, ref targetOffset);
        }

        public static void Serialize(bool value, byte[] target, ref int targetOffset)
        {
            // Encodes true as 1 and false as 0.
            target[targetOffset++] = value ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// Big-endian: high byte first, so 0x1234 becomes 12 34 and -1 becomes FF FF.
        /// </summary>
        public static void Serialize(short value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)(value);
        }

        public static byte[] SerializeShort(short value)
        {
            int targetOffset = 0;
            byte[] target = new byte[2];
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)(value);
            return target;
        }

        /// <summary>
        /// Big-endian four bytes, for example 258 becomes 00 00 01 02.
        /// </summary>
        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 24);
            target[targetOffset++] = (byte)(value >> 16);
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)(value);
        }

        public static byte[] SerializeInt(int value)
        {
            int targetOffset = 0;
            byte[] target = new byte[4];
            target[targetOffset++] = (byte)(value >> 24);
            target[targetOffset++] = (byte)(value >> 16);
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)(value);
            return target;
        }

        public static void Serialize(float value, byte[] target, ref int targetOffset)
        {
            // BlockCopy writes the float in machine byte order; the lock keeps the shared
            // MemFloatBlock stable until the copy is done.
            lock (MemFloatBlock)
            {
                MemFloatBlock[0] = value;
                Buffer.BlockCopy(MemFloatBlock, 0, target, targetOffset, 4);
            }

            // On little-endian machines the four bytes are reversed into big-endian order, for
            // example 1.0f stored as 00 00 80 3F becomes 3F 80 00 00.
            if (BitConverter.IsLittleEndian)
            {
                byte b0 = target[targetOffset];
                byte b1 = target[targetOffset + 1];

                target[targetOffset] = target[targetOffset + 3];
                target[targetOffset + 1] = target[targetOffset + 2];
                target[targetOffset + 2] = b1;
                target[targetOffset + 3] = b0;
            }
            // Advanced only after the swap, because the swap indexes relative to the start of the
            // float.
            targetOffset += 4;
        }
        public static void Serialize(Dravinix.ObscuredTypes.ObscuredFloat value, byte[] target, ref int targetOffset)
        {
            Serialize((float)value, target, ref targetOffset);
        }

        public static void Serialize(Dravinix.ObscuredTypes.ObscuredInt value, byte[] target, ref int targetOffset)
        {
            Serialize((int)value, target, ref targetOffset);
        }

        /// <summary>
        /// Same byte order as the float Serialize, but into a fresh four-byte array.
        /// </summary>
        public static byte[] SerializeFloat(float value)
        {
            int targetOffset = 0;
            byte[] target = new byte[4];

            lock (MemFloatBlock)
            {
                MemFloatBlock[0] = value;
                Buffer.BlockCopy(MemFloatBlock, 0, target, targetOffset, 4);
            }

            if (BitConverter.IsLittleEndian)
            {
                byte b0 = target[targetOffset];
                byte b1 = target[targetOffset + 1];

                target[targetOffset] = target[targetOffset + 3];
                target[targetOffset + 1] = target[targetOffset + 2];
                target[targetOffset + 2] = b1;
                target[targetOffset + 3] = b0;
            }

            return target;
        }

        public static byte[] SerializeVector3(Vector3 value)
        {
            // Twelve bytes: x, y, z, each a four-byte big-endian float.
            byte[] target = new byte[3 * 4];
            int targetOffset = 0;
            Serialize(value.x, target, ref targetOffset);
            Serialize(value.y, target, ref targetOffset);
            Serialize(value.z, target, ref targetOffset);
            return target;
        }

        public static void Serialize(Vector3 value, byte[] target, ref int targetOffset)
        {
            Serialize(value.x, target, ref targetOffset);
            Serialize(value.y, target, ref targetOffset);
            Serialize(value.z, target, ref targetOffset);
        }

        public static void Serialize(string value, byte[] target, ref int targetOffset)
        {
            // The prefix counts UTF-8 bytes, not characters, so "é" counts as 2.
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            Serialize(bytes, target, ref targetOffset);
        }

        public static void Serialize(byte[] bytes, byte[] target, ref int targetOffset)
        {
            // Limits the length so it fits a non-negative short prefix.
            if (bytes.Length > short.MaxValue)
            {
                throw new NotSupportedException("Strings that exceed a UTF8-encoded byte-length of 32767 (short.MaxValue) are not supported. Yours is: " + bytes.Length);
            }
            // Writes a two-byte length and then the raw bytes, 2 + length bytes in all; an empty
            // array writes only 00 00.
            Serialize((short)bytes.Length, target, ref targetOffset);
            for (int i = 0; i < bytes.Length; i++)
            {
                Serialize(bytes[i], target, ref targetOffset);
            }
        }

        #endregion

        #region Deserialization

        public static void Deserialize(ref byte value, byte[] source, ref int offset)
        {
            value = DeserializeByte(source, ref offset);
        }

        public static byte DeserializeByte(byte[] source, ref int offset)
        {
            return source[offset++];
        }

        public static void Deserialize(ref Dravinix.ObscuredTypes.ObscuredByte value, byte[] source, ref int offset)
        {
            // Reads into a plain byte first, then assigns it to the obscured value.
            byte tmp = 0;
            Deserialize(ref tmp, source, ref offset);
            value = tmp;
        }

        public static void Deserialize(ref bool value, byte[] source, ref int offset)
        {
            // Only 1 reads as true; any other byte, such as 2, reads as false.
            value = source[offset++] == 1;
        }

        public static void Deserialize(ref int value, byte[] source, ref int offset)
        {
            value = DeserializeInt(source, ref offset);
        }

        public static int DeserializeInt(byte[] source, ref int offset)
        {
            // C# evaluates operands left to right, so the four offset++ reads take bytes in order.
            // A high byte of 0x80 or more shifts into the sign bit, which restores negative
            // values.
            return (source[offset++] << 24)
                  | (source[offset++] << 16)
                  | (source[offset++] << 8)
                  | (source[offset++]);
        }
        public static void Deserialize(ref short value, byte[] source, ref int offset)
        {
            value = DeserializeShort(source, ref offset);
        }
        public static short DeserializeShort(byte[] source, ref int offset)
        {
            // The cast back to short truncates, so FF FF gives 65535 and then -1.
            return (short)((source[offset++] << 8)
                  | (source[offset++]));
        }

        public static void Deserialize(ref float value, byte[] source, ref int offset)
        {
            value = DeserializeFloat(source, ref offset);
        }

        public static void Deserialize(ref Dravinix.ObscuredTypes.ObscuredFloat value, byte[] source, ref int offset)
        {
            value = DeserializeFloat(source, ref offset);
        }

        public static void Deserialize(ref Dravinix.ObscuredTypes.ObscuredInt value, byte[] source, ref int offset)
        {
            value = DeserializeInt(source, ref offset);
        }


        public static float DeserializeFloat(byte[] source, ref int offset)
        {
            float value;
            // The wire order is big-endian, so little-endian machines reverse the bytes into the
            // scratch array, and big-endian machines read them directly from source.
            if (BitConverter.IsLittleEndian)
            {
                lock (MemDeserialize)
                {
                    byte[] bytes = MemDeserialize;
                    bytes[3] = source[offset++];
                    bytes[2] = source[offset++];
                    bytes[1] = source[offset++];
                    bytes[0] = source[offset++];

                    value = BitConverter.ToSingle(bytes, 0);
                }
            }
            else
            {
                value = BitConverter.ToSingle(source, offset);
                offset += 4;
            }
            return value;
        }

        public static Vector3 DeserializeVector3(byte[] source, ref int offset)
        {
            Vector3 vector3 = new Vector3();
            // Fields are filled in x, y, z order, matching Serialize.
            Deserialize(ref vector3.x, source, ref offset);
            Deserialize(ref vector3.y, source, ref offset);
            Deserialize(ref vector3.z, source, ref offset);
            return vector3;
        }

        public static void Deserialize(ref string value, byte[] source, ref int offset)
        {
            short count = 0;
            // The length prefix is read first. A zero length yields string.Empty and advances
            // offset by only the two prefix bytes.
            Deserialize(ref count, source, ref offset);
            if (count == 0)
            {
                value = string.Empty;
            }
            else
            {
                if (_memString == null || _memString.Length < count)
                {
                    _memString = new byte[count];
                }

                // Copies count bytes after the prefix into the shared buffer, and only those count
                // bytes are decoded. For example, 00 03 41 42 43 gives "ABC" and advances offset
                // by five.
                Array.Copy(source, offset, _memString, 0, count);

                value = Encoding.UTF8.GetString(_memString, 0, count);
                offset += count;
            }
        }

        #endregion
    }
}
