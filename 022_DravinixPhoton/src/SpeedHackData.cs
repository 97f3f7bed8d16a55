/*
 * Holds two plain field sets with a one-line ToString each. The second adds Id, Ping and TickCount
 * and stores Seq as a byte instead of a short. Neither type has serialization logic of its own.
 */
using UnityEngine;

using Dravinix.ObscuredTypes;

namespace Dravinix.Photon
{
    /// <summary>
    /// Speed Hack Data for Version 1
    /// </summary>
    public class SpeedHackData
    {
        public short Seq;
        public int ServerTime;
        public float ClientTime;

        /// <summary>
        /// Renders all three fields in declaration order.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Seq : {0}, ServerTime : {1}, ClientTime : {2}", Seq, ServerTime, ClientTime);
        }
    }

    /// <summary>
    /// Speed Hack Data for Version 2
    /// </summary>
    public class SpeedHackDataV2
    {
        public short Id;
        public byte Seq;
        public int ServerTime;
        public float ClientTime;
        public int Ping;
        public long TickCount;

        /// <summary>
        /// Renders all six fields in declaration order.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Id : {0}, Seq :{1}  ServerTime : {2}, ClientTime : {3}, Ping : {4}, Ticks : {5}", Id, Seq, ServerTime, ClientTime, Ping, TickCount);
        }
    }
}
