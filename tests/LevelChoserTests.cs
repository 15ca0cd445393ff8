// Mission select: the player's path through the LevelChoser scene, then the rules it rests on.
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests mission select by saving completions and owned weapons in prefs, entering BattleField
    /// (which lands on LevelChoser past the tutorial) and tapping mission buttons, creature cards
    /// and weapon slots. Results are read from the text dump from Show, Image sprites and colours,
    /// and saved prefs; weapon choices are checked again after quitting and entering once more from
    /// the same prefs.
    /// </summary>
    public class LevelChoserTests
    {
        /// <summary>
        /// Owns weapons 0 and 2, which the icon list below shows as pistol and shotgun.
        /// </summary>
        const string PistolAndShotgun = "0:1/1/1/1/&2:1/1/1/1/1/1/&";

        /// <summary>
        /// A player past the tutorial, with saved completions and owned weapons, on the mission screen.
        /// </summary>
        static Session AtMissions(string prefs = null, string completed = "-1", string weapons = PistolAndShotgun)
        {
            prefs = prefs ?? Play.NewPrefs();
            Play.Prefs(prefs, () =>
            {
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.completedMissions, completed);
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.weapons, weapons);
            });
            var s = Play.Into("BattleField", prefs);
            Assert.Equal("LevelChoser", s.Scene);
            return s;
        }

        /// <summary>
        /// The sprite name of a named Image, such as "ShotgunIcon".
        /// </summary>
        static string Icon(string name) { return Session.Find(name).GetComponent<Image>().sprite.name; }

        static int Count(string shown, string prefix)
        {
            // Counts lines of the dump that start with prefix, used for reward rows and creature
            // buttons.
            return shown.Split('\n').Count(l => l.StartsWith(prefix));
        }

        [Fact]
        public void APlayerOpensMissionZeroReadsItsCreatureSwapsWeaponsAndStartsTheBattle()
        {
            string prefs = Play.NewPrefs();
            var s = AtMissions(prefs);
            string list = s.Show();
            // Locked buttons end in "(locked)", so Mission0 must be the only open mission button.
            Assert.Equal(new[] { "[button] Mission0" }, list.Split('\n').Where(l => l.StartsWith("[button] Mission") && !l.EndsWith("(locked)")));

            s.Run("tap Mission0");
            string panel = s.Show();
            Assert.Contains("MissionNumber: MISSION 0", panel);
            Assert.Contains("MissionGoal: Kill 5 enemies", panel);
            Assert.Equal(1, Count(panel, "[button] SimpleCreature"));
            // Substring(14) drops the 14 characters of "RewardAmount: ".
            Assert.Equal(new[] { "2000", "20", "2", "5" }, panel.Split('\n').Where(l => l.StartsWith("RewardAmount: ")).Select(l => l.Substring(14)));

            s.Run("tap SimpleCreature(Clone)");
            string info = s.Show();
            Assert.Contains("Health: 1\n", info);
            Assert.Contains("Speed: 1\n", info);
            Assert.Contains("Power: 1\n", info);
            Assert.Contains("Description: A common crawler", info);
            s.Run("tap MonsterClose");

            // Slot 2 then slot 1 each take choice #2; they end with the shotgun in slot 1 and the
            // pistol in slot 2, kept after quitting.
            s.Run("tap Weapon2");
            s.Run("tap WeaponChoice(Clone)#2");
            s.Run("tap WeaponChoser/ClosePanel(Clone)");
            s.Run("tap Weapon1");
            s.Run("tap WeaponChoice(Clone)#2");
            s.Run("tap WeaponChoser/ClosePanel(Clone)");
            Assert.Equal(new[] { "ShotgunIcon", "PistolIcon" }, new[] { Icon("Weapon1Icon"), Icon("Weapon2Icon") });

            s.Run("tap StartMission");
            Play.ThroughLoader(s);
            Assert.Equal("Game", s.Scene);
            // No engine error may be logged from mission select through the battle start.
            Assert.Empty(Engine.Errors);
            s.Run("quit");

            s = AtMissions(prefs);
            Assert.Equal(new[] { "ShotgunIcon", "PistolIcon" }, new[] { Icon("Weapon1Icon"), Icon("Weapon2Icon") });
            s.Run("tap BackToBase");
            Play.ThroughLoader(s);
            Assert.Equal("Base", s.Scene);
            s.Run("tap BattleField");
            s.Wait(1f);
            Play.ThroughLoader(s);
            // Coming back to BattleField from Base must leave one MissionControl, not two.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MissionControl>());
        }

        [Theory]
        [InlineData("-1", 1, 0)]
        [InlineData("0", 2, 1)]
        [InlineData("0/1", 3, 2)]
        [InlineData("0/1/2/3/4/5/6/7/8/9/10/11", 12, 12)]
        public void SavedCompletionsOpenTheNextMissionAndPaintTheDoneOnesGreen(string completed, int open, int green)
        {
            // For "0/1" Missions 0–2 open and 0–1 show green; with all twelve saved every mission
            // is open and green.
            AtMissions(completed: completed);
            for (int i = 0; i < 12; i++)
            {
                Assert.Equal(i < open, Session.Find("Mission" + i).GetComponent<Button>().interactable);
                Assert.Equal(i < green, Session.Find("Mission" + i + "/Done").GetComponent<Image>().color == Color.green);
            }
        }

        [Theory]
        [InlineData("Mission0", 0, "Kill 5 enemies", 0)]
        [InlineData("Mission1", 1, "Clear 2 waves", 0)]
        [InlineData("Mission2", 2, "Capture creatures alive (2 enemies must get through)", 0)]
        [InlineData("Mission3", 3, "Clear 2 waves and stop all the enemies", 0)]
        [InlineData("Mission4", 4, "Collect 10 resources from defeated enemies", 0)]
        [InlineData("Mission5", 5, "Defeat the boss", 4)]
        [InlineData("SpecialMission", 12, "Survive endless waves. Every kill earns credits", 0)]
        public void AMissionPanelShowsItsGoalAndRewardsOnlyUntilDone(string button, int mission, string goal, int rewards)
        {
            // With 0–4 done, only Mission5 still lists its 4 rewards; the tap saves the mission
            // number as currentMission, 12 for SpecialMission.
            var s = AtMissions(completed: "0/1/2/3/4");
            s.Run("tap " + button);
            string shown = s.Show();
            Assert.Contains("MissionGoal: " + goal + "\n", shown);
            Assert.Equal(rewards, Count(shown, "RewardAmount: "));
            Assert.Equal(mission.ToString(), PlayerPrefsUtility.GetEncryptedString(RegistryManager.currentMission, ""));
        }

        [Theory]
        [InlineData(1, 3, 2, 1)]
        [InlineData(1, 2, 1, 0)]
        [InlineData(2, 1, 1, 0)]
        [InlineData(2, 3, 0, 2)]
        public void ChoosingTheOtherSlotsWeaponSwapsTheSlots(int slot, int choice, int weapon1, int weapon2)
        {
            // Slots start with weapons 0 and 1, and choice #n is weapon n - 1: slot 1 taking #2,
            // which slot 2 holds, swaps them to 1 and 0, while #3 simply replaces it, giving 2 and
            // 1.
            var s = AtMissions(weapons: "0:1/1/1/1/&1:1/1/1/1/&2:1/1/1/1/1/1/&");
            s.Run("tap Weapon" + slot);
            s.Run("tap WeaponChoice(Clone)#" + choice);
            var icons = new[] { "PistolIcon", "SMGIcon", "ShotgunIcon" };
            Assert.Equal(new[] { weapon1, weapon2 }, new[] { PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon1, -1), PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon2, -1) });
            // Icons follow weapon index: 0 pistol, 1 SMG, 2 shotgun.
            Assert.Equal(new[] { icons[weapon1], icons[weapon2] }, new[] { Icon("Weapon1Icon"), Icon("Weapon2Icon") });
        }

        [Fact]
        public void MonsterInfoShowsTheCaptureCreatureOfACaptureMission()
        {
            var s = AtMissions(completed: "0/1");
            s.Run("tap Mission2");
            string panel = s.Show();
            // Mission 2's panel lists its three creatures in this order, the capture creature
            // between them.
            Assert.Equal(new[] { "[button] SimpleCreature(Clone)", "[button] CaptureCreature(Clone)", "[button] JumperCreature(Clone)" },
                panel.Split('\n').Where(l => l.Contains("Creature")));

            s.Run("tap CaptureCreature(Clone)");
            string info = s.Show();
            Assert.Contains("Health: 2\nSpeedLabel: Speed\nSpeed: 0.7\nPowerLabel: Power\nPower: 0\n", info);
            Assert.Contains("Description: A rare creature. Let it reach you alive to capture it.", info);
            Assert.DoesNotContain("KillReward", info);
            // The zoo camera is moved to z -285.5 to show this creature.
            Assert.Equal(-285.5f, Session.Find("ZooCamera").transform.position.z);
        }

        [Fact]
        public void OnlyMissionTwelvesMonsterInfoShowsTheKillReward()
        {
            var s = AtMissions(completed: "0/1/2/3/4");
            s.Run("tap SpecialMission");
            s.Run("tap HeavyCreature(Clone)");
            // The heavy creature pays 30 per kill in mission 12; going back to mission 0's simple
            // creature must hide the kill reward again.
            Assert.Contains("KillReward: 30\n", s.Show());
            s.Run("tap MonsterClose");
            s.Run("tap CancelMission");
            s.Run("tap Mission0");
            s.Run("tap SimpleCreature(Clone)");
            Assert.DoesNotContain("KillReward", s.Show());
        }
    }
}
