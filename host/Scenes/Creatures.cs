// The battle's prefabs: GameMechanic's creatures (simple, fast, heavy, jumper; the capture target;
// two bosses and the bosses' minion), the reward popup's panel and item, the resource icon and the
// fire barrel. A creature is spawned at scale 0.1 on the field's axis and turned about z: child 0
// is its hit box (tagged Enemy), 60 below its centre, so 6 units off the axis, on the gun's ray at
// angle 0, and 5 wide (about 48 degrees of the tunnel, so that a sweeping rifle finds it); child 1
// its mesh with the crawl Animator and the health Image; child 2 the explosion.
// A boss stands on the axis, its own box (tagged Boss) wide enough to fill the tunnel.
using UnityEngine;
using UnityStandIn;

namespace Host
{
    public static partial class Scenes
    {
        static (GameObject[] enemies, GameObject capture, GameObject[] bosses, GameObject resourceIcon, GameObject barrel, GameObject rewardPanel, GameObject rewardItem) Creatures()
        {
            var minion = Creature<Enemy_Simple>("Minion", "simple", 1, 1, 1, 5);
            var enemies = new[]
            {
                Creature<Enemy_Simple>("Simple", "simple", 1, 1, 1, 10),
                Creature<Enemy_Fast>("Fast", "fast", 1, 1, 1, 15),
                Creature<Enemy_Heavy>("Heavy", "heavy", 4, 0.5f, 2, 30),
                Creature<Enemy_Jumper>("Jumper", "jumper", 3, 1.5f, 1, 20),
            };
            var bosses = new[] { Boss("Boss", "boss", 30, 0, minion), Boss("MainBoss", "mainBoss", 50, 0.5f, minion) };
            var panel = Engine.Prefab(() =>
            {
                var root = Build.Ui("RewardPanel", null, typeof(UnityEngine.UI.Image));
                Build.Ui("RewardList", root.transform);
                Build.Text(root.transform, "RewardTitle");
                Build.Text(root.transform, "RewardTap");
                return root;
            });
            var item = Engine.Prefab(() =>
            {
                var root = Build.Ui("RewardItem", null);
                Build.Text(root.transform, "RewardAmount");
                Build.Image(root.transform, "RewardIcon");
                return root;
            });
            return (enemies, Creature<Enemy_Capturable>("Capture", "capture", 2, 0.7f, 0, 0), bosses,
                Engine.Prefab(() => Build.Go("ResourceIcon", null, typeof(ResourceSpawn))),
                Engine.Prefab(() => Build.Go("Barrel")), panel, item);
        }

        static GameObject Creature<T>(string name, string type, float health, float speed, int power, int reward) where T : Enemy
        {
            return Engine.Prefab(() =>
            {
                var root = Build.Go(name);
                var enemy = Stats(root.AddComponent<T>(), type, health, speed, power, reward);
                var hit = Build.Go("HitBox", root.transform, typeof(BoxCollider), typeof(ParticleSystem));
                hit.tag = "Enemy";
                hit.transform.localPosition = new Vector3(0, -60, 0);
                hit.GetComponent<BoxCollider>().size = new Vector3(50, 30, 10);
                Build.Set(hit.AddComponent<EnemyHitBox>(), "hitFX", hit.GetComponent<ParticleSystem>());
                var mesh = Build.Go("Mesh", root.transform, typeof(Animator));
                mesh.transform.localPosition = hit.transform.localPosition;
                Build.Go("Explosion", root.transform, typeof(Animator));
                Build.Set(enemy, "enemyAnim", mesh.GetComponent<Animator>());
                Build.Set(enemy, "healthImage", Build.Image(mesh.transform, "Health"));
                if (enemy is Enemy_Capturable capture) capture.captureText = Build.Text(mesh.transform, "CaptureText");
                return root;
            });
        }

        static GameObject Boss(string name, string bossType, float health, float speed, GameObject minion)
        {
            return Engine.Prefab(() =>
            {
                var root = Build.Go(name, null, typeof(BoxCollider));
                root.tag = "Boss";
                root.GetComponent<BoxCollider>().size = new Vector3(12, 12, 1);
                var boss = Stats(root.AddComponent<Enemy_BossLocOne>(), "boss", health, speed, 0, 0);
                Build.Set(boss, "bossType", bossType);
                boss.bossMinion = minion;
                return root;
            });
        }

        static T Stats<T>(T enemy, string type, float health, float speed, int power, int reward) where T : Enemy
        {
            Build.Set(enemy, "type", type);
            Build.Set(enemy, "health", health);
            Build.Set(enemy, "speed", speed);
            Build.Set(enemy, "power", power);
            return Build.Set(enemy, "reward", reward);
        }
    }
}
