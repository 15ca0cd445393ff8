// Stand-in for the Unity engine: the yield instructions, AsyncOperation, SceneManager, and WWW
// with WWWForm (the request is recorded: URL and fields; with no network here it is delivered only
// to a loopback address, otherwise it reports an error).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityStandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator Routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> ready;
        internal int resumeFrame;
        internal bool endOfFrame, done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal string sceneName;
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : CustomYieldInstruction
    {
        /// <summary>Every request made, in order: its URL and its form's fields.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Requests = new List<KeyValuePair<string, Dictionary<string, string>>>();
        public string url { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; } = "";
        /// <summary>
        /// Always false here, because the constructor has already finished the request. Unity's WWW
        /// keeps a coroutine waiting until the download is done.
        /// </summary>
        public override bool keepWaiting { get { return false; } }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var fields = form.fields.ToDictionary(f => f.Key, f => f.Value);
            Requests.Add(new KeyValuePair<string, Dictionary<string, string>>(url, fields));
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.IsLoopback)
            {
                error = "Cannot deliver the request: no route to " + (uri == null ? "'" + url + "'" : uri.Host);
                return;
            }
            try
            {
                // The post blocks the caller inside the constructor, for up to five seconds.
                // Unity's WWW sends its request in the background and returns at once.
                using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                {
                    var response = client.PostAsync(uri, new System.Net.Http.FormUrlEncodedContent(fields)).Result;
                    text = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists in this stub; Unity also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void ClearListeners() { sceneLoaded = null; }
        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                Engine.Call(() => handler(scene, LoadSceneMode.Single));
        }
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName, false); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestLoad(sceneName, true); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.RequestLoad(Engine.SceneNames[sceneBuildIndex], true); }
    }
}
