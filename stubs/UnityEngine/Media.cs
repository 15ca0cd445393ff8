// Stand-in for the Unity engine: Camera (a plain pinhole projection), and, as plain records that
// nothing depends on, Animator, ParticleSystem, AudioSource, AudioClip, Sprite and Renderer.
// A record keeps what was asked of it so that a test can read it; an
// Animator also calls the animation events that the host gives it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f, pitch = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>Every clip this source or PlayClipAtPoint was asked to play, in order.</summary>
        public static readonly List<AudioClip> Played = new List<AudioClip>();
        /// <summary>
        /// isPlaying stays true until Stop, because no clip ever ends here, whereas in Unity it
        /// turns false when the clip finishes.
        /// </summary>
        public void Play() { isPlaying = clip != null; Played.Add(clip); }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { Played.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) { Played.Add(c); }
        /// <summary>
        /// Position and volume are ignored and no sound object is created, whereas Unity spawns a
        /// temporary object to play the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { Played.Add(c); }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { Played.Add(c); }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>The triggers set on this animator, in order.</summary>
        public readonly List<string> Triggers = new List<string>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<(string trigger, float seconds, MonoBehaviour target, string method)> events = new List<(string, float, MonoBehaviour, string)>();
        /// <summary>Not a Unity API: an animation event, called as the clip that a trigger plays would call it.</summary>
        public void AddEvent(string trigger, float seconds, MonoBehaviour target, string method) { events.Add((trigger, seconds, target, method)); }
        public void SetTrigger(string name)
        {
            Triggers.Add(name);
            foreach (var e in events) if (e.trigger == name) Engine.Invoke(e.target, e.method, e.seconds, -1f);
        }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// Layer and normalizedTime are ignored, and the state name is only added to Triggers; no
        /// state is entered.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { Triggers.Add(stateName); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int Emitted { get; private set; }
        public void Play() { isPlaying = true; }
        public void Emit(int count) { Emitted += count; }
        public float NoiseStrength { get; internal set; }
        public NoiseModule noise { get { return new NoiseModule { system = this }; } }

        public struct NoiseModule
        {
            internal ParticleSystem system;
            public float strength { get { return system.NoiseStrength; } set { system.NoiseStrength = value; } }
        }
    }

    /// <summary>The scene's fog, as a plain record.</summary>
    public static class RenderSettings
    {
        public static float fogStartDistance, fogEndDistance = 300f;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color();
            // Only hex strings that start with '#' are accepted, whereas Unity also accepts color
            // names such as red.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var sb = new System.Text.StringBuilder();
                foreach (char ch in hex) sb.Append(ch).Append(ch);
                hex = sb.ToString();
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out uint v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    public class Renderer : Component { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f;
        public bool orthographic;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                return Engine.LiveObjects().Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        /// <summary>Screen point (pixels, z the distance from the camera) to world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float hh = HalfHeight(p.z), hw = hh * aspect;
            var local = new Vector3((p.x / Screen.width * 2f - 1f) * hw, (p.y / Screen.height * 2f - 1f) * hh, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float hh = HalfHeight(local.z), hw = hh * aspect;
            if (hh == 0f) return new Vector3(Screen.width / 2f, Screen.height / 2f, local.z);
            return new Vector3((local.x / hw + 1f) / 2f * Screen.width, (local.y / hh + 1f) / 2f * Screen.height, local.z);
        }
    }
}
