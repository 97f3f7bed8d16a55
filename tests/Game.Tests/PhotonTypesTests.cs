using Dravinix;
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
            Photon.CustomTypes.Register();
            var sent = new Coord { Position = new Vector3(1.5f, -2f, 300f), Angle = new Vector3(0f, 90f, 45f) };
            var received = (Coord)PhotonProtocol.Deserialize(PhotonProtocol.Serialize(sent));
            Assert.Equal(sent, received);
        }
    }
}
