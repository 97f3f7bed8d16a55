using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 003: the config tables load from data/config through the loaders Loader.Init sets, and their lookups answer.
    public class ConfigTablesTests
    {
        [Fact]
        public void TablesLoadThroughTheLoaderAndAnswerLookups()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            Assert.Equal(28800, (int)CfgDataCollection.GetAppCfgData().ServerTimezoneOffsetSeconds);
            var planes = CfgDataCollection.GetPlaneEtcInfoCfgData();
            Assert.True(planes.IsValidPlane("B08"));
            Assert.False(planes.IsValidPlane("ZZZ"));
            Assert.Equal("C01", CfgDataCollection.GetAIPlaneAttrCfgData().GetAttr(1).PlaneCodeList[0]);
        }
    }
}
