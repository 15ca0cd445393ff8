// Starts the game through the host on a fresh prefs file, as a player would, for the tests.
using System;
using System.IO;
using Host;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        static Play() { Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8"); }

        public static string NewPrefs()
        {
            return Path.Combine(Path.GetTempPath(), "zm-test-" + Guid.NewGuid().ToString("N") + ".json");
        }

        /// <summary>The text of the active Text named name.</summary>
        public static string Text(string name) { return Session.Find(name).GetComponent<UnityEngine.UI.Text>().text; }

        /// <summary>The fill of the active Image named name.</summary>
        public static float Fill(string name) { return Session.Find(name).GetComponent<UnityEngine.UI.Image>().fillAmount; }

        /// <summary>A first start on a new prefs file, or a later start on a given one.</summary>
        public static Session Start(string prefs = null) { return new Session(prefs ?? NewPrefs()); }

        /// <summary>Sets saved values before the app starts, as a player who played before has them.</summary>
        public static void Prefs(string prefs, Action write)
        {
            Engine.PrefsPath = prefs;
            write();
        }

        /// <summary>From the loading screen into the scene it loads.</summary>
        public static void ThroughLoader(Session s)
        {
            s.Wait(0.2f);
            s.Run("tap");
            s.Wait(0.2f);
        }

        /// <summary>A player past the tutorial and today's lottery taps a Base building (Shop, BattleField, Mines, Refinery) and goes in.</summary>
        public static Session Into(string building, string prefs = null)
        {
            prefs = prefs ?? NewPrefs();
            Prefs(prefs, () => PlayerPrefsUtility.SetEncryptedString(RegistryManager.LotteryDate, DateTime.UtcNow.ToString()));
            var s = AtBase(prefs);
            s.Run("tap " + building);
            s.Wait(1f);
            ThroughLoader(s);
            return s;
        }

        /// <summary>A player who ended the tutorial before, now in Base.</summary>
        public static Session AtBase(string prefs = null)
        {
            prefs = prefs ?? NewPrefs();
            Prefs(prefs, () => PlayerPrefsUtility.SetEncryptedInt(RegistryManager.tutorialEnd, 1));
            var s = Start(prefs);
            ThroughLoader(s);
            Assert.Equal("Base", s.Scene);
            return s;
        }
    }
}
