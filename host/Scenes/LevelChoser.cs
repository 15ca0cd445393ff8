// The LevelChoser scene: the mission list (twelve missions in a zooming scroll, the special mission,
// back), the mission, equip, weapon-choice and monster-info panels, the display prefabs of the
// creatures, rewards and weapons, the zoo camera, and MissionControl, which outlives the scene.
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the mission list, equip, mission, weapon-choice, monster-info and tutorial panels
        /// into LevelChoserManager, then the reward, weapon and creature prefabs it shows.
        /// </summary>
        static void LevelChoser()
        {
            var canvas = Build.Canvas().transform;
            Common.Loader();
            Build.MainCamera(new Vector3(0, 0, -10));
            // MissionControl sits on its own root object, not under the canvas.
            Build.Go("MissionControl").AddComponent<MissionControl>();
            var zoo = Build.Go("ZooCamera", null, typeof(Camera));
            // The zoo camera is a second Camera, apart from the main one, and is handed to the
            // manager below.
            zoo.transform.position = new Vector3(0, 1, -271);

            var m = Build.Go("LevelChoserManager").AddComponent<LevelChoserManager>();
            m.panelManager = Common.Panels();
            m.zooCamera = zoo;

            var list = Build.Ui("MissionChoser", canvas);
            m.missionChoserPanel = list;
            m.missionSelectLocal = Build.Text(list.transform, "MissionSelect");
            var scroll = Build.Ui("MissionScroll", list.transform, typeof(ScrollRect));
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(1600, 500);
            var content = Build.Ui("MissionList", Build.Ui("Viewport", scroll.transform).transform, typeof(HorizontalLayoutGroup));
            // At 300 units each, twelve buttons and eleven gaps of 40 need 4040 units, far wider
            // than the 1600-wide scroll, so the list has to scroll.
            content.GetComponent<HorizontalLayoutGroup>().spacing = 40;
            m.missionBTNs = new Button[12];
            for (int i = 0; i < 12; i++)
            {
                // Button i passes its own index 0 to 11 to openMissionPanel.
                var b = m.missionBTNs[i] = Build.Button(content.transform, "Mission" + i, m, "openMissionPanel", i);
                // Every mission button starts non-interactable until something enables it.
                b.interactable = false;
                ((RectTransform)b.transform).sizeDelta = new Vector2(300, 300);
                Build.Ui("Face", b.transform);
                Build.Image(b.transform, "Done");
                b.gameObject.AddComponent<ScrollWithZoom>();
            }
            // The special mission passes 12, one past the last list index 11, yet it is not an
            // entry of missionBTNs.
            m.specialMission = Build.Button(list.transform, "SpecialMission", m, "openMissionPanel", 12);
            m.backToBase = Build.Button(list.transform, "BackToBase", m, "toBase");

            var equip = Build.Ui("EquipPanel", canvas);
            m.equipPanel = equip;
            m.primeWeaponLocal = Build.Text(equip.transform, "PrimeWeapon");
            m.secWeaponLocal = Build.Text(equip.transform, "SecWeapon");
            // Slot 1 and slot 2 each pass their number to openWeaponChoser.
            m.weapon1 = WeaponSlot(equip.transform, m, 1);
            m.weapon2 = WeaponSlot(equip.transform, m, 2);

            var mission = Build.Ui("MissionPanel", canvas, typeof(Image));
            m.missionPanel = mission;
            m.missionDetailLocal = Build.Text(mission.transform, "MissionDetailTitle");
            m.missionNumberText = Build.Text(mission.transform, "MissionNumber");
            m.missionDetail = Build.Text(mission.transform, "MissionGoal");
            m.enemyContentPanel = (RectTransform)Build.Ui("Enemies", mission.transform).transform;
            m.rewardContentPanel = (RectTransform)Build.Ui("Rewards", mission.transform).transform;
            m.startButton = Build.Button(mission.transform, "StartMission", m, "startMission");
            m.cancelButton = Build.Button(mission.transform, "CancelMission", m, "closeMissionPanel");

            var chooser = Build.Ui("WeaponChoser", canvas, typeof(Image));
            m.weaponChosePanel = chooser;
            m.weaponContentPanel = (RectTransform)Build.Ui("WeaponList", chooser.transform).transform;
            // The chooser starts hidden.
            chooser.SetActive(false);

            MonsterInfoPanel(canvas, m);

            var tutorial = Build.Ui("TutorialHelp", canvas, typeof(Animator));
            m.tutorialAnimator = tutorial.GetComponent<Animator>();
            m.tutorialSMPoiner = Build.Image(tutorial.transform, "TutorialPointer").gameObject;
            // The tutorial pointer is a child of TutorialHelp and starts hidden.
            m.tutorialSMPoiner.SetActive(false);

            // Reward sprites go in this order: iron, uranium, diamonds, credits.
            m.rewardPics = Build.Sprites("IronReward", "UraniumReward", "DiamondReward", "CreditReward");
            m.rewardPrefab = Engine.Prefab(() =>
            {
                var r = Build.Image(null, "Reward").transform;
                Build.Text(r, "RewardAmount");
                return r.gameObject;
            });
            m.weaponPrefab = Engine.Prefab(() =>
            {
                var b = Build.Button(null, "WeaponChoice").transform;
                Build.Image(b, "WeaponChoiceIcon");
                return b.gameObject;
            });
            // Four enemy icons; for example, HeavyCreature gets health 4, speed 0.5, power 2 and
            // reward 30.
            m.enemyPrefabs = new[]
            {
                Creature("SimpleCreature", "simple", 1, 1, 1, 10),
                Creature("FastCreature", "fast", 1, 1, 1, 15),
                Creature("HeavyCreature", "heavy", 4, 0.5f, 2, 30),
                Creature("JumperCreature", "jumper", 3, 1.5f, 1, 20),
            };
            // The capture creature sits in a one-element array, with power 0 and reward 0.
            m.captureEnemyPrefab = new[] { Creature("CaptureCreature", "capture", 2, 0.7f, 0, 0) };
        }

        /// <summary>An equipped weapon's slot: a button that opens the chooser, its icon as child 0.</summary>
        static RectTransform WeaponSlot(Transform parent, LevelChoserManager m, int slot)
        {
            // The button passes slot to openWeaponChoser, and the icon is built as its child.
            var b = Build.Button(parent, "Weapon" + slot, m, "openWeaponChoser", slot);
            Build.Image(b.transform, "Weapon" + slot + "Icon");
            return (RectTransform)b.transform;
        }

        static void MonsterInfoPanel(Transform canvas, LevelChoserManager m)
        {
            var p = Build.Ui("MonsterInfo", canvas, typeof(Image)).transform;
            m.monsterInfoPanel = p.gameObject;
            m.monsterHealthText = Build.Text(p, "HealthLabel");
            m.monsterHealthAmount = Build.Text(p, "Health");
            m.monsterSpeedText = Build.Text(p, "SpeedLabel");
            m.monsterSpeedAmount = Build.Text(p, "Speed");
            m.monsterPowerText = Build.Text(p, "PowerLabel");
            m.monsterPowerAmount = Build.Text(p, "Power");
            m.monsterRewardText = Build.Text(p, "RewardLabel");
            // KillReward is a child of RewardLabel, so hiding the label on the next line hides the
            // amount too; the other amounts are siblings of their labels.
            m.monsterRewardAmount = Build.Text(m.monsterRewardText.transform, "KillReward");
            m.monsterRewardText.gameObject.SetActive(false);
            m.monsterDescriptionText = Build.Text(p, "Description");
            Build.Button(p, "MonsterClose", m, "closeMonsterInfo");
            // The whole panel starts hidden; closeMonsterInfo is wired to its close button.
            p.gameObject.SetActive(false);
        }

        /// <summary>A creature's icon in the mission panel, with the stats monster info shows.</summary>
        static GameObject Creature(string name, string type, float health, float speed, float power, int reward)
        {
            // The stats are captured by the lambda, so every object it builds carries the same
            // type, health, speed, power and reward.
            return Engine.Prefab(() =>
            {
                var go = Build.Image(null, name).gameObject;
                var info = go.AddComponent<EnemyInfo>();
                info.type = type;
                info.health = health;
                info.speed = speed;
                info.power = power;
                info.reward = reward;
                return go;
            });
        }
    }
}
