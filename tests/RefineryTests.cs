// The refinery (with its rewarded ads): iron refined over real time, sped up by
// an ad or diamonds, collected; state kept across visits and restarts.
using System;
using Host;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    public class RefineryTests
    {
        /// <summary>
        /// The saved start and finish of the iron refine, kept as DateTime text that Saved parses
        /// back.
        /// </summary>
        const string Start = "IronRefineryStartTime", Finish = "IronRefineryFinishTime";

        /// <summary>
        /// Reuses the given prefs or makes new ones. A negative ironOre or diamonds leaves that
        /// saved count untouched.
        /// </summary>
        static Session InRefinery(string prefs = null, int ironOre = -1, int diamonds = -1)
        {
            prefs = prefs ?? Play.NewPrefs();
            Play.Prefs(prefs, () =>
            {
                if (ironOre >= 0) PlayerPrefsUtility.SetEncryptedInt(RegistryManager.IronOre, ironOre);
                if (diamonds >= 0) PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Diamonds, diamonds);
            });
            var s = Play.Into("Refinery", prefs);
            Assert.Equal("Refinery", s.Scene);
            return s;
        }

        static DateTime Saved(string key) { return DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(key)); }

        [Fact]
        public void IronIsRefinedSpedUpBoughtAndCollectedOnceThenTheSwapShowsUranium()
        {
            var s = InRefinery();
            // With the starting 1000 iron ore, a slide of 100 can only buy 50 units, since each
            // unit takes 20 ore; 50 units take 87 minutes.
            s.Run("slide Amount 100");
            string chosen = s.Show();
            Assert.Contains("OreAmount: 1000", chosen);
            Assert.Contains("ResAmount: 50", chosen);
            Assert.Contains("RefineTime: 87 min", chosen);

            // Starting takes all 1000 ore at once, and the timer begins just under 87 minutes.
            s.Run("tap StartRefine");
            string running = s.Show();
            Assert.Contains("OreStock: 0", running);
            Assert.Matches(@"TimeLeft: 1:26:\d", running);

            // A watched ad takes 30 minutes off, from 1:26 to 0:56. The short waits give the ad
            // and the diamond finish time to complete before the panel is read.
            s.Run("tap AdSpeedUp");
            s.Wait(0.2f);
            Assert.Matches(@"TimeLeft: 0:56:\d", s.Show());

            // At 56 minutes left the finish costs one diamond, taking 20 to 19, and shows the 50
            // units ready.
            s.Run("tap DiamondSpeedUp");
            s.Wait(0.5f);
            string done = s.Show();
            Assert.Contains("Diamonds: 19", done);
            Assert.Contains("FinishRes: 50", done);

            // Collecting adds the 50 to the 500 iron resources. A second Collect adds nothing, so
            // a refine pays out once.
            s.Run("tap Collect");
            Assert.Contains("Res1: 550", s.Show());
            s.Run("tap Collect");
            Assert.Contains("Res1: 550", s.Show());

            // After the 1.2 s swap the panel refines uranium, where 100 stock ore gives 20 units
            // at the same slide, 5 ore a unit.
            s.Run("tap Swap");
            s.Wait(1.2f);
            s.Run("slide Amount 100");
            string uranium = s.Show();
            Assert.Contains("OreStock: 100", uranium);
            Assert.Contains("ResAmount: 20", uranium);
        }

        [Theory]
        [InlineData(5000, 150, "100", "149 min", 3000)]
        [InlineData(39, 5, "1", "2 min", 19)]
        [InlineData(0, 5, "0", "0 min", 0)]
        public void TheAmountIsCappedByTheOreAndAHundredAndItsOreIsTakenAtTheStart(int ore, int slide, string units, string time, int oreLeft)
        {
            // The unit count is the least of the slide, ore divided by 20 and rounded down, and
            // 100. 5000 ore at slide 150 gives 100 units using 2000 ore. 39 ore at slide 5 gives 1
            // unit using 20. 0 ore gives none. The ore leaves the saved count when the refine
            // starts.
            var s = InRefinery(ironOre: ore);
            s.Run("slide Amount " + slide);
            string chosen = s.Show();
            Assert.Contains("ResAmount: " + units, chosen);
            Assert.Contains("RefineTime: " + time, chosen);

            s.Run("tap StartRefine");
            Assert.Equal(oreLeft, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.IronOre));
            Assert.Contains("OreStock: " + oreLeft, s.Show());
        }

        [Theory]
        [InlineData(ShowResult.Finished, 30)]
        [InlineData(ShowResult.Skipped, 0)]
        public void OnlyAWatchedAdTakesThirtyMinutesOff(ShowResult result, int minutesOff)
        {
            var s = InRefinery();
            s.Run("slide Amount 50");
            s.Run("tap StartRefine");
            DateTime start = Saved(Start), finish = Saved(Finish);

            // NextResult decides how the next ad ends. Only Finished moves both saved times 30
            // minutes earlier, keeping the refine's length; Skipped leaves both untouched.
            Advertisement.NextResult = result;
            s.Run("tap AdSpeedUp");
            s.Wait(0.2f);
            Assert.Equal(start.AddMinutes(-minutesOff), Saved(Start));
            Assert.Equal(finish.AddMinutes(-minutesOff), Saved(Finish));
        }

        [Theory]
        [InlineData(5000, 20, "2", 18, true)]
        [InlineData(20, 20, "1", 19, true)]
        [InlineData(5000, 1, "2", 1, false)]
        public void DiamondsFinishAtOneForEachTwoHoursLeft(int ore, int diamonds, string price, int diamondsLeft, bool finished)
        {
            // The price is one diamond per started two hours left: 149 minutes costs 2, and 2
            // minutes costs 1. With only 1 diamond against a price of 2, nothing is taken and the
            // finish time stays.
            var s = InRefinery(ironOre: ore, diamonds: diamonds);
            s.Run("slide Amount 100");
            s.Run("tap StartRefine");
            DateTime finish = Saved(Finish);
            Assert.Contains("Cost: " + price, s.Show());

            s.Run("tap DiamondSpeedUp");
            s.Wait(0.5f);
            Assert.Equal(diamondsLeft, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Diamonds));
            Assert.Equal(finished, s.Show().Contains("[button] Collect"));
            // A finish moved more than a minute earlier shows that the diamond finish took effect.
            Assert.Equal(finished, Saved(Finish) < finish.AddMinutes(-1));
        }

        [Fact]
        public void ADiamondFinishEndsTheRefineOnce()
        {
            var s = InRefinery();
            s.Run("slide Amount 10");
            s.Run("tap StartRefine");
            s.Run("tap DiamondSpeedUp");
            s.Wait(0.5f);
            // The end_refine trigger must reach the RefineBack animator exactly once.
            Assert.Single(Session.Find("RefineBack").GetComponent<UnityEngine.Animator>().Triggers, "end_refine");
        }

        [Fact]
        public void TheCountdownTakesOffTheTimePlayedAndTheFinishShowsAtZero()
        {
            string prefs = Play.NewPrefs();
            Play.Prefs(prefs, () =>
            {
                // A one-unit refine that began 110 s ago and ends 10 s from now.
                PlayerPrefsUtility.SetEncryptedInt("IronRefineryQuantity", 1);
                PlayerPrefsUtility.SetEncryptedString(Start, DateTime.UtcNow.AddSeconds(-110).ToString());
                PlayerPrefsUtility.SetEncryptedString(Finish, DateTime.UtcNow.AddSeconds(10).ToString());
            });
            var s = InRefinery(prefs);
            // The saved times keep whole seconds, so 9 to 10 s are left at the start.
            s.Wait(5f);
            // Five seconds in, 3 to 5 seconds remain; five more reach zero and show Collect.
            Assert.Matches(@"TimeLeft: 0:0:[3-5]\.", s.Show());
            s.Wait(5f);
            Assert.Contains("[button] Collect", s.Show());
        }

        [Fact]
        public void ARefineSurvivesLeavingAndARestartAndIsFoundFinishedOnceItsTimeHasPassed()
        {
            string prefs = Play.NewPrefs();
            // A 10-unit refine lasts 20 minutes, so after the round trip through Base 19 minutes
            // and some seconds remain.
            var s = InRefinery(prefs);
            s.Run("slide Amount 10");
            s.Run("tap StartRefine");
            s.Run("tap Back");
            Play.ThroughLoader(s);
            Assert.Equal("Base", s.Scene);
            s.Run("tap Refinery");
            s.Wait(1f);
            Play.ThroughLoader(s);
            Assert.Matches(@"TimeLeft: 0:19:\d", s.Show());
            s.Run("quit");

            // The refine's 20 minutes pass while the app is shut.
            Play.Prefs(prefs, () =>
            {
                foreach (var key in new[] { Start, Finish })
                    PlayerPrefsUtility.SetEncryptedString(key, Saved(key).AddMinutes(-20).ToString());
            });
            s = InRefinery(prefs);
            // Reopened after its time, the refine shows 10 units finished, and collecting raises
            // iron resources from 500 to 510.
            Assert.Contains("FinishRes: 10", s.Show());
            s.Run("tap Collect");
            Assert.Contains("Res1: 510", s.Show());
        }
    }
}
