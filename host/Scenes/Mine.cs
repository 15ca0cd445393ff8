// The Mine scene: the Mine with its controls (tagged MineUI but for the lift button), the multiplier
// panel and countdown, the camera with its doors, the upgrade, ads and payment panels, the tap
// effect, and per ore type the floor, ore block and two miner prefabs (Mine builds the floors).
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the Mine with its camera, controls, multiplier, upgrade, ads and payment panels,
        /// then its per-ore floor, block and miner prefabs.
        /// </summary>
        static void Mine()
        {
            var canvas = Build.Canvas().transform;
            Common.ResourcesPanel(canvas);
            Common.Loader();
            var cam = Build.MainCamera(new Vector3(0, 0, -10)).gameObject.AddComponent<CameraController>();
            // The Doors Animator is a child of the camera and is set into the CameraController's
            // animator field.
            Build.Set(cam, "animator", Build.Go("Doors", cam.transform, typeof(Animator)).GetComponent<Animator>());

            var mine = Build.Go("Mine").AddComponent<Mine>();
            mine.canvas = canvas;
            Build.Set(mine, "cameraController", cam);
            Build.Set(mine, "adsChecker", Common.AdsPanel(canvas));
            Common.BuyPanel(canvas);
            mine.acitveBtnSprite = Build.Sprite("ArrowActive");
            mine.inacitveBtnSprite = Build.Sprite("ArrowInactive");

            var controls = Build.Ui("Controls", canvas);
            // Only Controls carries the MineUI tag; the up, down, back, upgrade and double buttons
            // are its children.
            controls.tag = "MineUI";
            mine.upBtn = Build.Button(controls.transform, "Up", mine, "nextMineUp");
            mine.downBtn = Build.Button(controls.transform, "Down", mine, "nextMineDown");
            mine.toBaseBtn = Hinted(Build.Button(controls.transform, "Back", mine, "toBase"));
            mine.upgradeBtn = Hinted(Build.Button(controls.transform, "Upgrade", mine, "showUpgradePanel"));
            mine.doubleUpBtn = Hinted(Build.Button(controls.transform, "Double", mine, "getMultiplier"));
            // The Lift button goes straight on the canvas, outside Controls, so it is not under
            // the MineUI object.
            Build.Button(canvas, "Lift", mine, "hideShowLift");
            Build.Set(mine, "liftAnimator", Build.Go("Lift", canvas, typeof(Animator)).GetComponent<Animator>());

            var multiplier = Build.Ui("MultiplierPanel", canvas, typeof(Image));
            Build.Ui("MultiplierIcon", multiplier.transform);
            Build.Ui("MultiplierFrame", multiplier.transform);
            Build.Text(multiplier.transform, "MultiplierMessage");
            // The multiplier panel starts hidden; the countdown built next is left active.
            multiplier.SetActive(false);
            Build.Set(mine, "multiplierPanel", multiplier);
            mine.leftMultiplierText = Build.Text(Build.Ui("Countdown", canvas, typeof(Image)).transform, "CountdownText");
            Build.Set(mine, "upgradePanel", UpgradePanel(canvas));

            var types = new[] { OreType.Iron, OreType.Uranium };
            // ConvertAll calls Storey once per type, so index 0 is the iron floor and 1 the
            // uranium floor. The block and miner arrays below follow the same iron-then-uranium
            // order.
            Build.Set(mine, "mineStoreyObjects", System.Array.ConvertAll(types, Storey));
            // Block health comes from the argument: 10 for iron, 20 for uranium.
            Build.Set(mine, "oreBlocks", new[] { OreBlock(OreType.Iron, 10), OreBlock(OreType.Uranium, 20) });
            Build.Set(mine, "ironMiners", new[] { Miner(OreType.Iron, "Left"), Miner(OreType.Iron, "Right") });
            Build.Set(mine, "uraniumMiners", new[] { Miner(OreType.Uranium, "Left"), Miner(OreType.Uranium, "Right") });

            var fx = Build.Go("ClickFX").AddComponent<clickFXSpawn>();
            // The click effect is its own prefab, a ParticleSystem object with no parent.
            fx.fxPrefab = Engine.Prefab(() => Build.Go("ClickEffect", null, typeof(ParticleSystem)));
        }

        /// <summary>A button with the tutorial's hint arrow, shut, as its child 0.</summary>
        static Button Hinted(Button button)
        {
            // The hint is built on the button and shut at once.
            Build.Ui("Hint", button.transform, typeof(Image)).SetActive(false);
            return button;
        }

        /// <summary>One floor: the block and miner containers, the doors, and the wagon with its UI.</summary>
        static GameObject Storey(OreType type)
        {
            return Engine.Prefab(() =>
            {
                var root = Build.Go(type + "Storey");
                var storey = root.AddComponent<MineStorey>();
                foreach (var slot in new[] { "oreBlock", "leftMiner", "rightMiner" })
                    Build.Set(storey, slot + "Container", Build.Go(type + char.ToUpper(slot[0]).ToString() + slot.Substring(1), root.transform).transform);
                storey.outDoorsAC = Build.Go("OutDoors", root.transform, typeof(Animator)).GetComponent<Animator>();

                // Build.Set hands back the MineWagon it set type on, and the following lines keep
                // filling that same component.
                var wagon = Build.Set(root.AddComponent<MineWagon>(), "type", type);
                var ui = Build.Ui(type + "Wagon", root.transform).transform;
                Build.Set(wagon, "collectedText", Build.Text(ui, type + "Collected"));
                Build.Set(wagon, "mineFillImage", Build.Image(ui, type + "WagonFill"));
                wagon.collectResource = Build.Button(ui, "Collect" + type, wagon, "collectOre");
                // The label is built with no parent, so it does not belong to the storey; it is
                // only kept as the wagon's collectResPrefab.
                var label = Build.Ui("CollectedRes", null, typeof(CanvasGroup)).AddComponent<CollectedRes>();
                label.resImage = Build.Image(label.transform, "CollectedIcon");
                label.resAmount = Build.Text(label.transform, "CollectedAmount");
                wagon.collectResPrefab = label.gameObject;
                return root;
            });
        }

        static GameObject OreBlock(OreType type, int health)
        {
            return Engine.Prefab(() =>
            {
                var block = Build.Go(type + "Block").AddComponent<OreBlockController>();
                Build.Set(block, "type", type);
                // health arrives from OreBlock's caller, 10 or 20.
                Build.Set(block, "health", health);
                var ui = Build.Ui(type + "BlockUI", block.transform).transform;
                Build.Set(block, "progressBar", Build.Image(ui, type + "Progress"));
                Build.Set(block, "healthText", Build.Text(ui, type + "Health"));
                return block.gameObject;
            });
        }

        static GameObject Miner(OreType type, string side)
        {
            return Engine.Prefab(() =>
            {
                var miner = Build.Go(type + "Miner" + side).AddComponent<MinerController>();
                Build.Set(miner, "type", type);
                // MinerModel is built with no parent and set as model, while ModelHolder is a
                // child of the miner.
                Build.Set(miner, "model", Build.Go("MinerModel"));
                Build.Go("ModelHolder", miner.transform);
                return miner.gameObject;
            });
        }

        /// <summary>The upgrade panel, shut: names, stats, five level marks a row, four upgrade buttons and close.</summary>
        static GameObject UpgradePanel(Transform canvas)
        {
            var go = Build.Ui("UpgradePanel", canvas, typeof(Image));
            var panel = go.AddComponent<UpgradePanel>();
            foreach (var field in new[] { "headerName", "capacityName", "blocksPerHourName", "touchPowerName", "capacity", "blocksPerHour", "touchPower" })
                Build.Set(panel, field, Build.Text(go.transform, char.ToUpper(field[0]) + field.Substring(1)));
            foreach (var row in new[] { "capacity", "minersDamage", "minersSpeed", "touchPower" })
            {
                string name = char.ToUpper(row[0]) + row.Substring(1);
                var marks = new Image[5];
                for (int i = 0; i < 5; i++) marks[i] = Build.Image(go.transform, name + "Level" + (i + 1));
                Build.Set(panel, row + "Levels", marks);
                // Traced for "minersDamage": five Images MinersDamageLevel1 to 5 go into
                // minersDamageLevels, and button UpgradeMinersDamage calls upgradeMinersDamage and
                // is set as minersDamageBtn.
                Build.Set(panel, row + "Btn", Build.Button(go.transform, "Upgrade" + name, panel, "upgrade" + name));
            }
            Build.Set(panel, "levelSprite", Build.Sprite("Level"));
            Build.Set(panel, "levelSpriteFill", Build.Sprite("LevelFilled"));
            var close = Build.Button(go.transform, "UpgradeClose", go, "SetActive", false);
            // The button's first action is go.SetActive(false); panel.close is then added as a
            // second persistent listener.
            close.onClick.AddPersistentListener(panel, "close");
            // The panel starts shut and is returned for Mine's upgradePanel field.
            go.SetActive(false);
            return go;
        }
    }
}
