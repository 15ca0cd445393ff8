// The Mine (with its rewarded ad): taps and miners, the wagon, floors, upgrades,
// the ad multiplier and the ore mined while away.
using System;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MineTests
    {
        /// <summary>
        /// Makes a new prefs set and lets the optional setup write into it. It then enters through
        /// "Mines" and checks that the scene reached is named "Mine".
        /// </summary>
        static Session InMine(Action before = null)
        {
            string prefs = Play.NewPrefs();
            // The setup must run before Play.Into, because the tests below expect the Mine to use
            // these saved values, such as the away time, as it opens.
            if (before != null) Play.Prefs(prefs, before);
            var s = Play.Into("Mines", prefs);
            Assert.Equal("Mine", s.Scene);
            return s;
        }

        /// <summary>No ore mined between the saved visit and now, and no damage left on the blocks.</summary>
        static void Still()
        {
            // The near-zero miners rate makes almost nothing while away, and the zero health
            // carries no damage over, so the counts in a test come from what it does in the scene.
            PlayerPrefsUtility.SetEncryptedFloat("IronMinersDPS", 1e-8f);
            PlayerPrefsUtility.SetEncryptedFloat("IronHealth", 0f);
        }

        /// <summary>
        /// Strips trailing percent signs before parsing, so "90%" reads as 90; text that is not a
        /// whole number throws.
        /// </summary>
        static int Num(string name) { return int.Parse(Play.Text(name).TrimEnd('%')); }
        /// <summary>
        /// Reads whether the named button accepts taps, as its Button's interactable flag.
        /// </summary>
        static bool Open(string button) { return Session.Find(button).GetComponent<Button>().interactable; }
        /// <summary>
        /// Saves the moment that many seconds before now as text under key; 600 stores ten minutes
        /// ago.
        /// </summary>
        static void Ago(string key, int seconds, DateTime now) { PlayerPrefsUtility.SetEncryptedString(key, now.AddSeconds(-seconds).ToString()); }

        [Fact]
        public void TapsAndMinersFillTheWagonAcrossFloorsUpgradesTheAdAndTimeAway()
        {
            var s = InMine();
            // Five taps break exactly one block, so the damage percentage ends within a point or
            // two of where it began.
            int start = Num("IronHealth");
            for (int i = 0; i < 5; i++) s.Run("tap");
            Assert.Equal("1", Play.Text("IronCollected"));
            Assert.InRange(Num("IronHealth") - start, -1, 2);
            int pct = Num("IronHealth");
            // Three seconds with no taps still raise the percentage, because the miners hit on
            // their own.
            s.Run("wait 3");
            Assert.True(Num("IronHealth") > pct);

            // Collecting moves the wagon's one ore onto the 1000 already held and empties the
            // wagon.
            s.Run("tap CollectIron");
            Assert.Equal("1001", Play.Text("Ore"));
            Assert.Equal("0", Play.Text("IronCollected"));

            // A capacity level paid with resources doubles capacity to 200 and takes 1000 of the
            // 30000 credits, the level-1 price seen in UpgradesCostMoreEachLevelUpToFive.
            s.Run("tap Upgrade");
            s.Run("tap UpgradeCapacity");
            s.Run("tap PayResources");
            Assert.Equal("200", Play.Text("Capacity"));
            Assert.Equal("29000", Play.Text("Credits"));
            s.Run("tap UpgradeClose");

            // After 1.1 s of the ad's 180 s window the countdown reads 179 or 180. A tap then
            // moves the percentage about twice a plain tap's share, which five taps per block put
            // near 20. The difference is taken modulo 100 in case that tap broke the block.
            s.Run("tap Double");
            s.Run("wait 1.1");
            Assert.InRange(Num("CountdownText"), 179, 180);
            pct = Num("IronHealth");
            s.Run("tap");
            Assert.InRange((Num("IronHealth") - pct + 100) % 100, 39, 44);

            // The Down arrow stays disabled during the 3-second move. The camera then sits 20
            // units lower, where Ore shows 100 and a tap moves the uranium percentage by about 20.
            s.Run("tap Down");
            Assert.False(Open("Down"));
            s.Run("wait 3.2");
            Assert.True(Open("Down"));
            Assert.Equal(-20f, Camera.main.transform.position.y);
            Assert.Equal("100", Play.Text("Ore"));
            pct = Num("UraniumHealth");
            s.Run("tap");
            Assert.InRange(Num("UraniumHealth") - pct, 19, 22);
            // Going back up returns the camera to 0 and the Ore text to the iron floor's 1001.
            s.Run("tap Up");
            s.Run("wait 3.2");
            Assert.Equal(0f, Camera.main.transform.position.y);
            Assert.Equal("1001", Play.Text("Ore"));

            // Leaving through Back saves the visit. Moving both the visit and the ad start back
            // 600 s makes the Mine see ten minutes away, with the ad window unchanged relative to
            // the visit.
            s.Run("tap Back");
            Play.ThroughLoader(s);
            Assert.Equal("Base", s.Scene);
            int collected = PlayerPrefsUtility.GetEncryptedInt("IronOreCollected");
            foreach (var key in new[] { RegistryManager.LastMineVisit, "StartMultiplier" })
                PlayerPrefsUtility.SetEncryptedString(key, DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(key)).AddSeconds(-600).ToString());
            s.Run("tap Mines");
            s.Wait(1f);
            Play.ThroughLoader(s);
            // Those ten minutes add 6 to 9 ore to the wagon, counted from what was saved on
            // leaving.
            Assert.InRange(Num("IronCollected") - collected, 6, 9);
        }

        // The tap that leaves the loading screen ends in the Mine, so it is the first hit.
        [Theory]
        [InlineData(1, 4, "0", "90%")]
        [InlineData(1, 5, "1", "10%")]
        [InlineData(3, 2, "1", "30%")]
        [InlineData(3, 3, "1", "90%")]
        public void ABlockBreaksIntoOneOrePerHealthsWorthOfTaps(int touchLevel, int taps, string ore, string left)
        {
            // Still leaves taps and the live miners as the only damage, and the touch level sets
            // each tap's share. At level 3 the first ore comes after fewer taps than at level 1.
            var s = InMine(() => { Still(); PlayerPrefsUtility.SetEncryptedInt("IronTouchLevel", touchLevel); });
            for (int i = 0; i < taps; i++) s.Run("tap");
            // IronCollected counts the ore in the wagon, and IronHealth is the percentage shown
            // for the current block.
            Assert.Equal(ore, Play.Text("IronCollected"));
            Assert.Equal(left, Play.Text("IronHealth"));
        }

        [Fact]
        public void AFullWagonTakesNoMoreUntilCollected()
        {
            // With 99 in a wagon of 100, ten taps add only one ore. The extra taps are not held
            // back, since the wagon restarts from 0 after collecting.
            var s = InMine(() => { Still(); PlayerPrefsUtility.SetEncryptedInt("IronOreCollected", 99); });
            for (int i = 0; i < 10; i++) s.Run("tap");
            Assert.Equal("100", Play.Text("IronCollected"));

            s.Run("tap CollectIron");
            Assert.Equal("1100", Play.Text("Ore"));
            Assert.Equal("0", Play.Text("IronCollected"));
            // CollectedAmount shows the last haul of 100. The collect button closes while the
            // wagon is empty and reopens once one ore arrives.
            Assert.Equal("100", Play.Text("CollectedAmount"));
            Assert.False(Open("CollectIron"));
            for (int i = 0; i < 4; i++) s.Run("tap");
            Assert.Equal("1", Play.Text("IronCollected"));
            Assert.True(Open("CollectIron"));
        }

        [Theory]
        [InlineData(600, 0.1f, 0f, 0, 6)]
        [InlineData(595, 0.1f, 5f, 0, 6)]
        [InlineData(86400, 0.1f, 0f, 0, 100)]
        [InlineData(40, 1f, 0f, 100, 8)]
        [InlineData(100, 1f, 0f, 200, 18)]
        [InlineData(100, 1f, 0f, 400, 10)]
        [InlineData(1, 0.1f, 5f, 10, 0)]
        public void TimeAwayIsMinedAtTheSavedRateAndTheAdsWindow(int away, float rate, float dealt, int adAgo, int ore)
        {
            // Away damage is the seconds away times the saved rate, doubled for the part inside
            // the ad's 180 s window, plus the damage already dealt. Each 10 damage is one ore, up
            // to the wagon's 100. 600×0.1 gives 6, and 59.5+5 also gives 6. A day away hits the
            // cap. An ad 100 s old covers all 40 s: 80 gives 8. An ad 200 s old covers 80 of 100
            // s: 160+20 gives 18. An ad 400 s old gives 10. 0.2+5 gives 0.
            InMine(() =>
            {
                var now = DateTime.UtcNow;
                Ago(RegistryManager.LastMineVisit, away, now);
                // With adAgo 0 no ad start is saved at all.
                if (adAgo > 0) Ago("StartMultiplier", adAgo, now);
                PlayerPrefsUtility.SetEncryptedFloat("IronMinersDPS", rate);
                PlayerPrefsUtility.SetEncryptedFloat("IronHealth", dealt);
            });
            Assert.Equal(ore.ToString(), Play.Text("IronCollected"));
        }

        [Theory]
        [InlineData(100, 0, true, "60%")]
        [InlineData(178, 3.5f, false, "40%")]
        [InlineData(400, 0, false, "30%")]
        public void TheAdsMultiplierLastsTheRestOfItsWindowOnTheNextVisit(int adAgo, float wait, bool counting, string afterTap)
        {
            // The visit is saved 10 s after the ad began, so the ad window covers the whole away
            // time in every row.
            var s = InMine(() =>
            {
                Still();
                PlayerPrefsUtility.SetEncryptedInt("IronMinersDamageLevel", 0);
                var now = DateTime.UtcNow;
                Ago("StartMultiplier", adAgo, now);
                Ago(RegistryManager.LastMineVisit, adAgo - 10, now);
            });
            // An ad 100 s old leaves 80 s of its 180 s window, so the countdown reads 78 to 80
            // once the Mine opens.
            if (counting) Assert.InRange(Num("CountdownText"), 78, 80);
            // In the 178 s row the window runs out 2 s into the 3.5 s wait, so the countdown is
            // gone and the tap is not doubled. The 100 s row's doubled tap shows 60%.
            s.Wait(wait);
            Assert.Equal(counting, Session.Find("CountdownText") != null);
            s.Run("tap");
            Assert.Equal(afterTap, Play.Text("IronHealth"));
        }

        [Fact]
        public void ASecondAdKeepsTapsDoubledForItsWholeWindow()
        {
            var s = InMine(() => { Still(); PlayerPrefsUtility.SetEncryptedInt("IronMinersDamageLevel", 0); });
            // The second ad is bought 90 s into the first. 175 s later the first window has ended
            // at 180 s, but the second still has 5 s left, so the tap still moves about 40.
            s.Run("tap Double");
            s.Run("wait 90");
            s.Run("tap Double");
            s.Run("wait 175");
            int pct = Num("IronHealth");
            s.Run("tap");
            Assert.InRange((Num("IronHealth") - pct + 100) % 100, 39, 41);
        }

        [Fact]
        public void TheMinersHitAtTheirSpeedLevelsRateForTheirDamageLevelsDamage()
        {
            var s = InMine(() => { Still(); PlayerPrefsUtility.SetEncryptedInt("IronMinersSpeedLevel", 5); });
            // The fill is read before and after a quarter second in which only the miners can hit.
            float fill = Play.Fill("IronProgress");
            s.Run("wait 0.25");
            // Two miners at 5 hits a second, each hit 0.1 of the block's 10: one or two hits each.
            Assert.InRange(Play.Fill("IronProgress") - fill, 0.015f, 0.045f);
        }

        [Theory]
        [InlineData("UpgradeCapacity", "IronCapacityLevel", 1, "PayResources", 30000, 1)]
        [InlineData("UpgradeMinersDamage", "IronMinersDamageLevel", 2, "PayDiamonds", 30000, 3)]
        [InlineData("UpgradeMinersSpeed", "IronMinersSpeedLevel", 3, "PayResources", 30000, 6)]
        [InlineData("UpgradeTouchPower", "IronTouchLevel", 4, "PayResources", 30000, 10)]
        [InlineData("UpgradeCapacity", "IronCapacityLevel", 1, "PayResources", 999, 1)]
        public void UpgradesCostMoreEachLevelUpToFive(string button, string key, int level, string pay, int credits, int cost)
        {
            // The price unit grows 1, 3, 6 and 10 for levels 1 to 4, and each currency is a
            // multiple of it: credits ×1000, iron ×10, uranium ×1, diamonds ×1.25 rounded down.
            // Level 4 therefore shows 10000, 100, 10 and 12.
            var s = InMine(() =>
            {
                PlayerPrefsUtility.SetEncryptedInt(key, level);
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Credits, credits);
            });
            s.Run("tap Upgrade");
            s.Run("tap " + button);
            Assert.Equal((cost * 1000).ToString(), Play.Text("PayCredits"));
            Assert.Equal((cost * 10).ToString(), Play.Text("PayRes1"));
            Assert.Equal(cost.ToString(), Play.Text("PayRes2"));
            Assert.Equal(((int)(cost * 1.25f)).ToString(), Play.Text("PayDiamondsAmount"));
            s.Run("tap " + pay);

            // Success is judged from credits alone, which fits these rows: the diamond row also
            // holds 20 diamonds against a price of 3, and the 999-credit row can pay nothing.
            bool paid = credits >= cost * 1000;
            bool resources = paid && pay == "PayResources";
            Assert.Equal(level + (paid ? 1 : 0), PlayerPrefsUtility.GetEncryptedInt(key));
            Assert.Equal((credits - (resources ? cost * 1000 : 0)).ToString(), Play.Text("Credits"));
            // The starting 500 iron, 40 uranium and 20 diamonds drop only for the payment chosen.
            Assert.Equal((500 - (resources ? cost * 10 : 0)).ToString(), Play.Text("Res1"));
            Assert.Equal((40 - (resources ? cost : 0)).ToString(), Play.Text("Res2"));
            Assert.Equal((20 - (paid && !resources ? (int)(cost * 1.25f) : 0)).ToString(), Play.Text("Diamonds"));
            // The button stays open while the new level is under 5, so taking level 4 to 5 closes
            // it.
            Assert.Equal(level + (paid ? 1 : 0) < 5, Open(button));
        }

        [Theory]
        [InlineData(0, "Up")]
        [InlineData(1, "Down")]
        public void NeitherArrowLeadsPastTheLastFloor(int floorsDown, string arrow)
        {
            // Only two floors exist: from the top, Up goes nowhere, and one floor down, Down goes
            // nowhere. The camera stays, Ore keeps its value, and both arrows are open again after
            // the wait.
            var s = InMine();
            for (int i = 0; i < floorsDown; i++) { s.Run("tap Down"); s.Run("wait 3.2"); }
            string ore = Play.Text("Ore");
            s.Run("tap " + arrow);
            s.Run("wait 3.2");
            Assert.Equal(-20f * floorsDown, Camera.main.transform.position.y);
            Assert.Equal(ore, Play.Text("Ore"));
            Assert.True(Open("Up") && Open("Down"));
        }
    }
}
