// The first-run tutorial: the whole run through every scene, the buildings each Base phase
// opens, the resume from the last Base phase and the end flag.
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit builds a fresh instance for each test, so the seen list never carries messages from
    /// one test into another.
    /// </summary>
    public class TutorialTests
    {
        /// <summary>
        /// Open joins the enabled buildings in this order, so expected strings such as "Shop
        /// BattleField Mines Refinery" follow it.
        /// </summary>
        static readonly string[] Buildings = { "Shop", "BattleField", "Mines", "Refinery" };

        /// <summary>A player who left the tutorial after reaching a Base phase, starting again.</summary>
        static Session At(int phase, string prefs = null)
        {
            prefs = prefs ?? Play.NewPrefs();
            // The phase is written into the prefs before the game starts, so the loader reads it
            // as the last Base phase reached.
            Play.Prefs(prefs, () => PlayerPrefsUtility.SetEncryptedInt(RegistryManager.lastBasePhase, phase));
            var s = Play.Start(prefs);
            Play.ThroughLoader(s);
            return s;
        }

        /// <summary>
        /// Returns null when no HelpText object is found, which the tests treat as no tutorial
        /// message showing.
        /// </summary>
        static string Help() { var t = Session.Find("HelpText"); return t == null ? null : t.GetComponent<Text>().text; }
        static string Msg(string key) { return Localisation.instance.localDictionary[key]; }
        static bool Active(string name) { return Session.Find(name) != null; }
        /// <summary>
        /// A control counts as locked when its Button is not interactable, not when it is hidden.
        /// </summary>
        static bool Locked(string button) { return !Session.Find(button).GetComponent<Button>().interactable; }
        /// <summary>
        /// A building counts as open when its BoxCollider is enabled. An empty string means none is
        /// open.
        /// </summary>
        static string Open() { return string.Join(" ", Buildings.Where(b => Session.Find(b).GetComponent<BoxCollider>().enabled)); }

        /// <summary>Taps the help panel through the messages that wait for a tap.</summary>
        static void Read(Session s)
        {
            // Stops once HelpTap is gone, and after nine taps at most, so a message that never
            // clears cannot loop forever.
            for (int i = 0; i < 9 && Active("HelpTap"); i++) s.Run("tap Help");
        }

        void Go(Session s, string tap)
        {
            // Every scene change goes through this sequence: tap the target, wait 1.2 seconds, tap
            // anywhere, then let it settle.
            Do(s, "tap " + tap, "wait 1.2", "tap", "wait 0.2");
        }

        readonly List<string> seen = new List<string>();

        /// <summary>Runs commands, noting each new help message that shows.</summary>
        void Do(Session s, params string[] commands)
        {
            foreach (var c in commands)
            {
                s.Run(c);
                string help = Help();
                // A message is added only when it differs from the last one noted, so one message
                // showing across several commands counts once.
                if (help != null && (seen.Count == 0 || seen[seen.Count - 1] != help)) seen.Add(help);
            }
        }

        /// <summary>Plays on (with the stick and fire as they are) until done, through the reward popups and the next waves.</summary>
        void Fight(Session s, Func<bool> done)
        {
            // Gives up after 120 half-second steps, which is 60 seconds of play. The caller's
            // assertions then fail if done never became true.
            for (int i = 0; i < 120 && !done(); i++)
            {
                Do(s, "wait 0.5");
                // The reward panel takes a tap, a three-second wait and a second tap to clear.
                if (Active("RewardPanel(Clone)")) Do(s, "tap RewardPanel(Clone)", "wait 3", "tap RewardPanel(Clone)");
                if (Active("NextWave")) Do(s, "tap NextWave");
            }
        }

        [Fact]
        public void ANewPlayerIsLedThroughEverySceneWithEveryMessageInOrder()
        {
            // A fixed seed makes Random draw the same values on every run, so the fights play out
            // alike.
            UnityEngine.Random.InitState(1);
            var s = Play.Start();
            Do(s, "wait 0.2", "tap", "wait 0.2", "tap Help", "tap Help", "tap Help");
            Go(s, "Shop");
            Do(s, "tap Buy", "tap PayResources", "swipe down", "wait 1");
            // Exit is still locked after the first purchase.
            Assert.True(Locked("Exit"));
            Do(s, "tap Buy", "tap PayResources");
            Go(s, "Exit");
            Go(s, "BattleField");
            Do(s, "tap Help", "tap Mission0", "tap Help", "tap Help", "tap Help");
            Assert.True(Locked("StartMission"));
            Do(s, "tap Help");
            Go(s, "StartMission");
            Do(s, "tap Help");
            // The fire button is not shown yet at this step.
            Assert.False(Active("FireButton"));
            Do(s, "stick 1", "wait 0.1", "stick 0", "fire on", "wait 0.1", "fire off", "key R", "wait 2", "tap Swap",
                "tap Help", "tap Help", "tap Help", "tap Help", "stick 1", "fire on");
            // The stick and fire stay held while Fight waits for the OnBase button to appear.
            Fight(s, () => Active("OnBase"));
            Assert.True(Locked("OnBase"));
            Do(s, "stick 0", "fire off", "tap Help");
            Go(s, "OnBase");
            Do(s, "tap Help", "tap Help");
            Go(s, "Mines");
            Do(s, "tap Help");
            // Taps anywhere, up to twenty times, until CollectIron becomes interactable.
            for (int i = 0; i < 20 && Locked("CollectIron"); i++) Do(s, "tap");
            Do(s, "tap CollectIron", "tap Help", "tap Help");
            Assert.True(Locked("Back"));
            Do(s, "tap Help");
            Go(s, "Back");
            Do(s, "tap Help", "tap Help");
            Go(s, "Refinery");
            Do(s, "tap Help", "slide Amount 100", "tap StartRefine", "tap DiamondSpeedUp", "tap Collect");
            Go(s, "Back");
            Do(s, "tap Help", "tap Help");
            Go(s, "Shop");
            Do(s, "tap DamageUpgrade", "tap PayResources", "swipe right", "wait 1");
            foreach (var booster in new[] { "Quake", "FireBarrel", "IcyShower" })
            {
                // ExitBoosters stays locked before each of the three booster purchases, so it
                // opens only after the last one.
                Assert.True(Locked("ExitBoosters"));
                Do(s, "tap " + booster + "Buy", "tap PayResources");
            }
            Go(s, "ExitBoosters");
            Go(s, "BattleField");
            Do(s, "tap Mission1", "tap Help", "tap Help");
            Go(s, "StartMission");
            Do(s, "tap Help", "tap Help");
            foreach (var booster in new[] { "Quake", "FireBarrel", "IcyShower" })
            {
                // Exactly one booster button is unlocked at a time, in the order Quake,
                // FireBarrel, IcyShower.
                Assert.Equal(booster, string.Join(" ", new[] { "Quake", "FireBarrel", "IcyShower" }.Where(b => !Locked(b))));
                Do(s, "tap " + booster);
                // Fights until a help message shows, then taps the same booster again.
                Fight(s, () => Active("HelpText"));
                Do(s, "tap " + booster);
            }
            Do(s, "tap Help", "stick 1", "fire on");
            Fight(s, () => Active("OnBase"));
            Do(s, "stick 0", "fire off");
            Go(s, "OnBase");
            Do(s, "tap Help", "tap Help");

            // Every localisation entry whose key starts with phase_ must have shown, in the
            // dictionary's enumeration order, with none missing or extra.
            var all = Localisation.instance.localDictionary.Where(kv => kv.Key.StartsWith("phase_")).Select(kv => kv.Value);
            Assert.Equal(all, seen);
            Assert.Equal("Shop BattleField Mines Refinery", Open());
            Assert.Equal(1, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.tutorialEnd));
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
            // For example, phase 2 starts with BattleField already open and, once its messages are
            // read, still has only BattleField open.
            var s = At(phase);
            Assert.Equal(before, Open());
            // Phase 11 starts with no help message. Every other phase starts on its first message,
            // phase_N_0.
            Assert.Equal(phase == 11 ? null : Msg("phase_" + phase + "_0"), Help());
            Read(s);
            Assert.Equal(after, Open());
            // Each phase before 13 points at its building, for example ShopPointer at phase 0.
            if (phase < 13) Assert.True(Active(after + "Pointer"));
            // No lottery panel appears at any of these phases, not even at 13 once its messages
            // are read.
            Assert.Null(Session.Find("LotteryPanel"));
            // Only reading phase 13 sets tutorialEnd to 1.
            Assert.Equal(phase == 13 ? 1 : 0, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.tutorialEnd));
        }

        /// <summary>
        /// The before steps are split on semicolons. shown is the message expected on re-entering
        /// the building, and next is the one expected after tapping control.
        /// </summary>
        [Theory]
        [InlineData(0, "Shop", "tap Buy;tap PayResources", "phase_1_0", "Buy", "phase_1_1")]
        [InlineData(7, "Refinery", "tap Help;slide Amount 100;tap StartRefine", "phase_8_3", "DiamondSpeedUp", "phase_8_4")]
        public void QuittingMidPhaseResumesAtTheLastBasePhaseAndTheSceneAtItsStep(int phase, string building, string before, string shown, string control, string next)
        {
            string prefs = Play.NewPrefs();
            var s = At(phase, prefs);
            Read(s);
            Go(s, building);
            foreach (var c in before.Split(';')) s.Run(c);
            s.Run("quit");

            // The same prefs are reused, so the restart sees what was saved before the quit.
            s = Play.Start(prefs);
            Play.ThroughLoader(s);
            // After the restart, the help goes back to the first message of the saved Base phase
            // with no building open, while the building resumes at the step reached before
            // quitting.
            Assert.Equal(Msg("phase_" + phase + "_0"), Help());
            Assert.Equal("", Open());
            Read(s);
            Go(s, building);
            Assert.Equal(Msg(shown), Help());
            Assert.False(Locked(control));
            s.Run("tap " + control);
            // Phase 0's Buy also needs the payment choice before the next message shows.
            if (phase == 0) s.Run("tap PayResources");
            Assert.Equal(Msg(next), Help());
        }

        [Fact]
        public void APhaseTenUpgradePaidWithDiamondsMovesTheHelpOnAsOnePaidWithResources()
        {
            // Starting from phase 9, entering the Shop leads to the phase 10 messages.
            var s = At(9);
            Read(s);
            Go(s, "Shop");
            // Paying with diamonds instead of resources must still move the help on to phase_10_1.
            Do(s, "tap DamageUpgrade", "tap PayDiamonds");
            Assert.Equal(Msg("phase_10_1"), Help());
            Do(s, "swipe right", "wait 1");
            foreach (var booster in new[] { "Quake", "FireBarrel", "IcyShower" }) Do(s, "tap " + booster + "Buy", "tap PayResources");
            // After all three boosters are bought, the help has reached phase_10_5.
            Assert.Equal(Msg("phase_10_5"), Help());
        }

        [Fact]
        public void AfterTheEndTheTutorialNeverReturnsAndTheLotteryOpens()
        {
            string prefs = Play.NewPrefs();
            var s = At(13, prefs);
            Read(s);
            Go(s, "Mines");
            // After the end, Back from Mines is not locked.
            Assert.False(Locked("Back"));
            Go(s, "Back");
            Assert.Null(Help());
            Assert.NotNull(Session.Find("LotteryPanel"));
            s.Run("quit");

            // A restart on the same prefs keeps the tutorial finished: no help, every building
            // open and the lottery still shown.
            s = Play.Start(prefs);
            Play.ThroughLoader(s);
            Assert.Null(Help());
            Assert.Equal("Shop BattleField Mines Refinery", Open());
            Assert.NotNull(Session.Find("LotteryPanel"));
        }
    }
}
