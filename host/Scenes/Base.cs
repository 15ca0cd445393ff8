// The Base scene: the four buildings (each with its pointer child and noise), the camera that
// moves to them, the panel manager, the resources panel, the daily lottery and the settings.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void Base()
        {
            var canvas = Build.Canvas().transform;
            Common.Loader();
            var cam = Build.MainCamera(new Vector3(0, 0, -10)).gameObject;
            cam.AddComponent<Animator>();
            cam.AddComponent<CameraFOVCorrect>();
            Common.Panels();
            Common.ResourcesPanel(canvas);

            var lottery = Lottery(canvas);
            Building<ShopNavigator>("Shop", -3f);
            Build.Set(Building<BattleFieldNavigator>("BattleField", -1f), "lotteryPanel", lottery);
            Building<MinesNavigator>("Mines", 1f);
            Building<ToRefinery>("Refinery", 3f);
            Settings(canvas);
        }

        /// <summary>A building: its collider, child 0 the tutorial's pointer (hidden), child 1 its noise.</summary>
        static T Building<T>(string name, float x) where T : MonoBehaviour
        {
            var go = Build.Go(name, null, typeof(BoxCollider));
            go.transform.position = new Vector3(x, 0, 0);
            Build.Go(name + "Pointer", go.transform).SetActive(false);
            var nav = go.AddComponent<T>();
            Build.Set(nav, "noise", Build.Image(go.transform, name + "Noise"));
            return nav;
        }

        /// <summary>
        /// The lottery panel (shut): its nine cards "1" to "9" in their own holder (the cards reorder
        /// among themselves, the panel keeps the close overlay as child 0) on a 3 x 3 grid around
        /// card 5, each with child 0 its picture and child 1 its prize text; start, ads, diamonds
        /// and close buttons.
        /// </summary>
        static GameObject Lottery(Transform canvas)
        {
            var go = Build.Ui("LotteryPanel", canvas, typeof(Image));
            var lottery = go.AddComponent<Lottery>();
            Build.Set(lottery, "getMore", Build.Text(go.transform, "GetMore"));
            var holder = Build.Ui("Lottery", go.transform).transform;
            var cards = new LotteryBtn[9];
            for (int i = 0; i < 9; i++)
            {
                var card = Build.Button(holder, (i + 1).ToString());
                card.transform.localPosition = new Vector3((i % 3 - 1) * 300f, (1 - i / 3) * 300f, 0f);
                Build.Image(card.transform, "Picture" + (i + 1));
                Build.Text(card.transform, "Prize" + (i + 1));
                cards[i] = Build.Set(card.gameObject.AddComponent<LotteryBtn>(), "staticImage", Build.Sprite("CardBack"));
            }
            Build.Set(lottery, "btns", cards);
            Build.Set(lottery, "prizeSprites", Build.Sprites("CreditsIcon", "CreditsIcon", "CreditsIcon", "IronIcon", "IronIcon",
                "UraniumIcon", "UraniumIcon", "DiamondsIcon", "DiamondsIcon"));
            Build.Set(lottery, "startBtn", Build.Button(go.transform, "LotteryStart", lottery, "letsStart"));
            var ads = Build.Button(go.transform, "LotteryAds", lottery, "oneYetAds");
            var diamonds = Build.Button(go.transform, "LotteryDiamonds", lottery, "oneYetDiamons");
            ads.interactable = diamonds.interactable = false;
            Build.Set(lottery, "adsBtn", ads);
            Build.Set(lottery, "diamondsBtn", diamonds);
            Build.Button(go.transform, "LotteryClose", lottery, "close");
            Build.Set(lottery, "adsChecker", Common.AdsPanel(canvas));
            go.SetActive(false);
            return go;
        }

        /// <summary>The settings panel (shut) with its texts and toggles, and the button that opens it.</summary>
        static void Settings(Transform canvas)
        {
            var go = Build.Ui("Settings", canvas, typeof(Image));
            var settings = go.AddComponent<SettingManager>();
            settings.soundText = Build.Text(go.transform, "SoundText");
            settings.musicText = Build.Text(go.transform, "MusicText");
            settings.soundTG = Build.Toggle(go.transform, "SoundToggle", settings, "setSound");
            settings.musicTG = Build.Toggle(go.transform, "MusicToggle", settings, "setMusic");
            Build.Set(settings.soundTG, "m_IsOn", true);
            Build.Set(settings.musicTG, "m_IsOn", true);
            settings.englishTG = Build.Toggle(go.transform, "EN", settings, "setEN");
            settings.russianTG = Build.Toggle(go.transform, "RU", settings, "setRU");
            Build.Button(go.transform, "SettingsClose", settings, "closeSettings");
            go.SetActive(false);
            Build.Button(canvas, "SettingsButton", settings, "openSettings");
        }
    }
}
