// The Game scene: the battle in a tunnel. The GameField (axis 6 above the gun's ray) is turned so
// that its local y runs along world +z, the line of fire; a creature spawned on its axis and turned
// about z has its hit box 6 off its centre (Creatures.cs), so at angle 0 it crosses the ray. A far
// wall ends the tunnel so that the ray always hits something; the Player's box just behind the
// ray's start is what a creature in the line of fire rams. The camera sits behind the Player.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the tunnel battle in one pass: camera, field and wall, the Player with its
        /// PlayerControl, the managers, then the HUD, exit, pause and booster panels, each handed
        /// into PlayerControl, GameMechanic or BoosterControl as it is made.
        /// </summary>
        static void Game()
        {
            var canvas = Build.Canvas().transform;
            Common.Loader();
            // The camera stands at z -3 and height 0.5, two units straight behind the Player at z
            // -1; its Animator is kept only as PlayerControl.camAnim below.
            var camAnim = Build.MainCamera(new Vector3(0, 0.5f, -3)).gameObject.AddComponent<Animator>();
            RenderSettings.fogEndDistance = 50f;
            Build.Go("Fog", null, typeof(FogFun));

            var field = Build.Go("GameField");
            field.tag = "GameField";
            field.transform.position = new Vector3(0, 6, 0);
            // A 90 degree turn about x carries local y onto world +z, so every child placed along
            // the field's y sits further down the line of fire.
            field.transform.rotation = Quaternion.Euler(90, 0, 0);
            var wall = Build.Go("TunnelEnd", field.transform, typeof(BoxCollider));
            // Traced: local (0,8,0) turns into world offset (0,0,8), so the wall's centre is
            // (0,6,8). Its 20 x 1 x 20 size in local axes puts the 1-unit thickness along world z,
            // 7.5 to 8.5, and spans world y from -4 to 16, so a ray at height 0.5 meets its near
            // face at z 7.5.
            wall.transform.localPosition = new Vector3(0, 8, 0);
            wall.GetComponent<BoxCollider>().size = new Vector3(20, 1, 20);

            var player = Build.Go("Player", null, typeof(BoxCollider));
            player.tag = "Player";
            player.transform.position = new Vector3(0, 0.5f, -1);
            var ram = player.GetComponent<BoxCollider>();
            // Centre offset (0,-0.5,-0.5) from the Player at (0,0.5,-1) puts the box centre at
            // world (0,0,-1.5); with size 0.6 it spans z -1.8 to -1.2, behind the Player's own
            // origin.
            ram.center = new Vector3(0, -0.5f, -0.5f);
            ram.size = Vector3.one * 0.6f;
            var pc = player.AddComponent<PlayerControl>();
            // The weapon container, laser and both effects are children of the Player, so they
            // move with it.
            pc.weaponContainer = Build.Go("WeaponContainer", player.transform);
            pc.laser = Build.Go("Laser", player.transform);
            pc.gunFireFX = Fx("GunFire", player.transform);
            pc.bulletTrail = Fx("BulletTrail", player.transform);
            pc.camAnim = camAnim;

            // The PauseManager exists before PlayerControl, the Pause button and the pause menu
            // take it, since all three hold the same instance.
            var pause = Build.Go("PauseManager").AddComponent<PauseManager>();
            pc.pauseManager = pause;
            var gm = Build.Go("GameMechanic").AddComponent<GameMechanic>();
            var links = Build.Go("LinkLibrary").AddComponent<LinkLibrary>();
            links.gameMechanic = gm;
            links.playerControl = pc;
            // One chained assignment gives LinkLibrary and GameMechanic the same GameField object,
            // and the next line makes GameMechanic and LinkLibrary refer to each other.
            links.gameField = gm.gameField = field;
            gm.links = links;

            pc.operatorHealthImage = Build.Image(canvas, "OperatorHealth");
            // This Animator is not stored in any field; it is reachable only through
            // operatorHealthImage's GameObject.
            pc.operatorHealthImage.gameObject.AddComponent<Animator>();
            pc.droneHealthImage = Build.Image(canvas, "DroneHealth");
            pc.ammoCount = Build.Text(canvas, "Ammo");
            pc.ammoCountImage = Build.Image(canvas, "AmmoBar");
            // reloadAnim lives on the ammo bar's own object, so it animates that bar.
            pc.reloadAnim = pc.ammoCountImage.gameObject.AddComponent<Animator>();
            pc.swapIcon = Build.Image(canvas, "SwapIcon");
            pc.staticHit = Build.Ui("StaticHit", canvas, typeof(Image));
            // staticHit starts hidden and is shown only when something activates it.
            pc.staticHit.SetActive(false);

            gm.joystick = Build.Ui("Joystick", canvas, typeof(Image));
            gm.fireButton = Build.Ui("FireButton", canvas, typeof(Image));
            // Zoom is a plain Image object with AlternativeButton, not a Build.Button, so it has
            // no onClick method set here.
            gm.zoomButton = Build.Ui("Zoom", canvas, typeof(Image)).AddComponent<AlternativeButton>();
            gm.weaponSwapButton = Build.Button(canvas, "Swap", pc, "weaponSwap");
            gm.pauseButton = Build.Button(canvas, "Pause", pause, "setPause");
            gm.controlArrow = Build.Ui("ControlArrow", canvas, typeof(Image));
            gm.fireArrow = Build.Ui("FireArrow", canvas, typeof(Image));
            gm.swapArrow = Build.Ui("SwapArrow", canvas, typeof(Image));
            gm.healthArrow = Build.Ui("HealthArrow", canvas, typeof(Image));
            gm.EnemyLeft = Build.Text(canvas, "EnemyLeft");
            gm.enemyCountText = Build.Text(canvas, "EnemyCount");
            gm.bossHealth = Build.Ui("BossHealth", canvas);
            gm.bossHealth.tag = "BossHealthBar";
            // The fill Image is a child of the tagged BossHealth object.
            Build.Image(gm.bossHealth.transform, "BossHealthFill");

            var exit = Build.Ui("ExitPanel", canvas, typeof(Image)).transform;
            gm.exitPanel = exit.gameObject;
            gm.exitPanelText = Build.Text(exit, "ExitText");
            // Each exit button returns its GameObject and, through the out parameter, its label
            // Text straight into GameMechanic.
            gm.nextWaveButton = Labelled(exit, "NextWave", gm, "nextWave", out gm.ButtonNextWaveText);
            gm.restartBtn = Labelled(exit, "Restart", gm, "restartLevel", out gm.ButtonRestartText);
            gm.onBaseBtn = Labelled(exit, "OnBase", gm, "toBase", out gm.ButtonExitText);
            // toBaseButton is the Button component of the same OnBase object stored in onBaseBtn,
            // not a second button.
            gm.toBaseButton = gm.onBaseBtn.GetComponent<Button>();
            // Hidden only after its text and three buttons exist; deactivating the panel hides
            // them with it.
            gm.exitPanel.SetActive(false);

            var menu = Build.Ui("PauseMenu", canvas, typeof(Image)).transform;
            // GameMechanic and PauseManager share this one pause menu object.
            gm.pauseMenu = pause.pauseMenu = menu.gameObject;
            gm.MissionInfoText = Build.Text(menu, "MissionInfo");
            gm.missionGoal = Build.Text(menu, "MissionGoal");
            Labelled(menu, "Resume", pause, "setPause", out gm.ButtonPauseResumeText);
            Labelled(menu, "PauseExit", gm, "exit", out gm.ButtonPauseExitText);

            gm.tapPanel = Build.Ui("TapPanel", canvas, typeof(Image));
            gm.tapOnScreenText = Build.Text(gm.tapPanel.transform, "TapText");
            gm.resources = Common.ResourcesPanel(canvas);

            // One creature set feeds the GameMechanic lists, the capture creature as a one-entry
            // list, and also the barrel and reward prefabs used by the boosters and popup below.
            var creatures = Creatures();
            gm.enemy.AddRange(creatures.enemies);
            gm.enemyForCaptureList.Add(creatures.capture);
            gm.bossesList.AddRange(creatures.bosses);
            gm.getResourceImg = creatures.resourceIcon;

            var boosters = Build.Ui("Boosters", canvas).AddComponent<BoosterControl>();
            string[] names = { "Quake", "FireBarrel", "IcyShower" };
            boosters.boosterButtons = new Button[3];
            boosters.boosterImages = new Image[3];
            var counts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                // Button i passes i to activateBooster, so 0 is Quake, 1 FireBarrel and 2
                // IcyShower, matching the names array.
                boosters.boosterButtons[i] = Build.Button(boosters.transform, names[i], boosters, "activateBooster", i);
                boosters.boosterImages[i] = Build.Image(boosters.boosterButtons[i].transform, names[i] + "Fill");
                counts[i] = Build.Text(boosters.boosterButtons[i].transform, names[i] + "Count");
            }
            // counts follows the same order as names, so the quake count is counts[0] and the ice
            // count counts[2].
            boosters.quakeBoosterAmount = counts[0];
            boosters.fireBoosterAmount = counts[1];
            boosters.iceBoosterAmount = counts[2];
            foreach (var fx in new[] { "nitroHose_1", "nitroHose_2", "holeBottomNitro", "holeBottomFire" })
                Build.Set(boosters, fx, Fx(fx, field.transform));
            Build.Set(boosters, "barrelPrefab", creatures.barrel);
            // The barrel container is a child of the Player.
            Build.Set(boosters, "fireBarrelContainer", Build.Go("BarrelContainer", player.transform));

            var popup = Build.Go("RewardPopUp").AddComponent<RewardPopUp>();
            // The four sprites go in this order: credits, iron, uranium, diamonds.
            Build.Set(popup, "rewardSprites", Build.Sprites("CreditsIcon", "IronIcon", "UraniumIcon", "DiamondsIcon"));
            Build.Set(popup, "panelPrefab", creatures.rewardPanel);
            Build.Set(popup, "rewardItemPrefab", creatures.rewardItem);
        }

        static ParticleSystem Fx(string name, Transform parent)
        {
            // Returns the ParticleSystem component of a new object named name under parent.
            return Build.Go(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        /// <summary>A button wired to target.method(), with its label Text inside.</summary>
        static GameObject Labelled(Transform parent, string name, Object target, string method, out Text label)
        {
            var b = Build.Button(parent, name, target, method);
            // The label is a child of the button, named name plus "Text", for example
            // "RestartText".
            label = Build.Text(b.transform, name + "Text");
            return b.gameObject;
        }
    }
}
