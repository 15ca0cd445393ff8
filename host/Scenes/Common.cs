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
