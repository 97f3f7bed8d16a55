using System.Collections.Generic;
using Dravinix;
using ExitGames.Client.Photon;
using Photon;
using Photon.Pun;
using UnityEngine;
using Xunit;
using PhotonProtocol = ExitGames.Client.Photon.Protocol;

namespace Game.Tests
{
    // Part 006 Photon/CustomTypes: the game's own network types, registered with Photon, come back through their serializers.
    public class PhotonTypesTests
    {
        [Fact]
        public void RegisteredCoordRoundTrips()
        {
            // Registration comes before serializing, since Photon cannot write custom types it
            // does not know.
            Photon.CustomTypes.Register();
            var sent = new Coord { Position = new Vector3(1.5f, -2f, 300f), Angle = new Vector3(0f, 90f, 45f) };
            var received = (Coord)PhotonProtocol.Deserialize(PhotonProtocol.Serialize(sent));
            Assert.Equal(sent, received);
        }

        // In the game's offline room its room server echoes a missile shot to every receiver, the sender included.
        [Fact]
        public void AMissileShotRaisedInTheOfflineRoomComesBackThroughItsSerializer()
        {
            Photon.CustomTypes.Register();
            // An offline room lets the event pass through the room server below without a network
            // connection.
            PhotonClient.CreateOfflineRoom(new Dictionary<byte, object>(), new Dictionary<byte, object>());
            var server = new GameObject("PhotonPlugin").AddComponent<PhotonPluginServer>();
            var got = new List<EventData>();
            // Kept in a variable so exactly this handler is removed in finally.
            System.Action<EventData> receive = got.Add;
            PhotonNetwork.NetworkingClient.EventReceived += receive;
            // Cleanup runs even when an assertion fails, so the handler, connection and server do
            // not carry into the next test.
            try
            {
                var sent = new MissileFireData { HashCode = 40, WeaponId = 3, ClientTime = 12.5f, FireId = 7, TargetHashCode = 41, IsLeft = 1,
                    Position = new Vector3(10f, 200f, -30f), EulerAngles = new Vector3(0f, 90f, 5f) };
                PhotonClient.RaiseEvent(PlaneEventCode.MissileFire, sent);

                // Exactly one event arrives: the echo back to the sender.
                var ev = Assert.Single(got);
                Assert.Equal(PlaneEventCode.MissileFire, ev.Code);
                var received = Assert.IsType<MissileFireData>(ev[ev.CustomDataKey]);
                // A different instance shows it was deserialized rather than handed on.
                Assert.NotSame(sent, received);
                // All fields are compared at once as tuples, so a failure shows every value.
                Assert.Equal((sent.HashCode, sent.WeaponId, sent.ClientTime, sent.FireId, sent.TargetHashCode, sent.IsLeft, sent.Position, sent.EulerAngles),
                    (received.HashCode, received.WeaponId, received.ClientTime, received.FireId, received.TargetHashCode, received.IsLeft, received.Position, received.EulerAngles));
            }
            finally
            {
                PhotonNetwork.NetworkingClient.EventReceived -= receive;
                PhotonNetwork.Disconnect();
                Object.DestroyImmediate(server.gameObject);
            }
        }
    }
}
