// The Shop scene: ShopController with the weapon drum (twelve containers 30 degrees apart), the stat
// bars with their upgrade buttons, the booster cards, the diamond packs and the purchase panel, the
// payment panel and the resources panel; the camera and the button group carry the animators.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds ShopController with the drum, buttons, stat bars, booster cards, diamond packs
        /// and purchase panel; the camera and button group each get an Animator for it.
        /// </summary>
        static void Shop()
        {
            var canvas = Build.Canvas().transform;
            Common.Loader();
            var camera = Build.MainCamera(new Vector3(0, 0, -10));
            Common.ResourcesPanel(canvas);
            Common.BuyPanel(canvas);

            var shop = Build.Go("ShopController").AddComponent<ShopController>();
            shop.canvas = canvas;
            shop.cameraAnim = camera.gameObject.AddComponent<Animator>();
            shop.rotateSound = Build.Clip("DrumRotate");
            Build.Set(shop, "weaponName", Build.Text(canvas, "WeaponName"));

            shop.drumTransform = Build.Go("Drum").transform;
            shop.weaponContainers = new GameObject[12];
            for (int i = 0; i < 12; i++)
            {
                var c = Build.Go("Container" + i, shop.drumTransform).transform;
                c.localRotation = Quaternion.Euler(-30 * i, 0, 0);
                // Traced: container 0 sits at (0,0,-3); container 3, turned -90 about x, sits at
                // (0,-3,0). Twelve steps of 30 close a circle of radius 3 round the drum.
                c.localPosition = c.localRotation * new Vector3(0, 0, -3);
                shop.weaponContainers[i] = c.gameObject;
            }

            var buttons = Build.Ui("ShopButtons", canvas);
            shop.buttonAnim = buttons.AddComponent<Animator>();
            shop.buyButton = Build.Button(buttons.transform, "Buy", shop, "buy");
            // Adds the hidden BuyHint and returns the BuyText label.
            shop.buyButtonText = Labelled(shop.buyButton, "BuyText");
            // Upgrade is built with no target or method here.
            shop.upgadeButton = Build.Button(buttons.transform, "Upgrade");
            shop.upgradeButtonText = Labelled(shop.upgadeButton, "UpgradeText");
            shop.toArmorButton = Build.Button(buttons.transform, "ToBoosters", shop, "openArmor");
            shop.toArmorButtonText = Build.Text(shop.toArmorButton.transform, "ToBoostersText");
            shop.toWeaponButton = Build.Button(buttons.transform, "ToWeapons", shop, "openWeapon");
            shop.toWeaponButtonText = Build.Text(shop.toWeaponButton.transform, "ToWeaponsText");
            // Both exit buttons call toBase, Exit with 0 and ExitBoosters with 1.
            shop.toBaseButton = Build.Button(buttons.transform, "Exit", shop, "toBase", 0);
            shop.exitButtonText = Labelled(shop.toBaseButton, "ExitText");
            shop.toBaseInStuffButton = Build.Button(buttons.transform, "ExitBoosters", shop, "toBase", 1);
            shop.exitArmorButtonText = Build.Text(shop.toBaseInStuffButton.transform, "ExitBoostersText");

            var stats = Build.Ui("Stats", canvas).transform;
            Build.Set(shop, "shootRate", Bar<ShootRate>(stats, "ShootRate", out shop.shootRateText));
            Build.Set(shop, "damage", Bar<Damage>(stats, "Damage", out shop.damageText));
            Build.Set(shop, "ammo", Bar<Ammo>(stats, "Ammo", out shop.ammoAmountText));
            // The inner Build.Set gives the bar max 0.5 and hands the bar back, so the bar itself
            // goes into reloadTime.
            Build.Set(shop, "reloadTime", Build.Set(Bar<ReloadTime>(stats, "ReloadTime", out shop.reloadTimeText), "max", 0.5f));
            Build.Set(shop, "amount", Bar<Amount>(stats, "Amount", out shop.amountText));
            // Accuracy gets max 2 and radius max 10 the same way; the other bars get no max here.
            Build.Set(shop, "accuracy", Build.Set(Bar<Accuracy>(stats, "Accuracy", out shop.accuracyText), "max", 2f));
            Build.Set(shop, "radius", Build.Set(Bar<Radius>(stats, "Radius", out shop.radiusText), "max", 10f));

            var boosters = Build.Ui("Boosters", canvas).transform;
            var kinds = new[] { "quake", "fireBarrel", "icyShower" };
            var data = new Booster[3];
            shop.boosterButtons = new Button[3];
            shop.upgradeBoosterButtons = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                // The first letter is raised, so "fireBarrel" gives "FireBarrel".
                string name = char.ToUpper(kinds[i][0]) + kinds[i].Substring(1);
                var card = Build.Ui(name, boosters);
                data[i] = card.AddComponent<Booster>();
                data[i].type = kinds[i];
                data[i].res1Type = ResType.Iron;
                data[i].res2Type = ResType.Uranium;
                // Prices rise with i: credits 1500, 2000 and 2500, iron 20, 25 and 30, uranium
                // always 2, diamonds 5, 7 and 9.
                data[i].credits = 1500 + 500 * i;
                data[i].res1 = 20 + 5 * i;
                data[i].res2 = 2;
                data[i].diamonds = 5 + 2 * i;
                shop.boosterButtons[i] = Build.Button(card.transform, name + "Buy", shop, "buyBooster", i);
                shop.upgradeBoosterButtons[i] = Build.Button(card.transform, name + "Upgrade", shop, "upgradeBooster", i);
                // The shop field is the lower-case kind plus "Amount", for example
                // "fireBarrelAmount".
                Build.Set(shop, kinds[i] + "Amount", Build.Text(card.transform, name + "Amount"));
                var power = Build.Ui(name + "Power", card.transform);
                // Five Images named "1" to "5" under the power panel.
                for (int s = 1; s <= 5; s++) Build.Image(power.transform, s.ToString());
                Build.Set(shop, kinds[i] + "PowerPanel", power);
            }
            // The three Booster components go in as one array in quake, fireBarrel, icyShower
            // order.
            Build.Set(shop, "boostersType", data);

            shop.inAppContainer = (RectTransform)Build.Ui("InApp", canvas).transform;
            foreach (int pack in new[] { 100, 500, 1000, 5000 })
                Build.Button(shop.inAppContainer, "Diamonds" + pack, shop, "buyDiamond", pack);

            shop.purchasePanel = Build.Ui("PurchasePanel", canvas, typeof(Image));
            Build.Ui("PurchaseWaiting", shop.purchasePanel.transform, typeof(Image));
            Build.Text(Build.Ui("PurchaseComplete", shop.purchasePanel.transform, typeof(Image)).transform, "PurchaseText");
            // The panel starts hidden, with its waiting and complete children inside.
            shop.purchasePanel.SetActive(false);
        }

        /// <summary>A button's hint (child 0, shown by the tutorial) and its label.</summary>
        static Text Labelled(Button button, string text)
        {
            // "BuyText" gives a hint named "BuyHint", built before the label.
            Build.Ui(text.Replace("Text", "Hint"), button.transform, typeof(Image)).SetActive(false);
            return Build.Text(button.transform, text);
        }

        /// <summary>A stat bar: its label, the current and next level Images and the upgrade button.</summary>
        static T Bar<T>(Transform parent, string name, out Text label) where T : MonoBehaviour
        {
            // The bar component T is added to a new UI object named name.
            var bar = Build.Ui(name, parent).AddComponent<T>();
            label = Build.Text(bar.transform, name + "Text");
            Build.Set(bar, "level", Build.Image(bar.transform, name + "Level"));
            Build.Set(bar, "futureLevel", Build.Image(bar.transform, name + "Next"));
            // The upgrade button calls the bar's own upgrade, and its GameObject, not the Button,
            // is set as button.
            Build.Set(bar, "button", Build.Button(bar.transform, name + "Upgrade", bar, "upgrade").gameObject);
            return bar;
        }
    }
}
