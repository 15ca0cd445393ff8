// The battle through the host's Game scene: the player's turning, firing and taps,
// and the rules they rest on (mission ends, waves, weapons, the base and the drone, boosters, pause).
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests the battle in the Game scene by entering it through the mission screen and then
    /// driving the player's input and reading GameMechanic counters, saved prefs and the text dump.
    /// Battle seeds Unity's Random from the mission number, writes the earlier missions as done and
    /// the two weapon slots, walks through the mission screen and the loading tap, and sets the
    /// spawn interval and jumper chance in the frame between press and release. Aim turns the
    /// tunnel with the stick and InLine checks the result by raycasting from Gun, while HitAll and
    /// PlayOut deal damage straight through hit boxes. PlayOut also clicks through reward popups
    /// and next waves until an end text shows.
    /// </summary>
    public class BattleTests
    {
        /// <summary>
        /// Looked up on every read, so it finds the new GameMechanic after a Restart or reload.
        /// </summary>
        static GameMechanic GM { get { return Object.FindObjectOfType<GameMechanic>(); } }
        /// <summary>
        /// A snapshot of the creatures not yet dead; read it again after frames pass.
        /// </summary>
        static Enemy[] Alive { get { return Object.FindObjectsOfType<Enemy>().Where(e => !e.getDeath()).ToArray(); } }

        /// <summary>
        /// From Base through the mission screen into the battle, with the missions before this one
        /// done and the two weapons chosen (and jumpers only where a test asks for them).
        /// </summary>
        static Session Battle(int mission, int weapon1 = 0, int weapon2 = 1, float spawnEvery = 2f, string prefs = null, int jumpers = 0)
        {
            // Seeding with mission + 1 makes each mission's spawns repeat from run to run; mission
            // 0 uses seed 1.
            Random.InitState(mission + 1);
            prefs = prefs ?? Play.NewPrefs();
            Play.Prefs(prefs, () =>
            {
                // Missions 0 to mission - 1 are saved as done, joined with "/", at most 12 of
                // them: mission 3 gives "0/1/2", mission 12 gives "0/…/11", and mission 0 writes
                // nothing.
                if (mission > 0) PlayerPrefsUtility.SetEncryptedString(RegistryManager.completedMissions, string.Join("/", Enumerable.Range(0, System.Math.Min(mission, 12))));
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.weapon1, weapon1);
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.weapon2, weapon2);
            });
            var s = Play.Into("BattleField", prefs);
            // Mission 12 has no numbered button; it is opened through SpecialMission.
            s.Run(mission == 12 ? "tap SpecialMission" : "tap Mission" + mission);
            s.Run("tap StartMission");
            s.Wait(1f);
            // The tap that leaves the loading screen: the battle is loaded on the press.
            InputDriver.SetPointer(true, new Vector2(960, 540));
            s.Frames(1);
            // The GameMechanic exists only after the press frame, so the spawn interval and jumper
            // chance are overridden here, before the release frame.
            GM.enemyCooldownTime = spawnEvery;
            GM.jumperSpawnChance = jumpers;
            InputDriver.SetPointer(false, new Vector2(960, 540));
            s.Frames(1);
            Assert.Equal("Game", s.Scene);
            return s;
        }

        static Enemy Creature(Session s)
        {
            // Up to 600 frames are waited for a live creature; if none comes, Alive[0] throws
            // IndexOutOfRangeException.
            for (int i = 0; i < 600 && Alive.Length == 0; i++) s.Frames(1);
            return Alive[0];
        }

        /// <summary>Where the gun's ray starts: half a unit below the Player.</summary>
        static Vector3 Gun { get { return GameObject.FindGameObjectWithTag("Player").transform.position - new Vector3(0, 0.5f, 0); } }

        /// <summary>Whether the gun's ray now meets the creature's hit box.</summary>
        static bool InLine(Enemy e)
        {
            // The ray runs 200 units straight forward; GetComponentInParent lets a hit on a child
            // collider count for its creature.
            return Physics.Raycast(Gun, Vector3.forward, out RaycastHit hit, 200f) && hit.collider.GetComponentInParent<Enemy>() == e;
        }

        /// <summary>Hits every creature on the field for 1 each 10 frames until done.</summary>
        static void HitAll(Session s, System.Func<bool> done)
        {
            // At most 100 rounds of 10 frames; each round deals 1 to every live creature that has
            // a hit box, so tougher creatures take several rounds.
            for (int i = 0; i < 100 && !done(); i++) { foreach (var e in Alive) if (e.hitBox) e.hitBox.getHit(1); s.Frames(10); }
        }

        /// <summary>The creature's turn from the line of fire, -180 to 180 degrees.</summary>
        static float Angle(Enemy e) { return (e.transform.eulerAngles.z + 540f) % 360f - 180f; }

        /// <summary>Turns the tunnel with the stick until the creature is in (or well out of) the line of fire.</summary>
        static void Aim(Session s, Enemy e, bool onIt = true)
        {
            // Aiming stops within 1.5 degrees, turning away at 90 or more, with at most 300
            // one-frame steps; the stick sign is picked from the angle's sign so each step moves
            // toward the goal.
            for (int i = 0; i < 300 && (onIt ? Mathf.Abs(Angle(e)) > 1.5f : Mathf.Abs(Angle(e)) < 90f); i++)
            {
                s.Run((Angle(e) > 0) == onIt ? "stick 1" : "stick -1");
                s.Frames(1);
            }
            // The stick is released before the check, and the assert proves the ray meets or
            // misses the creature as asked.
            s.Run("stick 0");
            Assert.Equal(onIt, InLine(e));
        }

        /// <summary>Plays on, shooting every creature (the boss too) but capture targets, or letting all through; taps the reward popup and next wave; gives the exit panel's text.</summary>
        static string PlayOut(Session s, bool kill)
        {
            // At most 800 rounds of 10 frames; if no end text shows by then, "still playing" is
            // returned.
            for (int i = 0; i < 800; i++)
            {
                s.Frames(10);
                // The boss is damaged through hitBoss and others through their hit box; capturable
                // creatures are spared so they can get through.
                if (kill)
                    foreach (var e in Alive)
                        if (e is Enemy_BossLocOne) e.hitBoss(100);
                        else if (!(e is Enemy_Capturable) && e.hitBox) e.hitBox.getHit(100);
                // Two taps 2 s apart, as in the mission-zero test: the first counts the credits
                // up, the second moves on to the exit panel.
                if (Session.Find("RewardPanel(Clone)") != null) { s.Run("tap RewardPanel(Clone)"); s.Wait(2); s.Run("tap RewardPanel(Clone)"); }
                if (Session.Find("ExitPanel") == null) continue;
                // "Wave cleared!" means another wave follows, so NextWave is tapped and play goes
                // on; any other exit text ends the mission.
                if (Play.Text("ExitText") != "Wave cleared!") return Play.Text("ExitText");
                s.Run("tap NextWave");
            }
            return "still playing";
        }

        [Fact]
        public void TurningTheRifleOntoTheCreaturesWinsMissionZeroAndPaysOnce()
        {
            var s = Battle(0);
            Assert.Contains("EnemyCount: 8", s.Show());
            // Holding the stick sweeps the line of fire round the tunnel while fire stays on, so
            // the creatures are shot as it passes them.
            s.Run("stick 1");
            s.Run("fire on");
            for (int i = 0; i < 60 && Session.Find("RewardPanel(Clone)") == null; i++)
            {
                s.Run("wait 1");
                if (Session.Find("NextWave") != null) s.Run("tap NextWave");
            }
            Assert.Equal(5, GM.enemyKilled);
            string reward = s.Show();
            // The same four amounts the mission-zero panel lists; credits go from 30000 to 32000
            // once the first popup tap has counted them in.
            foreach (var amount in new[] { 2000, 20, 2, 5 }) Assert.Contains("RewardAmount: " + amount + "\n", reward);

            s.Run("tap RewardPanel(Clone)");
            s.Run("wait 3");
            Assert.Contains("Credits: 32000", s.Show());
            s.Run("tap RewardPanel(Clone)");
            string exit = s.Show();
            Assert.Contains("ExitText: Mission complete!", exit);
            Assert.DoesNotContain("[button] Restart", exit);
            s.Run("tap OnBase");
            Play.ThroughLoader(s);
            string shown = s.Show();
            Assert.Equal("Base", s.Scene);
            Assert.Contains("Credits: 32000", shown);
            Assert.Contains("Res1: 520", shown);
            Assert.Contains("Res2: 42", shown);
            Assert.Contains("Diamonds: 25", shown);
            // Winning mission 0 saves it as the only completed mission.
            Assert.Equal("0", PlayerPrefsUtility.GetEncryptedString(RegistryManager.completedMissions));
        }

        [Fact]
        public void AChargedIcyShowerFreezesTheCreaturesAndSpendsOne()
        {
            var s = Battle(1);
            // The first tap starts charging, which locks Quake; after 5.1 s the fill is full and
            // the second tap uses one charge, 3 to 2.
            s.Run("tap IcyShower");
            Assert.Contains("[button] Quake (locked)", s.Show());
            s.Run("wait 5.1");
            Assert.Equal(1f, Play.Fill("IcyShowerFill"));
            s.Run("tap IcyShower");
            Assert.Equal("2", Play.Text("IcyShowerCount"));
            s.Run("wait 3");
            var frozen = GM.enemyList.Where(e => !e.getDeath()).ToArray();
            Assert.NotEmpty(frozen);
            // Heights are taken 3 s after release and compared a second later; frozen creatures
            // must not move.
            var at = frozen.Select(e => e.transform.localPosition.y).ToArray();
            s.Run("wait 1");
            Assert.All(frozen, e => Assert.True(e.Freeze));
            Assert.Equal(at, frozen.Select(e => e.transform.localPosition.y).ToArray());
        }

        [Theory]
        [InlineData(0, true, "Mission complete!")]
        [InlineData(1, true, "Mission complete!")]
        [InlineData(2, true, "Mission complete!")]
        [InlineData(3, false, "Mission failed")]
        [InlineData(4, true, "Mission complete!")]
        [InlineData(5, true, "Mission complete!")]
        [InlineData(11, true, "Mission complete!")]
        [InlineData(12, false, "Mission failed")]
        public void EachMissionTypeEndsAsItsRuleSays(int mission, bool kill, string end)
        {
            // Mission 3 is let through to fail on misses; mission 12 first loses its first
            // creatures to a heavy hit so credits are earned, then everything is let through.
            var s = Battle(mission, spawnEvery: 0.2f);
            if (mission == 12) { s.Wait(1); foreach (var e in Alive) if (e.hitBox) e.hitBox.getHit(100); }
            Assert.Equal(end, PlayOut(s, kill));
            int credits = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits);
            bool won = end == "Mission complete!";
            // A win appends the mission number as the last entry of the completed list; a loss
            // leaves the list as Battle wrote it.
            Assert.Equal(won, PlayerPrefsUtility.GetEncryptedString(RegistryManager.completedMissions).Split('/').Last() == mission.ToString());
            if (mission == 12) Assert.True(credits > 30000 && credits == GM.credits);
            else Assert.Equal(won ? 30000 + int.Parse(PlayerPrefsUtility.GetEncryptedString(RegistryManager.currentMissionReward).Split('/')[0].Split(':')[1]) : 30000, credits);
            if (won) return;
            // After a loss Escape must not open the pause menu, and Restart starts again at wave 1
            // with lose cleared.
            s.Run("key Escape");
            Assert.Null(Session.Find("PauseMenu"));
            s.Run("tap Restart");
            s.Run("wait 0.1");
            Assert.Equal(1, GM.waveCount);
            Assert.False(GM.lose);
        }

        [Theory]
        [InlineData(1)] // the base falls
        [InlineData(3)] // the miss limit is reached
        public void ALossByTheLastCreatureOfTheWinningWaveLosesOnly(int mission)
        {
            // The first wave is cleared and the second hit until nothing is left to spawn; the one
            // live creature is turned away to get through, mission 1 having its base at 1 HP, so
            // that creature ends the wave and loses the mission at once.
            var s = Battle(mission, spawnEvery: 0.4f);
            HitAll(s, () => Session.Find("ExitPanel") != null);
            s.Run("tap NextWave");
            HitAll(s, () => GM.enemyCount == 0);
            Aim(s, Alive.Single(), false);
            if (mission == 1) Object.FindObjectOfType<PlayerControl>().operatorHitPoints = 1;
            Assert.Equal("Mission failed", PlayOut(s, false));
            Assert.Null(Session.Find("NextWave"));
            Assert.Equal(30000, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits));
            // Completions stay as Battle wrote them: "0" before mission 1 and "0/1/2" before
            // mission 3.
            Assert.Equal(mission == 1 ? "0" : "0/1/2", PlayerPrefsUtility.GetEncryptedString(RegistryManager.completedMissions));
        }

        [Fact]
        public void AnEndlessRunsLossPopupCountsUpToTheExactCreditsEarned()
        {
            var s = Battle(12, spawnEvery: 0.2f);
            s.Wait(1);
            foreach (var e in Alive) e.hitBox.getHit(100); // a heavy, a fast and three simple: 75 credits
            // With the base at 0 HP the next creature through ends the run.
            Object.FindObjectOfType<PlayerControl>().operatorHitPoints = 0;
            Assert.Equal("Mission failed", PlayOut(s, false));
            Assert.Equal(30075, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits));
            // The popup's count must stop on the exact 75 earned, matching the saved 30075.
            Assert.Equal("30075", Play.Text("Credits"));
        }

        [Fact]
        public void AMissionDoneBeforeEndsWithoutPayingAgain()
        {
            string prefs = Play.NewPrefs();
            // Mission 0 is already saved as done, so clearing it again shows no reward panel and
            // credits stay 30000.
            Play.Prefs(prefs, () => PlayerPrefsUtility.SetEncryptedString(RegistryManager.completedMissions, "0"));
            var s = Battle(0, spawnEvery: 0.2f, prefs: prefs);
            HitAll(s, () => Session.Find("ExitPanel") != null);
            Assert.Null(Session.Find("RewardPanel(Clone)"));
            Assert.Equal("Mission complete!", Play.Text("ExitText"));
            Assert.Equal(30000, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits));
        }

        [Theory]
        [InlineData(6, "20", "30")]
        [InlineData(12, "10", "20")]
        public void WavesGrowByTheStartCountUpToThirty(int mission, string first, string second)
        {
            // Mission 6 starts at 20 and would grow to 40, so it is capped at 30; mission 12 grows
            // from 10 to 20.
            var s = Battle(mission, spawnEvery: 0.2f);
            Assert.Equal(first, Play.Text("EnemyCount"));
            HitAll(s, () => Session.Find("ExitPanel") != null);
            Assert.Equal("Wave cleared!", Play.Text("ExitText"));
            s.Run("tap NextWave");
            Assert.Equal(second, Play.Text("EnemyCount"));
            Assert.Equal(2, GM.waveCount);
        }

        [Theory]
        [InlineData(0, 0, 0, "Ammo: 11/12")]
        [InlineData(2, 8, 0, "Ammo: 5/6")]
        [InlineData(3, 1, 1, "Ammo: 3/4")]
        public void EachWeaponHitsAsItShoots(int weapon, int projectiles, int explosions, string ammo)
        {
            var s = Battle(1, weapon1: weapon, spawnEvery: 0.3f);
            s.Run("wait 0.5");
            // A 100 s interval stops new spawns, so the creatures present stay the ones checked.
            GM.enemyCooldownTime = 100f;
            // Ordering by minus y puts the creature with the largest localPosition.y first.
            var creatures = Alive.OrderBy(e => -e.transform.localPosition.y).ToArray();
            Assert.True(creatures.Length >= 2);
            var target = creatures[0];
            var aside = creatures[1];
            Aim(s, target);
            // The second creature is put on the target's spot but turned 40 degrees, off the ray,
            // so only splash damage can reach it.
            aside.transform.localPosition = target.transform.localPosition;
            aside.transform.eulerAngles = target.transform.eulerAngles + new Vector3(0, 0, 40);
            Assert.False(InLine(aside));
            s.Run("key X");
            // Projectiles are counted right after the shot: weapon 2 puts out 8, weapon 3 one,
            // weapon 0 none; each shot costs one round of 12, 6 or 4.
            Assert.Equal(projectiles, Object.FindObjectsOfType<ProjectileFly>().Length);
            Assert.Contains(ammo, s.Show());
            s.Run("wait 0.3");
            Assert.True(target.getDeath());
            Assert.Equal(explosions, Object.FindObjectsOfType<Explode_R>().Length);
            Assert.Equal(weapon == 3, aside.getDeath());
        }

        [Theory]
        [InlineData(0, 1.3f)]
        [InlineData(3, 2.5f)] // a rocket hits its target twice: the impact and the splash
        public void UpgradedDamageAndReloadReachTheShot(int weapon, float shotsOfBaseDamage)
        {
            string prefs = Play.NewPrefs();
            // Saves an upgraded entry for the tested weapon next to a plain entry for weapon 1.
            Play.Prefs(prefs, () => PlayerPrefsUtility.SetEncryptedString(RegistryManager.weapons, weapon + ":1/1/3/5/1/&1:1/1/1/1/&"));
            var s = Battle(1, weapon1: weapon, spawnEvery: 30f, prefs: prefs);
            var e = Creature(s);
            var gun = Object.FindObjectOfType<WeaponControl>();
            s.Frames(1);
            // gun.damage is read a frame after the creature appears; health is set above that
            // value (1.3 times, 2.5 for the rocket's two hits), so the one-shot kill shows the
            // shot deals more than gun.damage.
            e.currentHealth = shotsOfBaseDamage * gun.damage;
            Aim(s, e);
            s.Run("key X");
            s.Run("wait 0.5");
            Assert.True(e.getDeath());
            s.Run("fire on");
            // Fires until the magazine shows 0 (up to 600 frames), then waits one shot interval; a
            // shot on the empty magazine must lead to a full one within currentReloadTime plus
            // 0.05 s.
            for (int i = 0; i < 600 && !s.Show().Contains("Ammo: 0/"); i++) s.Frames(1);
            s.Run("fire off");
            s.Wait(gun.currentShootRate);
            s.Run("key X");
            s.Wait(gun.currentReloadTime + 0.05f);
            Assert.DoesNotContain("Ammo: 0/", s.Show());
        }

        [Fact]
        public void ReloadRefillsAndEachWeaponKeepsItsOwnAmmoAcrossSwaps()
        {
            var s = Battle(1);
            s.Run("key X");
            s.Run("wait 0.6");
            s.Run("key X");
            // Two shots leave 10 of 12; the other slot shows its own full 30.
            Assert.Contains("Ammo: 10/12", s.Show());
            s.Run("tap Swap");
            Assert.Contains("Ammo: 30/30", s.Show());
            s.Run("tap Swap");
            Assert.Contains("Ammo: 10/12", s.Show());
            // A swipe up swaps weapons too, so the Swap tap after it brings the first weapon back
            // with 10 of 12 still.
            s.Run("swipe up");
            s.Run("tap Swap");
            Assert.Contains("Ammo: 10/12", s.Show());
            s.Run("wait 1.5");
            Assert.Contains("Ammo: 12/12", s.Show());
            s.Run("key R");
            s.Run("fire on");
            for (int i = 0; i < 80 && !s.Show().Contains("Ammo: 0/12"); i++) s.Run("wait 0.1");
            s.Run("wait 0.6");
            s.Run("fire off");
            s.Run("wait 1.5");
            Assert.Contains("Ammo: 12/12", s.Show());
            // The AmmoBar must play its reload animation exactly twice over this test.
            Assert.Equal(2, Session.Find("AmmoBar").GetComponent<Animator>().Triggers.Count(t => t == "reload"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ACreatureThatGetsThroughHurtsTheBaseAndOneInTheLineOfFireRamsTheDrone(bool inLine)
        {
            // A 30 s interval leaves a single creature to follow.
            var s = Battle(1, spawnEvery: 30f);
            var e = Creature(s);
            Aim(s, e, inLine);
            s.Run("stick 0");
            // Once the gun's ray starts inside the creature's box it passes it: fire held does not stop the ram.
            for (int i = 0; i < 420 && inLine && !Physics.OverlapSphere(Gun, 0.01f).Any(c => c.GetComponentInParent<Enemy>() == e); i++) s.Frames(1);
            // Fire is held only once the creature overlaps the gun, or never comes in line; in
            // line it is counted killed, the base stays full and drone health shows; otherwise it
            // is missed and the base drops to 0.9.
            s.Run("fire on");
            s.Run("wait 7");
            Assert.Equal(inLine ? 1 : 0, GM.enemyKilled);
            Assert.Equal(inLine ? 0 : 1, GM.enemyMissed);
            // One creature gone from the mission 1 wave leaves 4.
            Assert.Equal("4", Play.Text("EnemyCount"));
            Assert.Equal(inLine ? 1f : 0.9f, Play.Fill("OperatorHealth"), 3);
            Assert.Equal(inLine, Session.Find("DroneHealth") != null);
        }

        [Fact]
        public void AJumperClingsToTheDroneUntilTappedToDeath()
        {
            // jumpers is written straight into jumperSpawnChance.
            var s = Battle(1, jumpers: 101);
            for (int i = 0; i < 20 && Session.Find("TapPanel") == null; i++) s.Run("wait 0.5");
            Assert.Contains("TapText: Tap the screen", s.Show());
            s.Run("wait 1.6");
            Assert.True(Play.Fill("DroneHealth") < 1f);
            var jumper = Alive.OfType<Enemy_Jumper>().Single();
            // Three taps kill the clinging jumper and close the tap panel; drone health then rises
            // again over a second.
            for (int i = 0; i < 3; i++) s.Run("tap");
            Assert.True(jumper.getDeath());
            Assert.Null(Session.Find("TapPanel"));
            float drone = Play.Fill("DroneHealth");
            s.Run("wait 1");
            Assert.True(Play.Fill("DroneHealth") > drone);
        }

        [Theory]
        [InlineData("Quake")]
        [InlineData("FireBarrel")]
        public void BoostersPushBackOrBurnTheCreatures(string booster)
        {
            // Mission 7 with spawns every 1.5 s gives creatures to hit; 5.1 s charges the booster
            // and the second tap uses it, 3 to 2.
            var s = Battle(7, spawnEvery: 1.5f);
            s.Run("tap " + booster);
            s.Run("wait 5.1");
            s.Run("tap " + booster);
            Assert.Equal("2", Play.Text(booster + "Count"));
            s.Run("wait 1.85");
            // Creatures above y = -1 after 1.85 s are taken as hit; half a second later Quake must
            // have pushed each further up and FireBarrel must have left each below full health.
            var hit = Alive.Where(e => e.transform.localPosition.y > -1f).ToArray();
            Assert.NotEmpty(hit);
            var at = hit.Select(e => e.transform.localPosition.y).ToArray();
            s.Run("wait 0.5");
            for (int i = 0; i < hit.Length; i++)
                if (booster == "Quake") Assert.True(hit[i].transform.localPosition.y > at[i]);
                else Assert.True(hit[i].currentHealth < hit[i].Health);
        }

        [Fact]
        public void TappingAChargingBoosterAgainCancelsItAndSpendsNothing()
        {
            var s = Battle(1);
            s.Run("tap FireBarrel");
            s.Run("wait 2");
            // A second tap mid-charge cancels: the fill goes back to 0, the count stays 3 and no
            // other booster stays locked.
            Assert.True(Play.Fill("FireBarrelFill") > 0.3f);
            s.Run("tap FireBarrel");
            s.Run("wait 4");
            Assert.Equal(0f, Play.Fill("FireBarrelFill"));
            Assert.Equal("3", Play.Text("FireBarrelCount"));
            Assert.DoesNotContain("(locked)", s.Show());
        }

        [Fact]
        public void TheZoomButtonNarrowsTheViewOnlyWhileHeld()
        {
            var s = Battle(1);
            // Zoom is held 0.2 s; a second after release the view is back at 60 degrees.
            s.Run("hold Zoom 0.2");
            Assert.True(Camera.main.fieldOfView < 50f);
            s.Run("wait 1");
            Assert.Equal(60f, Camera.main.fieldOfView);
        }

        [Fact]
        public void PauseStopsTheBattleAndShowsTheGoalsProgress()
        {
            var s = Battle(0);
            var e = Creature(s);
            Aim(s, e);
            s.Run("key X");
            s.Run("wait 0.1");
            var moving = Creature(s);
            // One kill is made before pausing, so the goal reads 1 of 5.
            s.Run("key Escape");
            Assert.Contains("MissionGoal: Enemies killed—1/5", s.Show());
            float y = moving.transform.localPosition.y, angle = Angle(moving);
            // D held for half a second must neither move nor turn a creature while paused, and
            // must do both after Escape resumes.
            s.Run("key D 0.5");
            Assert.Equal(y, moving.transform.localPosition.y);
            Assert.Equal(angle, Angle(moving));
            s.Run("key Escape");
            s.Run("key D 0.5");
            Assert.NotEqual(y, moving.transform.localPosition.y);
            Assert.NotEqual(angle, Angle(moving));
            s.Run("tap Pause");
            Assert.NotNull(Session.Find("PauseMenu"));
            s.Run("tap Resume");
            Assert.Null(Session.Find("PauseMenu"));
        }
    }
}
