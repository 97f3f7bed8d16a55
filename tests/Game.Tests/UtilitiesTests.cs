using Dravinix;
using Xunit;

namespace Game.Tests
{
    // Part 005: the JSON-RPC result the RPC client hands to its callers, and the thresholds the tables use.
    public class UtilitiesTests
    {
        [Fact]
        public void RpcResultReadsSuccessErrorsAndBadJson()
        {
            var ok = new JsonRPCResult("{\"Gold\":10}");
            Assert.True(ok.Success);
            Assert.Equal(10L, ok["Gold"]);

            var refused = new JsonRPCResult("{\"code\":-50901,\"errorMsg\":\"underage\"}");
            Assert.False(refused.Success);
            // Code and errorMsg make the result a failure.
            Assert.Equal(-50901, refused.Code);
            Assert.Equal("underage", refused.ErrorMsg);

            var broken = new JsonRPCResult("not json");
            // Text that is not JSON gives code 400 and no success.
            Assert.Equal(400, broken.Code);
            Assert.False(broken.Success);
        }

        [Fact]
        public void ThresholdParsesItsOwnTextAndKeepsMinBelowMax()
        {
            var t = new Threshold("(2,4)");
            Assert.Equal(new Threshold(2, 4).ToString(), t.ToString());
            // (3 - 2) / (4 - 2) = 0.5; past the max it clamps to 1, and the max itself is in
            // range.
            Assert.Equal(0.5f, t.Progress01(3));
            Assert.Equal(1f, t.Progress01(9));
            Assert.True(t.InRange(4));
            // Bounds given the wrong way round are swapped.
            Assert.Equal(3f, new Threshold(5, 3).Min);
        }
    }
}
