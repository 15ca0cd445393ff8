// Base: the buildings, the daily lottery and the settings, played through the host.
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the Base scene through a host Session with text commands (tap, wait, key, quit) and
    /// checks the text dump from Show, the camera Animator's triggers and the saved prefs. At
    /// writes a lottery date and a diamond count into a prefs store before entering Base, and
    /// AtLottery backdates that date a day so the lottery opens, then starts it and waits out the
    /// shuffle. Tests of saved state quit and enter again from the same prefs string, so what they
    /// assert must survive a restart.
    /// </summary>
    public class BaseTests
    {
        /// <summary>In Base after the tutorial, the lottery last played at a given UTC time (today: shut).</summary>
        static Session At(string prefs = null, DateTime? lotteryDate = null, int diamonds = 20)
        {
            // With no prefs given, a fresh store is made; Play.Prefs runs the setup against it
            // before AtBase loads the scene from it.
            prefs = prefs ?? Play.NewPrefs();
            Play.Prefs(prefs, () =>
            {
                // The date is saved as the ToString of a UTC time; the default of now counts as
                // already played today, so the lottery stays shut.
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.LotteryDate, (lotteryDate ?? DateTime.UtcNow).ToString());
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Diamonds, diamonds);
            });
            return Play.AtBase(prefs);
        }

        static Session AtLottery(int diamonds = 20)
        {
            // A date one day back makes this the day's first visit, so the panel opens; the 6 s
            // wait covers the shuffle, which the main lottery test sees finished at 0.6 + 5.4 s.
            var s = At(null, DateTime.UtcNow.AddDays(-1), diamonds);
            s.Run("tap LotteryStart");
            s.Wait(6f);
            return s;
        }

        /// <summary>
        /// The music source is read off the SoundFXPlayer object, so the settings test can see
        /// whether the base music plays.
        /// </summary>
        static AudioSource Music() { return Session.Find("SoundFXPlayer").GetComponent<SoundFXPlayer>().source; }

        [Theory]
        [InlineData("Shop", "onShop", "Shop")]
        [InlineData("BattleField", "onMission", "LevelChoser")]
        [InlineData("Mines", "onMine", "Mine")]
        [InlineData("Refinery", "onRefinery", "Refinery")]
        public void TappingABuildingMovesTheCameraAndLoadsItsScene(string building, string trigger, string scene)
        {
            var s = At();
            s.Run("tap " + building);
            // Exactly one trigger, the building's own, must reach the camera Animator.
            Assert.Equal(new[] { trigger }, Camera.main.GetComponent<Animator>().Triggers);
            s.Wait(1f);
            // The tap prompt appears a second after the camera starts moving, before the loader
            // runs.
            Assert.Contains("TapText: Tap", s.Show());
            Play.ThroughLoader(s);
            Assert.Equal(scene, s.Scene);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BuildingsIgnoreTapsWhileAPanelIsOpen(bool lottery)
        {
            // True backdates the date so the lottery panel is open; false opens the settings panel
            // instead, and either must block all four buildings.
            var s = lottery ? At(null, DateTime.UtcNow.AddDays(-1)) : At();
            if (!lottery) s.Run("tap SettingsButton");
            foreach (var building in new[] { "Shop", "BattleField", "Mines", "Refinery" }) s.Run("tap " + building);
            s.Wait(1.5f);
            // 1.5 s is longer than the 1 s the tap prompt needs in the test above, so no trigger
            // and no TapText means the taps were ignored.
            Assert.Empty(Camera.main.GetComponent<Animator>().Triggers);
            Assert.DoesNotContain("TapText", s.Show());
        }

        [Fact]
        public void TheFirstVisitOfADayOpensTheLotteryWhoseShuffledCardPaysOnce()
        {
            string prefs = Play.NewPrefs();
            var s = At(prefs, DateTime.UtcNow.AddDays(-1));
            var cards = Enumerable.Range(1, 9).Select(i => Session.Find("Lottery/" + i).transform).ToArray();
            var starts = cards.Select(c => c.position).ToArray();
            s.Run("tap LotteryStart");
            s.Wait(0.6f);
            Assert.Contains("Prize2: 1k\n", s.Show());
            s.Wait(5.4f);
            Assert.Equal(9, UnityEngine.Object.FindObjectOfType<Lottery>().getCounter());
            // Each card maps to the index of a start position within 5 units of where it ended;
            // nine distinct non-negative indexes mean the cards end on a reordering of the nine
            // starting slots.
            var slots = cards.Select(c => Array.FindIndex(starts, p => Vector3.Distance(p, c.position) <= 5f)).ToArray();
            Assert.Equal(9, slots.Where(i => i >= 0).Distinct().Count());
            Assert.DoesNotContain("Prize2: 1k\n", s.Show());

            // Card 8 pays 1 diamond, so the 20 set by At becomes 21.
            s.Run("tap Lottery/8");
            s.Wait(1f);
            string shown = s.Show();
            Assert.Contains("Prize8: 1\n", shown);
            Assert.Contains("Diamonds: 21", shown);
            s.Run("tap LotteryClose");
            s.Run("quit");

            // Starting again from the same prefs on the same UTC day must not reopen the lottery
            // and must keep the 21 diamonds.
            var again = Play.Start(prefs);
            Play.ThroughLoader(again);
            Assert.Null(Session.Find("LotteryPanel"));
            Assert.Contains("Diamonds: 21", again.Show());
        }

        [Theory]
        [InlineData(-1, true)]
        [InlineData(0, false)]
        public void TheLotteryOpensOnceAUtcDay(int secondsFromMidnight, bool opens)
        {
            // One second before today's UTC midnight falls on yesterday, so the lottery opens;
            // exactly midnight is today, so it stays shut.
            At(null, DateTime.UtcNow.Date.AddSeconds(secondsFromMidnight));
            Assert.Equal(opens, Session.Find("LotteryPanel") != null);
        }

        [Theory]
        [InlineData("2", "Credits: 31000")]
        [InlineData("3", "Credits: 35000")]
        [InlineData("4", "Res1: 520")]
        [InlineData("5", "Res1: 540")]
        [InlineData("6", "Res2: 45")]
        [InlineData("7", "Res2: 50")]
        [InlineData("9", "Diamonds: 25")]
        public void ACardPaysThePrizeOfItsNumber(string card, string shown)
        {
            // Credits start at 30000, so card 2 adds 1000 and card 3 adds 5000; card 9 takes the
            // 20 diamonds to 25.
            var s = AtLottery();
            s.Run("tap Lottery/" + card);
            Assert.Contains(shown, s.Show());
        }

        [Fact]
        public void ACardTappedInTheNextRoundsPreviewOpensNothing()
        {
            var s = At(null, DateTime.UtcNow.AddDays(-1));
            // F is pressed before the round starts; in the next round a card tapped 0.3 s in,
            // while the prizes still show, must pay nothing, so diamonds stay 20.
            s.Run("key F");
            s.Wait(6f);
            s.Run("tap LotteryStart");
            s.Wait(0.3f);
            s.Run("tap Lottery/8");
            Assert.Contains("Diamonds: 20", s.Show());
        }

        [Theory]
        [InlineData("LotteryDiamonds", 20, ShowResult.Finished, true, "Diamonds: 19")]
        [InlineData("LotteryDiamonds", 0, ShowResult.Finished, false, "Diamonds: 0")]
        [InlineData("LotteryAds", 20, ShowResult.Finished, true, "Diamonds: 20")]
        [InlineData("LotteryAds", 20, ShowResult.Skipped, false, "Diamonds: 20")]
        public void OneMoreCardOnlyOnceForADiamondOrAFinishedAd(string button, int diamonds, ShowResult ad, bool unlocked, string shown)
        {
            var s = AtLottery(diamonds);
            s.Run("tap Lottery/1");
            // The ad result is set before the tap; a diamond costs one (20 to 19) and fails at 0,
            // while an ad is free but only a Finished result unlocks.
            Advertisement.NextResult = ad;
            s.Run("tap " + button);
            Assert.Contains(shown, s.Show());
            // Card 5 stands for the cards left after card 1; it becomes tappable only when the
            // extra pick was granted.
            Assert.Equal(unlocked, Session.Find("Lottery/5").GetComponent<UnityEngine.UI.Button>().IsInteractable());
            if (!unlocked) return;

            s.Run("tap Lottery/5");
            string after = s.Show();
            // After the second pick the used button is locked, the other one is listed with
            // nothing after its name (no "(locked)"), and the remaining cards such as 6 are
            // locked.
            Assert.Contains("[button] " + button + " (locked)", after);
            Assert.Contains("[button] " + (button == "LotteryAds" ? "LotteryDiamonds" : "LotteryAds") + "\n", after);
            Assert.Contains("[button] 6 (locked)", after);
        }

        [Fact]
        public void SettingsTurnTheMusicOffForGoodAndSwitchToRussian()
        {
            string prefs = Play.NewPrefs();
            var s = At(prefs);
            Assert.True(Music().isPlaying);
            Assert.Equal("baseMusic", Music().clip.name);

            // The switch to Russian shows on the settings panel at once and later on the tap
            // prompt; the music stays off when Base is entered again from the same prefs.
            s.Run("tap SettingsButton");
            Assert.Contains("MusicText: Music", s.Show());
            s.Run("tap RU");
            Assert.Contains("MusicText: Музыка", s.Show());
            s.Run("tap MusicToggle");
            Assert.False(Music().isPlaying);
            s.Run("tap SettingsClose");
            s.Run("tap Mines");
            s.Wait(1f);
            Assert.Contains("TapText: Коснитесь", s.Show());
            s.Run("quit");

            At(prefs);
            Assert.False(Music().isPlaying);
        }
    }
}
