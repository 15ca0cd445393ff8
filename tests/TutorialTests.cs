// The first-run tutorial (job 13): the whole run through every scene, the buildings each Base phase
// opens, the resume from the last Base phase and the end flag.
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        static readonly string[] Buildings = { "Shop", "BattleField", "Mines", "Refinery" };

        /// <summary>A player who left the tutorial after reaching a Base phase, starting again.</summary>
        static Session At(int phase, string prefs = null)
        {
            prefs = prefs ?? Play.NewPrefs();
            Play.Prefs(prefs, () => PlayerPrefsUtility.SetEncryptedInt(RegistryManager.lastBasePhase, phase));
            var s = Play.Start(prefs);
            Play.ThroughLoader(s);
            return s;
        }

        static string Help() { var t = Session.Find("HelpText"); return t == null ? null : t.GetComponent<Text>().text; }
        static string Msg(string key) { return Localisation.instance.localDictionary[key]; }
        static bool Active(string name) { return Session.Find(name) != null; }
        static bool Locked(string button) { return !Session.Find(button).GetComponent<Button>().interactable; }
        static string Open() { return string.Join(" ", Buildings.Where(b => Session.Find(b).GetComponent<BoxCollider>().enabled)); }

        /// <summary>Taps the help panel through the messages that wait for a tap.</summary>
        static void Read(Session s)
        {
            while (Active("HelpTap")) s.Run("tap Help");
        }

        static void Go(Session s, string tap)
        {
            s.Run("tap " + tap);
            s.Wait(1f);
            Play.ThroughLoader(s);
        }

        [Theory]
        [InlineData(0, "", "Shop")]
        [InlineData(2, "BattleField", "BattleField")]
        [InlineData(5, "", "Mines")]
        [InlineData(7, "", "Refinery")]
        [InlineData(9, "", "Shop")]
        [InlineData(11, "BattleField", "BattleField")]
        [InlineData(13, "", "Shop BattleField Mines Refinery")]
        public void EachBasePhaseOpensOnlyItsBuildingOnceItsMessagesAreRead(int phase, string before, string after)
        {
            var s = At(phase);
            Assert.Equal(before, Open());
            Assert.Equal(phase == 11 ? null : Msg("phase_" + phase + "_0"), Help());
            Read(s);
            Assert.Equal(after, Open());
            if (phase < 13) Assert.True(Active(after + "Pointer"));
            Assert.Null(Session.Find("LotteryPanel"));
            Assert.Equal(phase == 13 ? 1 : 0, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.tutorialEnd));
        }

        [Fact]
        public void QuittingMidRefineResumesAtTheLastBasePhaseAndTheRefineryAtItsStep()
        {
            string prefs = Play.NewPrefs();
            var s = At(7, prefs);
            Read(s);
            Go(s, "Refinery");
            Read(s);
            s.Run("slide Amount 100");
            s.Run("tap StartRefine");
            Assert.Equal(Msg("phase_8_3"), Help());
            s.Run("quit");

            s = Play.Start(prefs);
            Play.ThroughLoader(s);
            Assert.Equal(Msg("phase_7_0"), Help());
            Assert.Equal("", Open());
            Read(s);
            Go(s, "Refinery");
            Assert.Equal(Msg("phase_8_3"), Help());
            Assert.True(Locked("Back"));
            s.Run("tap DiamondSpeedUp");
            Assert.Equal(Msg("phase_8_4"), Help());
            s.Run("tap Collect");
            Assert.Null(Help());
            Go(s, "Back");
            Assert.Equal(Msg("phase_9_0"), Help());
            Assert.Equal(9, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.lastBasePhase));
        }

        [Fact]
        public void AfterTheEndTheTutorialNeverReturnsAndTheLotteryOpens()
        {
            string prefs = Play.NewPrefs();
            var s = At(13, prefs);
            Read(s);
            Go(s, "Mines");
            Assert.False(Locked("Back"));
            Go(s, "Back");
            Assert.Null(Help());
            Assert.NotNull(Session.Find("LotteryPanel"));
            s.Run("quit");

            s = Play.Start(prefs);
            Play.ThroughLoader(s);
            Assert.Null(Help());
            Assert.Equal("Shop BattleField Mines Refinery", Open());
            Assert.NotNull(Session.Find("LotteryPanel"));
        }
    }
}
