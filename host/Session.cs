// One run of the game as the host drives it: the input commands of README, each run over frames of
// 1/60 s. Tests drive the same calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CnControls;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Host
{
    public class Session
    {
        /// <summary>
        /// Worked out once, when the class is first used, from the screen size at that moment. A
        /// tap presses here when it has no target, when the target has no Collider, or when there
        /// is no main camera.
        /// </summary>
        static readonly Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        /// <summary>
        /// Set only by Quit. From then on Frames runs nothing, so later commands still answer but
        /// the game no longer moves.
        /// </summary>
        public bool Ended { get; private set; }

        /// <summary>Starts the app on a prefs file: builds the scenes, loads Preloader and runs its first frame.</summary>
        public Session(string prefsPath)
        {
            // Saved dates and numbers are written and read in one culture, whatever the locale; the
            // locale only picks the game's language.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            // Resolved against the current directory now, so a later change of directory does not
            // move the prefs file.
            Engine.PrefsPath = Path.GetFullPath(prefsPath);
            // These static records and inputs outlive a Session, so each new one starts them from
            // rest: stick centred, fire released, nothing pressed.
            AudioCenter.Loaded.Clear();
            AudioCenter.Played.Clear();
            CnInputManager.SetAxis("Horizontal", 0f);
            CnInputManager.SetButton("Fire1", false);
            InputDriver.Pressed = null;
            // Engine.Reset clears the scene builders, so scenes are registered after it.
            // LoadFirstScene throws for a scene name that is not registered.
            Scenes.Register();
            Engine.LoadFirstScene("Preloader");
            Frames(1);
        }

        public string Scene { get { return Engine.ActiveScene; } }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Ended; i++) Engine.Frame();
        }

        /// <summary>
        /// Seconds become frames at 60 a second, rounded and never fewer than one: 0.5 gives 30
        /// frames, and 0.001 gives 1.
        /// </summary>
        public void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Round(seconds * 60f))); }

        /// <summary>The active object at a name or the end of its path (NAME#N: the Nth of several), or null.</summary>
        public static GameObject Find(string path)
        {
            // A '#' is read as an index only after the first character and with a whole number
            // after it. So "Row#2" looks for the second "Row", while "#2" and "Row#b" are taken as
            // names as written.
            int hash = path.LastIndexOf('#'), n;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
            else n = 1;
            // Matches come in the engine's creation order. An index of zero or less skips nothing
            // and gives the first match; one past the last match gives null. A path is matched
            // from its end up through the parents, so "Panel/Ok" finds an Ok under any Panel,
            // wherever that Panel sits.
            return Engine.LiveObjects().Where(g => g.activeInHierarchy && Engine.PathMatches(g, path)).Skip(n - 1).FirstOrDefault();
        }

        public string Run(string line)
        {
            var parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            // Only the command word ignores case. Arguments are compared as written, except key
            // names.
            string cmd = parts[0].ToLowerInvariant();
            try
            {
                switch (cmd)
                {
                    case "tap":
                        return parts.Length == 1 ? Tap(null, 0f) : Tap(parts[1], 0f);
                    case "hold":
                        return Tap(parts[1], Number(parts[2]));
                    case "key":
                        return Key(parts[1], parts.Length > 2 ? Number(parts[2]) : 0f);
                    case "stick":
                        CnInputManager.SetAxis("Horizontal", Mathf.Clamp(Number(parts[1]), -1f, 1f));
                        return "";
                    case "fire":
                        // Any word other than exactly "on" releases the button.
                        CnInputManager.SetButton("Fire1", parts[1] == "on");
                        return "";
                    case "swipe":
                        return Swipe(parts[1]);
                    case "slide":
                        return Slide(parts[1], Number(parts[2]));
                    case "wait":
                        Wait(Number(parts[1]));
                        return "";
                    case "show":
                        return Show();
                    case "quit":
                        Quit();
                        return "";
                }
            }
            catch (IndexOutOfRangeException)
            {
                return "Missing argument: " + line.Trim() + "\n";
            }
            catch (FormatException)
            {
                return "Not a number in: " + line.Trim() + "\n";
            }
            return "Unknown command: " + parts[0] + "\n";
        }

        /// <summary>
        /// Always the invariant culture: "0.5" parses, while "0,5" throws FormatException and is
        /// reported as not a number.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Presses the pointer (on an object, or on the screen) and releases it after the hold.</summary>
        public string Tap(string name, float holdSeconds)
        {
            GameObject target = null;
            Vector2 at = centre;
            if (name != null)
            {
                target = Find(name);
                if (target == null) return "No active object named " + name + "\n";
                var cam = Camera.main;
                if (target.GetComponent<Collider>() != null && cam != null) at = cam.WorldToScreenPoint(target.transform.position);
            }
            // PointerTarget makes the engine send OnMouseOver to the target on every frame of the
            // press. InputDriver.Pressed names it as the pressed object for those frames.
            Engine.PointerTarget = target;
            InputDriver.Pressed = target;
            InputDriver.SetPointer(true, at);
            Frames(1);
            // A tap with no hold takes three frames. Holding 0.5 s adds 30, for 33 in all.
            if (holdSeconds > 0f) Wait(holdSeconds);
            InputDriver.Pressed = null;
            // The press may have hidden or destroyed the target, so the click goes out only if the
            // target is still active. It runs between frames, before the release is seen.
            // Engine.Call records any exception from a listener in Engine.Errors, and the tap
            // still finishes.
            if (target != null && target.activeInHierarchy) Engine.Call(() => Click(target));
            // The release frame still has the target under the pointer. The next frame has nothing
            // under it, so OnMouseOver stops and the pointer ends at rest.
            InputDriver.SetPointer(false, at);
            Frames(1);
            Engine.PointerTarget = null;
            InputDriver.SetPointer(false, at);
            Frames(1);
            return "";
        }

        static void Click(GameObject target)
        {
            var button = target.GetComponent<Button>();
            if (button != null && button.isActiveAndEnabled && button.IsInteractable()) button.onClick.Invoke();
            var toggle = target.GetComponent<Toggle>();
            if (toggle != null && toggle.isActiveAndEnabled && toggle.IsInteractable()) toggle.isOn = !toggle.isOn;
        }

        string Key(string name, float seconds)
        {
            // Case is ignored. As with any Enum.TryParse, a plain number also parses, as the key
            // with that value.
            if (!Enum.TryParse(name, true, out KeyCode key)) return "Unknown key " + name + "\n";
            InputDriver.SetKey(key, true);
            Frames(1);
            if (seconds > 0f) Wait(seconds);
            InputDriver.SetKey(key, false);
            Frames(1);
            return "";
        }

        string Swipe(string direction)
        {
            Vector2 step;
            switch (direction)
            {
                case "up": step = new Vector2(0, 60); break;
                case "down": step = new Vector2(0, -60); break;
                case "left": step = new Vector2(-60, 0); break;
                case "right": step = new Vector2(60, 0); break;
                default: return "Unknown direction " + direction + "\n";
            }
            // Starts at a quarter of the width and half the height, then moves 60 pixels a frame
            // for five frames, 300 pixels in all. The whole swipe takes eight frames, and the
            // direction word is case-sensitive.
            var at = new Vector2(Screen.width / 4f, Screen.height / 2f);
            InputDriver.SetPointer(true, at);
            Frames(1);
            for (int i = 0; i < 5; i++)
            {
                at += step;
                InputDriver.SetPointer(true, at);
                Frames(1);
            }
            InputDriver.SetPointer(false, at);
            Frames(1);
            InputDriver.SetPointer(false, at);
            Frames(1);
            return "";
        }

        string Slide(string name, float value)
        {
            var target = Find(name);
            var slider = target == null ? null : target.GetComponent<Slider>();
            if (slider == null) return "No active slider named " + name + "\n";
            // A slider that is not interactable is left as it is, yet a frame still runs and no
            // message is given. The value is set through Engine.Call, so an exception from a
            // change listener goes to Engine.Errors.
            if (slider.IsInteractable()) Engine.Call(() => slider.value = value);
            Frames(1);
            return "";
        }

        /// <summary>The app goes to the background: pause and focus loss (saves and backups), then the end.</summary>
        public void Quit()
        {
            Engine.Broadcast("OnApplicationPause", true);
            Engine.Broadcast("OnApplicationFocus", false);
            // No frame runs after this, so coroutines or invokes that the pause and focus handlers
            // start never run.
            Ended = true;
        }

        public string Show()
        {
            var sb = new StringBuilder();
            sb.Append("Scene: ").Append(Scene).Append('\n');
            foreach (var root in Engine.LiveObjects().Where(g => g.transform.parent == null)) Show(root, sb);
            return sb.ToString();
        }

        static void Show(GameObject go, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            var text = go.GetComponent<Text>();
            // Multi-line text is kept on one output line: two lines "Game" and "Over" show as
            // "Game / Over". An object with both Text and Button gives its text line before its
            // button line.
            if (text != null && text.enabled) sb.Append(go.name).Append(": ").Append(text.text.Replace("\n", " / ")).Append('\n');
            var button = go.GetComponent<Button>();
            if (button != null && button.enabled) sb.Append("[button] ").Append(go.name).Append(button.IsInteractable() ? "" : " (locked)").Append('\n');
            foreach (Transform child in go.transform) Show(child.gameObject, sb);
        }
    }
}
