using Dravinix;
using Dravinix.Photon;
using UnityEngine;
using Xunit;
using PhotonProtocol = ExitGames.Client.Photon.Protocol;

namespace Game.Tests
{
    // Parts 011 and 022: what a battle sends through Photon, written by the game's serializers over Protocol.Serialization.
    public class NetworkDataJobTests
    {
        /// <summary>
        /// The game's types are registered first, because Photon can only write custom types it
        /// knows.
        /// </summary>
        static T RoundTrip<T>(T sent)
        {
            Photon.CustomTypes.Register();
            return (T)PhotonProtocol.Deserialize(PhotonProtocol.Serialize(sent));
        }

        [Fact]
        public void ChangedUnitDataSendsOnlyTheChangedStatsAndClearsItsFlags()
        {
            var sent = new ChangedUnitData { Sequence = 300, HashCode = 9 };
            sent.HP = 50.5f;
            sent.Score = 7;
            sent.LifeCount = 0;  // unchanged: no bit
            // Each set that changes a stat raises its own bit: here HP gives Key01 and Score gives
            // Key05.
            Assert.Equal(ByteNDataObjectFlag.Key01 | ByteNDataObjectFlag.Key05, sent.Flag);

            var got = RoundTrip(sent);
            // Writing the data clears the sender's flags, so the next send starts with nothing
            // changed.
            Assert.False(sent.HasData());
            Assert.Equal(ByteNDataObjectFlag.Key01 | ByteNDataObjectFlag.Key05, got.Flag);
            // Sequence comes back as a short and HashCode as a byte.
            Assert.Equal((short)300, got.Sequence);
            Assert.Equal((byte)9, got.HashCode);
            Assert.Equal(50.5f, got.HP);
            Assert.Equal(7, got.Score);
            Assert.False(got.HasData(1));
        }

        [Fact]
        public void CaptureFlagEventsCarryFlagStatusAndBases()
        {
            var flags = new[]
            {
                new BattleFlag { flagStatus = BattleFlagStatus.Capture, FlagIndex = 2, LeftReviveTime = 4.5f, position = new Vector3(1, 2, 3) },
                new BattleFlag { flagStatus = BattleFlagStatus.ReviveIng, FlagIndex = 1 },
            };
            // Flags and bases travel together as one object array. Each array keeps its element
            // type on the way back.
            var got = (object[])RoundTrip<object>(new object[] { flags, new[] { new BattleFlagBase(new Vector3(-5, 0, 9)) } });
            var gotFlags = (BattleFlag[])got[0];
            Assert.Equal(BattleFlagStatus.Capture, gotFlags[0].flagStatus);
            Assert.Equal(2, gotFlags[0].FlagIndex);
            Assert.Equal(4.5f, gotFlags[0].LeftReviveTime);
            Assert.Equal(new Vector3(1, 2, 3), gotFlags[0].position);
            Assert.Equal(BattleFlagStatus.ReviveIng, gotFlags[1].flagStatus);
            Assert.Equal(new Vector3(-5, 0, 9), ((BattleFlagBase[])got[1])[0].position);
        }

        [Fact]
        public void SpeedHackProbeKeepsItsFullTickCount()
        {
            // 0x1_8000_0001 is 2^32 + 2^31 + 1 = 6442450945, beyond int and uint. A tick count cut
            // to 32 bits would fail this check.
            var got = RoundTrip(new SpeedHackDataV2 { Id = -2, Seq = 200, ServerTime = 123456, ClientTime = 1.25f, Ping = 80, TickCount = 0x1_8000_0001L });
            Assert.Equal("Id : -2, Seq :200  ServerTime : 123456, ClientTime : 1.25, Ping : 80, Ticks : 6442450945", got.ToString());
        }

        [Fact]
        public void HashCodesAndVirtualActorNumbersStayUniqueInARoom()
        {
            var codes = new Dravinix.Photon.HashCodeMgr();
            int a = codes.GetHashCode("alice");
            Assert.Equal(a, codes.GetHashCode("alice"));
            // The same name gets the same nonzero code, and another name gets another code.
            Assert.NotEqual(0, a);
            Assert.NotEqual(a, codes.GetHashCode("bob"));

            var actors = new ByteUnitActorNrMgr();
            int first = actors.GetActorNr();
            // The first number handed out counts as virtual, while MinActorNr does not.
            Assert.True(ByteUnitActorNrMgr.IsVirtual(first));
            Assert.False(ByteUnitActorNrMgr.IsVirtual(ByteUnitActorNrMgr.MinActorNr));
            Assert.Equal(first + 1, actors.GetActorNr());
            // Reset starts the numbering over from the first number.
            actors.Reset();
            Assert.Equal(first, actors.GetActorNr());
        }
    }
}
