// The game's own Photon wire form of Coord and SpeedHackDataV2 (own code written from CustomTypes.Register; big-endian through Protocol).
using UnityEngine;

namespace Dravinix.Photon.Client
{
    public static class CoordType
    {
        public static byte[] SerializeCoord(object obj)
        {
            var c = (Coord)obj;
            // The buffer holds two Vector3s of three 4-byte floats, 2 × 12 = 24 bytes. Position
            // comes before Angle, and DeserializeCoord reads them in that order.
            var bytes = new byte[24];
            int i = 0;
            Protocol.Serialize(c.Position, bytes, ref i);
            Protocol.Serialize(c.Angle, bytes, ref i);
            return bytes;
        }

        public static object DeserializeCoord(byte[] bytes)
        {
            int i = 0;
            Vector3 p = Protocol.DeserializeVector3(bytes, ref i);
            return new Coord(p, Protocol.DeserializeVector3(bytes, ref i));
        }
    }

    public static class SpeedHackType
    {
        // Id(2) Seq(1) ServerTime(4) ClientTime(4) Ping(4) TickCount(8).
        public static byte[] SerializeSpeedHackDataV2(object obj)
        {
            var d = (SpeedHackDataV2)obj;
            // The buffer is 2 + 1 + 4 + 4 + 4 + 8 = 23 bytes, as listed above. The write order
            // must match DeserializeSpeedHackDataV2 field by field.
            var bytes = new byte[23];
            int i = 0;
            Protocol.Serialize(d.Id, bytes, ref i);
            Protocol.Serialize(d.Seq, bytes, ref i);
            Protocol.Serialize(d.ServerTime, bytes, ref i);
            Protocol.Serialize(d.ClientTime, bytes, ref i);
            Protocol.Serialize(d.Ping, bytes, ref i);
            // The long goes out as two ints, the high half first.
            Protocol.Serialize((int)(d.TickCount >> 32), bytes, ref i);
            Protocol.Serialize((int)d.TickCount, bytes, ref i);
            return bytes;
        }

        public static object DeserializeSpeedHackDataV2(byte[] bytes)
        {
            int i = 0;
            var d = new SpeedHackDataV2
            {
                Id = Protocol.DeserializeShort(bytes, ref i),
                Seq = Protocol.DeserializeByte(bytes, ref i),
                ServerTime = Protocol.DeserializeInt(bytes, ref i),
                ClientTime = Protocol.DeserializeFloat(bytes, ref i),
                Ping = Protocol.DeserializeInt(bytes, ref i),
            };
            // The uint casts stop a half's sign bit from spreading. With TickCount 0x1_FFFFFFFF
            // the low half reads as -1, and (uint) makes it 0xFFFFFFFF, so the OR gives back
            // 0x1_FFFFFFFF. A plain -1 would set all 64 bits.
            long hi = (uint)Protocol.DeserializeInt(bytes, ref i);
            d.TickCount = (hi << 32) | (uint)Protocol.DeserializeInt(bytes, ref i);
            return d;
        }
    }
}
