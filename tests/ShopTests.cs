// The Shop: the weapon drum, buying and upgrading weapons and boosters, and the diamond packs.
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>A player who ended the tutorial, in the Shop.</summary>
        static Session AtShop(string prefs = null, System.Action saved = null)
        {
            prefs = prefs ?? Play.NewPrefs();
            // The saved setup is written before the Shop opens, so the Shop starts with those
            // values.
            if (saved != null) Play.Prefs(prefs, saved);
            var s = Play.Into("Shop", prefs);
            Assert.Equal("Shop", s.Scene);
            return s;
        }

        /// <summary>
        /// Reads a saved integer balance or level.
        /// </summary>
        static int Saved(string key) { return PlayerPrefsUtility.GetEncryptedInt(key); }

        /// <summary>
        /// Runs one gesture or key, then waits 0.7 s so the drum has finished turning before the
        /// next read.
        /// </summary>
        static void Turn(Session s, string how)
        {
            s.Run(how);
            s.Wait(0.7f);
        }

        [Fact]
        public void TheDrumTurnsThroughTheWeaponsAndAnUnownedOneIsBoughtUpgradedAndKept()
        {
            string prefs = Play.NewPrefs();
            var s = AtShop(prefs);
            Assert.Contains("WeaponName: Pistol", s.Show());
            // The drum opens on the Pistol. Its rate bar is kept to show that the SMG's bar
            // differs.
            float pistolRate = Play.Fill("ShootRateLevel");

            Turn(s, "swipe down");
            Assert.Contains("WeaponName: SMG", s.Show());
            Assert.NotEqual(pistolRate, Play.Fill("ShootRateLevel"));
            Turn(s, "swipe up");
            Assert.Contains("WeaponName: Pistol", s.Show());
            // The W key turns the drum one step up; five steps pass all five weapons and return to
            // the Pistol.
            for (int i = 0; i < 5; i++) Turn(s, "key W");
            Assert.Contains("WeaponName: Pistol", s.Show());

            // Buying the SMG with resources takes 5000 credits, 100 iron and 10 uranium from
            // 30000, 500 and 40, and the Buy button goes away.
            Turn(s, "swipe down");
            s.Run("tap Buy");
            s.Run("tap PayResources");
            string bought = s.Show();
            Assert.Contains("Credits: 25000", bought);
            Assert.Contains("Res1: 400", bought);
            Assert.Contains("Res2: 30", bought);
            Assert.DoesNotContain("[button] Buy", bought);

            float damage = Play.Fill("DamageLevel");
            // The first damage upgrade costs 2500 credits and the next 3750, half as much again.
            // The price still reads 3750 after quitting and reopening, so the new level was saved.
            s.Run("tap DamageUpgrade");
            Assert.Contains("PayCredits: 2500", s.Show());
            s.Run("tap PayResources");
            Assert.True(Play.Fill("DamageLevel") > damage);
            s.Run("tap DamageUpgrade");
            Assert.Contains("PayCredits: 3750", s.Show());
            s.Run("quit");

            s = AtShop(prefs);
            Turn(s, "swipe down");
            s.Run("tap DamageUpgrade");
            Assert.Contains("PayCredits: 3750", s.Show());
        }

        [Fact]
        public void TheBoosterSideBuysAndUpgradesAQuakeAndTheWayBackLoadsBase()
        {
            var s = AtShop();
            // A right swipe moves to the boosters, where a down swipe leaves the drum on the
            // Pistol.
            Turn(s, "swipe right");
            Turn(s, "swipe down");
            Assert.Contains("WeaponName: Pistol", s.Show());

            // Buying and upgrading the quake takes 2250 credits, 750 of them for the upgrade. It
            // leaves 4 quakes and sets quakeLevel to 2, with the second power mark green.
            s.Run("tap QuakeBuy");
            s.Run("tap PayResources");
            s.Run("tap QuakeUpgrade");
            Assert.Contains("PayCredits: 750", s.Show());
            s.Run("tap PayResources");
            string shown = s.Show();
            Assert.Contains("QuakeAmount: 4", shown);
            Assert.Contains("Credits: 27750", shown);
            Assert.Equal(2, Saved(RegistryManager.quakeLevel));
            Assert.Equal(Color.green, Session.Find("QuakePower/2").GetComponent<Image>().color);

            // A left swipe returns to the drum, which turns again.
            Turn(s, "swipe left");
            Turn(s, "swipe down");
            Assert.Contains("WeaponName: SMG", s.Show());

            s.Run("tap ExitBoosters");
            Play.ThroughLoader(s);
            Assert.Equal("Base", s.Scene);
        }

        [Fact]
        public void TheBoostersButtonLeavesTheDrumAndALeftSwipeTurnsBack()
        {
            var s = AtShop();
            // After ToBoosters the S key leaves the drum where it was, and a left swipe makes
            // turnback the camera's last trigger.
            s.Run("tap ToBoosters");
            Turn(s, "key S");
            Assert.Contains("WeaponName: Pistol", s.Show());
            Turn(s, "swipe left");
            Assert.Equal("turnback", Object.FindObjectOfType<ShopController>().cameraAnim.Triggers[^1]);
        }

        [Fact]
        public void ADiamondPackShowsThePurchasePanelWithTheStoresRefusal()
        {
            var s = AtShop();
            // The store refuses the pack and the panel says so. The 20 diamonds change neither on
            // screen nor in the save.
            s.Run("tap Diamonds100");
            string shown = s.Show();
            Assert.Contains("PurchaseText: Purchase failed. Please try again later.", shown);
            Assert.Contains("Diamonds: 20", shown);
            Assert.Equal(20, Saved(RegistryManager.Diamonds));
        }

        [Fact]
        public void OnASecondVisitAPackShowsTheRefusalAndAPaidAnswerAddsItsDiamonds()
        {
            var s = AtShop();
            // The second visit goes out to Base and back through the loader before tapping a pack.
            // A paid answer for id500diamonds then adds 500 to the 20.
            s.Run("tap Diamonds100");
            s.Run("tap Exit");
            Play.ThroughLoader(s);
            s.Run("tap Shop");
            s.Wait(1f);
            Play.ThroughLoader(s);
            s.Run("tap Diamonds500");
            Assert.Contains("PurchaseText: Purchase failed. Please try again later.", s.Show());
            StandInStore.PayForTest(PurchaseManager.id500diamonds);
            string shown = s.Show();
            Assert.Contains("PurchaseText: Purchase complete! Diamonds added.", shown);
            Assert.Contains("Diamonds: 520", shown);
        }

        [Theory]
        [InlineData("Credits", 4000, "PayResources", "CreditsFrame")]
        [InlineData("Uranium", 4, "PayResources", "Res2Frame")]
        [InlineData("Diamonds", 9, "PayDiamonds", "DiamondsFrame")]
        public void APaymentShortOfOneAmountTakesNothing(string key, int amount, string pay, string flashes)
        {
            // Each row sets one balance just under the SMG's price (4000 credits, 4 uranium or 9
            // diamonds) and pays with the matching button.
            var s = AtShop(null, () => PlayerPrefsUtility.SetEncryptedInt(key, amount));
            int credits = Saved("Credits"), iron = Saved("Iron"), uranium = Saved("Uranium"), diamonds = Saved("Diamonds");
            Turn(s, "swipe down");
            s.Run("tap Buy");
            s.Run("tap " + pay);
            // After 0.25 s the short balance's frame is red. No balance has moved, weapon 1 is
            // still not owned, and Buy is still offered.
            s.Wait(0.25f);

            Assert.Equal(Color.red, Session.Find(flashes).GetComponent<Image>().color);
            Assert.Equal(new[] { credits, iron, uranium, diamonds }, new[] { Saved("Credits"), Saved("Iron"), Saved("Uranium"), Saved("Diamonds") });
            Assert.False(Weapons.hasWeapon(1));
            Assert.Contains("[button] Buy", s.Show());
        }

        [Theory]
        [InlineData(1, "6000", "100", "15", "25")]
        [InlineData(4, "15000", "250", "37", "62")]
        public void AStatUpgradeCostsMoreAtEachLevel(int level, string credits, string iron, string uranium, string diamonds)
        {
            // A weapons entry is the id, then ':', then stat levels separated by '/', then '&'.
            // The third level is the one DamageUpgrade raises, as AStatStopsAtItsCap shows.
            var s = AtShop(null, () => PlayerPrefsUtility.SetEncryptedString(RegistryManager.weapons, "3:1/1/" + level + "/1/1/&"));
            // Two up turns bring weapon 3 to the front, since one up turn from the Pistol shows
            // weapon 4.
            Turn(s, "swipe up");
            Turn(s, "swipe up");
            // The price is the level-1 price times (level + 1) / 2, rounded down. Level 4 gives
            // 2.5 times, so 6000, 100, 15 and 25 become 15000, 250, 37 and 62.
            s.Run("tap DamageUpgrade");
            string shown = s.Show();
            Assert.Contains("PayCredits: " + credits, shown);
            Assert.Contains("PayRes1: " + iron, shown);
            Assert.Contains("PayRes2: " + uranium, shown);
            Assert.Contains("PayDiamondsAmount: " + diamonds, shown);
        }

        [Fact]
        public void AStatStopsAtItsCap()
        {
            var s = AtShop(null, () =>
            {
                // Damage sits at 5 and the radius at its cap of 6, so RadiusUpgrade is absent and
                // its level and next bars match; 45 uranium covers the damage upgrade.
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.weapons, "3:1/1/5/1/6/&");
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Uranium, 45);
            });
            Turn(s, "swipe up");
            Turn(s, "swipe up");
            string shown = s.Show();
            Assert.DoesNotContain("RadiusUpgrade", shown);
            Assert.Equal(Play.Fill("RadiusLevel"), Play.Fill("RadiusNext"));

            // One upgrade takes damage to 6, after which its button goes and the saved entry reads
            // 6 there too.
            s.Run("tap DamageUpgrade");
            s.Run("tap PayResources");
            Assert.DoesNotContain("DamageUpgrade", s.Show());
            Assert.Equal(Play.Fill("DamageLevel"), Play.Fill("DamageNext"));
            Assert.Equal("3:1/1/6/1/6/&", PlayerPrefsUtility.GetEncryptedString(RegistryManager.weapons));
        }

        [Theory]
        [InlineData("swipe up", 1, 11, new[] { 4, 0, 1, 3, 2 })]
        [InlineData("swipe down", 5, 5, new[] { 0, 1, 2, 4, 3 })]
        public void TheDrumWrapsWeaponsAndContainersBothWays(string how, int turns, int container, int[] weapons)
        {
            var s = AtShop();
            for (int i = 0; i < turns; i++) Turn(s, how);
            // Twelve containers hold five weapons, one each, and the slots checked are the front
            // container, the two after it and the two before. One up turn puts weapon 4 in
            // container 11. Five down turns reach container 5 yet bring weapon 0 back, so
            // containers and weapons wrap at different counts.
            int[] slots = { container, (container + 1) % 12, (container + 2) % 12, (container + 11) % 12, (container + 10) % 12 };
            for (int i = 0; i < 5; i++)
            {
                var drum = Session.Find("Container" + slots[i]).transform;
                Assert.Equal(1, drum.childCount);
                Assert.Equal(weapons[i], drum.GetChild(0).GetComponent<WeaponControl>().id);
            }
            Assert.Contains("WeaponName: " + Weapons.weapons[weapons[0]].weaponName, s.Show());
        }

        [Fact]
        public void BoosterUpgradesLockAtLevelFive()
        {
            // From level 4 one upgrade reaches 5. That locks the quake upgrade and turns its fifth
            // mark green, while FireBarrelUpgrade stays unlocked.
            var s = AtShop(null, () => PlayerPrefsUtility.SetEncryptedInt(RegistryManager.quakeLevel, 4));
            s.Run("tap QuakeUpgrade");
            s.Run("tap PayResources");
            Assert.Contains("[button] QuakeUpgrade (locked)", s.Show());
            Assert.Equal(5, Saved(RegistryManager.quakeLevel));
            Assert.Equal(Color.green, Session.Find("QuakePower/5").GetComponent<Image>().color);
            Assert.Contains("[button] FireBarrelUpgrade\n", s.Show());
        }
    }
}
