// What every scene shares: the loading-screen prefab with its LoadManager, the resources panel and
// the close overlay of PanelManager.
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Host
{
    public static class Common
    {
        static GameObject loadScreen, closePanel;

        public static void Reset() { loadScreen = closePanel = null; }

        /// <summary>The ad confirmation panel: the video's state and a cancel button; shut until a script opens it.</summary>
        public static AdsChecker AdsPanel(Transform parent)
        {
            var go = Build.Ui("AdsChecker", parent, typeof(Image));
            var ads = go.AddComponent<AdsChecker>();
            Build.Set(ads, "adsText", Build.Text(go.transform, "AdsText"));
            var cancel = Build.Button(go.transform, "AdsCancel", ads, "cancel");
            Build.Set(ads, "buttonText", Build.Text(cancel.transform, "AdsCancelText"));
            go.SetActive(false);
            return ads;
        }

        /// <summary>
        /// The payment panel and its three prefabs (one resource, two resources, diamonds): child 0
        /// the close Button, child 1 the pay Buttons (resources, then diamonds), child 2 the title.
        /// </summary>
        public static BuyPanel BuyPanel(Transform parent)
        {
            var panel = Build.Go("BuyPanel", parent).AddComponent<BuyPanel>();
            Build.Set(panel, "resourcesSprites", Build.Sprites("IronIcon", "UraniumIcon"));
            Build.Set(panel, "buyPanelOneResource", PayPrefab(panel, "BuyOneResource", "oneResource", 1));
            Build.Set(panel, "buyPanelTwoResources", PayPrefab(panel, "BuyTwoResources", "twoResources", 2));
            Build.Set(panel, "buyPanelDiamonds", PayPrefab(panel, "BuyDiamonds", "diamonds", 0));
            return panel;
        }

        static GameObject PayPrefab(BuyPanel panel, string name, string prefix, int resources)
        {
            return Engine.Prefab(() =>
            {
                var root = Build.Ui(name, null, typeof(Image), typeof(Animator));
                Build.Button(root.transform, "PayClose");
                var buttons = Build.Ui("PayButtons", root.transform);
                if (resources > 0)
                {
                    var pay = Build.Button(buttons.transform, "PayResources").transform;
                    Build.Set(panel, prefix + "BtnCreditsText", Build.Text(pay, "PayCredits"));
                    for (int i = 1; i <= resources; i++)
                    {
                        Build.Set(panel, prefix + "BtnRes" + i + "Text", Build.Text(pay, "PayRes" + i));
                        Build.Set(panel, prefix + "BtnRes" + i + "Image", Build.Image(pay, "PayRes" + i + "Icon"));
                    }
                }
                var diamonds = Build.Button(buttons.transform, "PayDiamonds").transform;
                Build.Set(panel, resources == 0 ? "diamondsBtnText" : prefix + "DiamondsBtnText1", Build.Text(diamonds, "PayDiamondsAmount"));
                Build.Set(panel, prefix + "MainText", Build.Text(root.transform, "PayTitle"));
                return root;
            });
        }

        /// <summary>The loading screen: children 0, 1 and 2 are the tip Text, the tap Text and the progress Image.</summary>
        public static GameObject LoadScreen
        {
            get
            {
                return loadScreen ?? (loadScreen = Engine.Prefab(() =>
                {
                    var root = Build.Ui("LoadScreen", null, typeof(Image));
                    Build.Text(root.transform, "Tip");
                    Build.Text(root.transform, "TapText");
                    Build.Image(root.transform, "Progress").fillAmount = 0f;
                    return root;
                }));
            }
        }

        /// <summary>The overlay PanelManager puts behind an open panel: a Button.</summary>
        public static GameObject ClosePanel
        {
            get
            {
                return closePanel ?? (closePanel = Engine.Prefab(() => Build.Ui("ClosePanel", null, typeof(Image), typeof(Button))));
            }
        }

        public static LoadManager Loader()
        {
            var loader = Build.Go("LoadManager").AddComponent<LoadManager>();
            loader.loadScreen = LoadScreen;
            return loader;
        }

        public static PanelManager Panels()
        {
            var panels = Build.Go("PanelManager").AddComponent<PanelManager>();
            panels.closePanel = ClosePanel;
            return panels;
        }

        /// <summary>The header bar: credits, diamonds, two resources and the ore, each Text inside a framed Image.</summary>
        public static ResourcesPanel ResourcesPanel(Transform canvas)
        {
            var go = Build.Ui("ResourcesPanel", canvas);
            var panel = go.AddComponent<ResourcesPanel>();
            panel.resourcesSprite = Build.Sprites("IronIcon", "UraniumIcon");
            panel.oreSprite = Build.Sprites("IronOreIcon", "UraniumOreIcon");
            foreach (var slot in new[] { "credits", "diamonds", "res1", "res2", "ore" })
            {
                string name = char.ToUpper(slot[0]) + slot.Substring(1);
                var frame = Build.Ui(name + "Frame", go.transform, typeof(Image));
                Build.Set(panel, slot + "Text", Build.Text(frame.transform, name));
                if (slot.StartsWith("res") || slot == "ore") Build.Set(panel, slot + "Image", Build.Image(frame.transform, name + "Icon"));
            }
            return panel;
        }
    }
}
