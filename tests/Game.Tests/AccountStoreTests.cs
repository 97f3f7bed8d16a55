using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // One run of the host with jobs buy and store, for a pilot who skips the opening battle (the tutorial's own skip,
    // as GarageRun does): from the main page the player buys a diamond pack and the new player's first-purchase gift
    // through the pay popup and the device's payment app, leaving them unpaid, then buys gold and an exchange gift bag
    // with diamonds in the store.
    public sealed class AccountStoreRun
    {
        public readonly int ExitCode;
        public readonly string Log;

        public AccountStoreRun()
        {
            // The garage asks for the store's prices as it loads, at most once each RequestInterval seconds from the
            // last time (0 in a new process). With the skip it loads within the first seconds, so the interval is
            // lifted for this run, and the last time is put back to a new process's.
            var lastRequest = typeof(IAPManager).GetField("_lastRequestTime", BindingFlags.NonPublic | BindingFlags.Static);
            lastRequest.SetValue(null, 0f);
            var interval = IAPManager.RequestInterval;
            IAPManager.RequestInterval = 0f;
            try { (ExitCode, Log) = SkippedStart.Run(2500, "buy", "store"); }
            finally
            {
                IAPManager.RequestInterval = interval;
                lastRequest.SetValue(null, 0f);
            }
        }
    }

    public class AccountStoreTests : IClassFixture<AccountStoreRun>
    {
        readonly AccountStoreRun _run;
        public AccountStoreTests(AccountStoreRun run) { _run = run; }

        // The purse a job's log line shows ("gold=G diamond=D") after the given text.
        (int gold, int diamond) Purse(string after)
        {
            var m = Regex.Match(_run.Log, Regex.Escape(after) + @"[^\n]*?gold=(\d+) diamond=(\d+)");
            Assert.True(m.Success, after);
            return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
        }

        // Job buy: both purchases reach billing and stay unpaid; no diamonds are added; the order list says unpaid.
        [Fact]
        public void BuyLeavesBothOrdersUnpaidAndAddsNoDiamonds()
        {
            Assert.Equal(Host.Program.MainPageShown, _run.ExitCode);
            Assert.Equal(2, Regex.Matches(_run.Log, @"pay ways offered: AliPay \(frame").Count);
            Assert.Contains("order GS100000 created for iap.1 (unpaid)", _run.Log);
            Assert.Contains("order GS100001 created for iap.11 (unpaid)", _run.Log);
            foreach (Match m in Regex.Matches(_run.Log, @"no diamonds are added: diamond=(\d+) \(was (\d+)\)"))
                Assert.Equal(m.Groups[2].Value, m.Groups[1].Value);
            Assert.Equal(2, Regex.Matches(_run.Log, @"no diamonds are added").Count);
            Assert.Equal(Purse("job buy:"), Purse("back on MainPage ("));
            Assert.Equal(2, Regex.Matches(_run.Log, @"the order list shows [^\n]*""Unpaid"" \(in red\)").Count);
            Assert.DoesNotContain("consumeorder", _run.Log);
        }

        // Job store: gold and the exchange gift bag cost the diamonds the config tables name and add their goods.
        [Fact]
        public void StoreTakesTheDiamondsAndAddsTheGoldAndTheGiftBag()
        {
            Assert.Equal(Host.Program.MainPageShown, _run.ExitCode);
            var before = Purse("job store:");
            Assert.Equal((before.gold + 1000, before.diamond - 10), Purse("the purse after the gold:"));
            Assert.Equal((before.gold + 1000 + 6000, before.diamond - 10 - 50), Purse("the purse after the gift bag:"));
            Assert.Contains("PopPage_ExchangeGiftConfirmPage shows", _run.Log);
            Assert.Contains("3 left", _run.Log);
            Assert.Equal(before.diamond - 60, ProfileMgr.GetResAmount("diamond"));
        }
    }
}
