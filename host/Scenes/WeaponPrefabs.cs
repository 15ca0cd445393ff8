// The weapon prefabs that Weapons keeps (ids equal to their index): prices, base stats and the
// level-1 current values as the inspector holds them, icons, an AudioSource, and a projectile
// prefab whose child 0 holds ProjectileParams (the rocket's with its smoke child and explosion).
// A projectile starts 5.5 above the gun, on the tunnel's axis: its hit box sits 6 below, on the
// rifle's line of fire, and a pellet's spin about its axis sweeps the hit box along the wall.
using UnityEngine;
using UnityStandIn;

namespace Host
{
    public static partial class Scenes
    {
        static WeaponControl[] WeaponPrefabs()
        {
            var explosion = Engine.Prefab(() => Build.Go("RocketExplosion", null, typeof(Explode_R)));
            return new[]
            {
                Weapon(0, "Pistol", weaponT.rifle, 2000, 50, 5, 10, 0.5f, 1.5f, 1f, 12, Projectile("PistolBullet", "bullet", 1f, null)),
                Weapon(1, "SMG", weaponT.rifle, 5000, 100, 10, 20, 0.1f, 2f, 0.5f, 30, Projectile("SMGBullet", "bullet", 0.5f, null)),
                Weapon(2, "Shotgun", weaponT.shotgun, 8000, 150, 20, 30, 0.8f, 2f, 0.5f, 6, Projectile("Pellet", "bullet", 0.5f, null), amount: 8f, accuracy: 5f),
                Weapon(3, "Rocket Launcher", weaponT.rocketlauncher, 12000, 200, 30, 50, 1.2f, 2.5f, 3f, 4, Projectile("Rocket", "rocket", 3f, explosion), radius: 3f),
                Weapon(4, "Assault Rifle", weaponT.rifle, 20000, 300, 40, 80, 0.15f, 2f, 1f, 25, Projectile("RifleBullet", "bullet", 1f, null)),
            };
        }

        static WeaponControl Weapon(int id, string name, weaponT type, int credits, int iron, int uranium, int diamonds,
            float shootRate, float reloadTime, float damage, int ammo, GameObject projectile, float amount = 15f, float accuracy = 2.5f, float radius = 5f)
        {
            return Engine.Prefab(() =>
            {
                var w = Build.Go(name, null, typeof(AudioSource)).AddComponent<WeaponControl>();
                w.id = id;
                w.weaponName = name;
                w.weaponIcon = Build.Sprite(name + "Icon");
                w.weaponSwapIcon = Build.Sprite(name + "SwapIcon");
                w.weaponType = type;
                w.res1Type = ResType.Iron;
                w.res2Type = ResType.Uranium;
                w.credits = credits;
                w.res1 = iron;
                w.res2 = uranium;
                w.diamonds = diamonds;
                w.shootRate = w.currentShootRate = shootRate;
                w.reloadTime = w.currentReloadTime = reloadTime;
                w.damage = w.currentDamage = damage;
                w.amount = w.currentAmount = amount;
                w.accuracy = w.currentAccuracy = accuracy;
                w.radius = w.currentRadius = radius;
                w.ammo = ammo;
                w.currentAmmo = w.ammoLeft = ammo;
                w.projectile = projectile;
                return w.gameObject;
            }).GetComponent<WeaponControl>();
        }

        static GameObject Projectile(string name, string type, float damage, GameObject explosion)
        {
            return Engine.Prefab(() =>
            {
                var fly = Build.Go(name).AddComponent<ProjectileFly>();
                fly.bulletSpeed = type == "rocket" ? 30 : 50;
                fly.shootFX = Build.Clip(name + "Shot");
                fly.impactFX = Build.Clip(name + "Impact");
                var hitBox = Build.Go("HitBox", fly.transform, typeof(BoxCollider));
                hitBox.tag = "Projectile";
                hitBox.transform.localPosition = new Vector3(0, -6, 0);
                hitBox.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 1f);
                var p = hitBox.AddComponent<ProjectileParams>();
                p.projectileType = type;
                p.damage = damage;
                p.explPrefab = explosion;
                if (type == "rocket") Build.Go("Smoke", hitBox.transform, typeof(ParticleSystem));
                return fly.gameObject;
            });
        }
    }
}
