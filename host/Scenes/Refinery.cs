// The Refinery scene: RefineryNavigator over the iron and the uranium refinery (each a
// RefineryOreToRes with its start, process and finish panels), the swap and back buttons, the ad
// panel both refineries share, the resources panel and the audio source tagged refinery_source.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void Refinery()
        {
            var canvas = Build.Canvas().transform;
            Common.Loader();
            Build.MainCamera(new Vector3(0, 0, -10));
            Common.ResourcesPanel(canvas);
            // The audio source is found by its refinery_source tag, not through a field.
            Build.Go("RefinerySource", null, typeof(AudioSource)).tag = "refinery_source";

            var nav = Build.Ui("Refineries", canvas).AddComponent<RefineryNavigator>();
            // The rotating model is a scene object outside the canvas, apart from the two refinery
            // panels.
            nav.rotateRefinery = Build.Go("RefineryModel", null, typeof(Animator)).GetComponent<Animator>();
            nav.swapSound = Build.Clip("SwapSound");
            // One ads panel is passed into both refiners, so they share it.
            var ads = Common.AdsPanel(canvas);
            var back = Build.Button(canvas, "Back", nav, "toBase");
            // The back pointer is a child of Back and starts hidden.
            Build.Ui("BackPointer", back.transform, typeof(Image)).SetActive(false);
            var iron = Refiner(nav.transform, "IronRefinery", OreType.Iron, ResType.Iron, 20, 2f, ads, back);
            // orePerUnit and minutesPerUnit go into oreTo1Res and minutesTo1Res: 20 and 2 for
            // iron, 5 and 6 for uranium.
            var uranium = Refiner(nav.transform, "UraniumRefinery", OreType.Uranium, ResType.Uranium, 5, 6f, ads, back);
            nav.panels = new[] { iron, uranium };
            nav.swapResAnim = new[] { iron.GetComponent<Animator>(), uranium.GetComponent<Animator>() };
            nav.swapRes = Build.Button(canvas, "Swap", nav, "nextResource");
        }

        static GameObject Refiner(Transform parent, string name, OreType ore, ResType res, int orePerUnit, float minutesPerUnit, AdsChecker ads, Button back)
        {
            // Builds one refinery: its settings and stock display, then start, process and finish
            // panels, each a CanvasGroup child wired into RefineryOreToRes.
            var go = Build.Ui(name, parent, typeof(Animator));
            var r = go.AddComponent<RefineryOreToRes>();
            var t = go.transform;
            Build.Set(r, "oreType", ore);
            r.resType = res;
            Build.Set(r, "oreTo1Res", orePerUnit);
            Build.Set(r, "minutesTo1Res", minutesPerUnit);
            Build.Set(r, "currentOreImage", Build.Image(t, "OreStockIcon"));
            Build.Set(r, "currentOreText", Build.Text(t, "OreStock"));
            r.backGround = Build.Image(t, "RefineBack");
            // refineBackAnim sits on the background Image's own object.
            r.refineBackAnim = r.backGround.gameObject.AddComponent<Animator>();
            r.rawResource = Build.Image(t, "RawResource").gameObject;
            r.doneResource = Build.Image(t, "DoneResource").gameObject;
            r.dust = Build.Go("Dust", t, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            // Gray and white are stored as the inactive and active colours.
            r.inactiveGo = Color.gray;
            r.activeGo = Color.white;
            r.toBaseBtn = back;
            r.adsChecker = ads;

            var start = Panel(r, t, "StartPanel", "startPanel");
            r.startButtonCG = start.GetComponent<CanvasGroup>();
            r.startRefineAnim = start.gameObject.AddComponent<Animator>();
            // The start panel's animator calls disableStartPanel at 0.5 in slider_down and
            // disableFinishPanel at 0.5 in slider_up.
            r.startRefineAnim.AddEvent("slider_down", 0.5f, r, "disableStartPanel");
            r.startRefineAnim.AddEvent("slider_up", 0.5f, r, "disableFinishPanel");
            r.slider = Build.Ui("Amount", start, typeof(Slider)).GetComponent<Slider>();
            // wholeNumbers makes the slider step by whole amounts.
            r.slider.wholeNumbers = true;
            r.arrows = Build.Ui("Arrows", start, typeof(Image), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            Build.Set(r, "oreImage", Build.Image(start, "OreIcon"));
            Build.Set(r, "oreText", Build.Text(start, "OreAmount"));
            Build.Set(r, "resImage", Build.Image(start, "ResIcon"));
            Build.Set(r, "resText", Build.Text(start, "ResAmount"));
            Build.Set(r, "timeText", Build.Text(start, "RefineTime"));
            r.startRefineBtn = Build.Button(start, "StartRefine", r, "startRefine");
            r.goText = Build.Text(r.startRefineBtn.transform, "GoText", "GO");

            var process = Panel(r, t, "ProcessPanel", "processPanel");
            r.processPanelCG = process.GetComponent<CanvasGroup>();
            Build.Set(r, "processResImage", Build.Image(process, "ProcessResIcon"));
            Build.Set(r, "processResText", Build.Text(process, "ProcessRes"));
            var bar = Build.Image(process, "ProgressBar");
            // Filled type lets the bar be driven by its fillAmount.
            bar.type = Image.Type.Filled;
            Build.Set(r, "progressBar", bar);
            Build.Set(r, "timeLeft", Build.Text(process, "TimeLeft"));
            // ADSSpeedUp and adsButton refer to the same button.
            r.ADSSpeedUp = r.adsButton = Build.Button(process, "AdSpeedUp", r, "showAds");
            r.diamondSpeedUp = Build.Button(process, "DiamondSpeedUp", r, "buyNow");
            // The cost Text is a child of the diamond button.
            Build.Set(r, "costText", Build.Text(r.diamondSpeedUp.transform, "Cost"));

            var finish = Panel(r, t, "FinishPanel", "finishPanel");
            r.finishPanelCG = finish.GetComponent<CanvasGroup>();
            Build.Set(r, "finishResImage", Build.Image(finish, "FinishResIcon"));
            Build.Set(r, "finishResText", Build.Text(finish, "FinishRes"));
            r.collectResBtn = Build.Button(finish, "Collect", r, "collect");
            return go;
        }

        static Transform Panel(RefineryOreToRes r, Transform parent, string name, string field)
        {
            // Adds a CanvasGroup to the panel, sets the panel into r's named field and returns its
            // Transform for the children.
            var go = Build.Ui(name, parent, typeof(CanvasGroup));
            Build.Set(r, field, go);
            return go.transform;
        }
    }
}
