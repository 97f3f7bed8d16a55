using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 006: the word filter over the shipped word list (ToolGood.Words replacement underneath).
    public class WordFilterTests
    {
        [Fact]
        public void BannedWordsAreMaskedAndCleanTextPasses()
        {
            EngineLoop.Reset();
            // Init runs only after the default package has loaded; blocking on the task keeps that
            // order.
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            FilterWordManager.Init();
            // Masking keeps length: each matched character becomes one asterisk.
            Assert.Equal("no ** here, no **** either", FilterWordManager.Filter("no 外挂 here, no HACK either", out bool found));
            Assert.True(found);
            Assert.Equal("hello pilot", FilterWordManager.Filter("hello pilot", out found));
            Assert.False(found);
        }
    }
}
