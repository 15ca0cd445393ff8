/*
 * Drives the game from a cold start through the Preloader into Base. It checks the first-start
 * resources, the language picked from the system locale, and that a value saved before quitting
 * survives a second start that reuses the same prefs.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsATipThenOpensBaseWithTheDefaults()
        {
            var s = Play.Start();
            string loading = s.Show();
            Assert.Equal("Preloader", s.Scene);
            Assert.Matches(@"Tip: \S+", loading);
            Assert.DoesNotContain("TapText", loading);

            // The tap prompt appears only after the loader has waited, so the tip check above runs
            // before this wait.
            s.Run("wait 2");
            Assert.Contains("TapText: Tap", s.Show());
            s.Run("tap");
            s.Run("wait 0.2");

            string shown = s.Show();
            Assert.Equal("Base", s.Scene);
            Assert.Contains("Credits: 30000", shown);
            Assert.Contains("Diamonds: 20", shown);
            Assert.Contains("Res1: 500", shown);
            Assert.Contains("Res2: 40", shown);
        }

        [Fact]
        public void ARussianSystemGetsRussianTextsOnTheFirstStart()
        {
            // LC_ALL is process-wide, so the finally block sets it back and later tests do not
            // start in Russian.
            System.Environment.SetEnvironmentVariable("LC_ALL", "ru_RU.UTF-8");
            try
            {
                var s = Play.Start();
                s.Run("wait 2");
                Assert.Contains("TapText: Коснитесь", s.Show());
                Assert.Equal("RU", PlayerPrefsUtility.GetString(RegistryManager.localization));
            }
            finally { System.Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8"); }
        }

        [Fact]
        public void ASecondStartKeepsWhatWasSaved()
        {
            string prefs = Play.NewPrefs();
            var first = Play.AtBase(prefs);
            // The second start reuses this prefs string, so this value is expected to outlast the
            // quit and the loader.
            PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Credits, 1234);
            first.Run("quit");

            var second = Play.Start(prefs);
            Play.ThroughLoader(second);
            Assert.Contains("Credits: 1234", second.Show());
        }
    }
}
