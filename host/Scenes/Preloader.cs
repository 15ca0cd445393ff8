// The Preloader scene: Preloader (made first, so that its Start writes the first-run defaults
// before the other Starts read them), the canvas and loader, and the root that outlives the scene
// holding Weapons, SoundFXPlayer with its audio sources, and Tutorial with its TutorialPanel.
using UnityEngine;
using UnityStandIn;

namespace Host
{
    public static partial class Scenes
    {
        static void Preloader()
        {
            Build.Go("Preloader").AddComponent<Preloader>();
            Build.Canvas();
            Common.Loader();
            Build.MainCamera(new Vector3(0, 0, -10));

            var root = Build.Go("Persistent");
            var weapons = root.AddComponent<Weapons>();
            weapons._weapons = WeaponPrefabs();

            var sound = Build.Go("SoundFXPlayer", root.transform).AddComponent<SoundFXPlayer>();
            sound.source = sound.gameObject.AddComponent<AudioSource>();
            foreach (var field in typeof(SoundFXPlayer).GetFields())
                if (field.FieldType == typeof(AudioClip)) field.SetValue(sound, Build.Clip(field.Name));

            var tutorial = Build.Go("Tutorial", root.transform);
            var panel = tutorial.AddComponent<TutorialPanel>();
            tutorial.AddComponent<Tutorial>().popupPanel = panel;
            Build.Set(panel, "teacherAva", Build.Image(tutorial.transform, "TeacherAva"));
            Build.Set(panel, "avaSprites", Build.Sprites("Teacher", "TeacherBlink"));
            Build.Set(panel, "helpPanelPrefab", Engine.Prefab(() =>
            {
                var help = Build.Ui("HelpPanel", null);
                var button = Build.Button(help.transform, "Help").transform;
                Build.Text(button, "HelpText");
                Build.Text(button, "HelpTap");
                return help;
            }));
        }
    }
}
