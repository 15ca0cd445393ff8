/*
 * Shows a loading screen while a scene loads in the background and holds activation until the
 * player taps. loadScene places a copy of the loadScreen prefab under the object tagged
 * MainCanvas, wires its children and shows a random localized tip. A coroutine then drives the
 * progress bar and flags _sceneLoaded once loading pauses, and Update lets the scene activate on a
 * mouse press. Tips are gathered from the Localisation dictionary when the component wakes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadManager : MonoBehaviour {
    private static LoadManager _instance;
    public static LoadManager instance {
        get {
            // Reuses a LoadManager already in the scene before creating a persistent one named
            // Loader.
            if (_instance == null) {
                _instance = FindObjectOfType<LoadManager>();
                if (_instance == null) {
                    GameObject gameObject = new GameObject("Loader");
                    DontDestroyOnLoad(gameObject);
                    _instance = gameObject.AddComponent<LoadManager>();
                }
            }
            return _instance;
        }
    }
    public GameObject loadScreen;
    public Text tapOnScreenText;
    public Text tipText;
    public Image progressBar;
    public List<string> tips = new List<string>();
    private AsyncOperation async;
    private bool _sceneLoaded;
    private GameObject tempGO;

    private void Awake() {
        loadTips();
    }

    private void Update() {
	    // Activation is released only after the coroutine has flagged the load as ready, so a
	    // press during loading does nothing.
	    if (_sceneLoaded && !async.allowSceneActivation && Input.GetMouseButton(0)) {
            async.allowSceneActivation = true;
        }
    }
    
    public void loadScene(string sceneName) {
        tempGO = Instantiate(loadScreen, GameObject.FindGameObjectWithTag("MainCanvas").transform);
        tempGO.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        tempGO.transform.localScale = Vector3.one;
        // Relies on the prefab's child order: child 0 is the tip text, child 1 the tap prompt and
        // child 2 the progress bar image.
        tipText = tempGO.transform.GetChild(0).GetComponent<Text>();
        tapOnScreenText = tempGO.transform.GetChild(1).GetComponent<Text>();
        tapOnScreenText.text = Localisation.instance.localDictionary["tap_text_loader"];
        tapOnScreenText.gameObject.SetActive(false);
        progressBar = tempGO.transform.GetChild(2).GetComponent<Image>();
        tipText.text = getRandTip();
        StartCoroutine(_loadScene(sceneName));
    }

    /// <summary>
    /// Same setup as the name-based overload, but it loads by build index instead.
    /// </summary>
    public void loadScene(int sceneId) {
        tempGO = Instantiate(loadScreen, GameObject.FindGameObjectWithTag("MainCanvas").transform);
        tempGO.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        tempGO.transform.localScale = Vector3.one;
        tipText = tempGO.transform.GetChild(0).GetComponent<Text>();
        tapOnScreenText = tempGO.transform.GetChild(1).GetComponent<Text>();
        tapOnScreenText.text = Localisation.instance.localDictionary["tap_text_loader"];
        tapOnScreenText.gameObject.SetActive(false);
        progressBar = tempGO.transform.GetChild(2).GetComponent<Image>();
        tipText.text = getRandTip();
        StartCoroutine(_loadScene(sceneId));
    }

    private void loadTips() {
        foreach (var entry in Localisation.instance.localDictionary) {
            // Any key containing tip_ counts, so tip texts are picked up without a separate list.
            if (entry.Key.Contains("tip_")) {
                tips.Add(entry.Value);
            }
        }
    }

    IEnumerator _loadScene(string sceneName) // The Loading Screen
    {
        loadScreen.SetActive(true);

        async = SceneManager.LoadSceneAsync(sceneName);
        // While activation is held, Unity stops reporting progress at 0.9 and keeps isDone false,
        // which is why the loop watches for that exact value.
        async.allowSceneActivation = false;


        while (!async.isDone) {
            progressBar.fillAmount = async.progress;
            if (async.progress == 0.9f) {
                progressBar.gameObject.SetActive(false);
                tapOnScreenText.gameObject.SetActive(true);
                _sceneLoaded = true;
            }
            yield return null;
        }
    }

    IEnumerator _loadScene(int sceneId) // The Loading Screen
    {
        loadScreen.SetActive(true);

        async = SceneManager.LoadSceneAsync(sceneId);
        async.allowSceneActivation = false;


        while (!async.isDone) {
            progressBar.fillAmount = async.progress;
            if (async.progress == 0.9f) {
                progressBar.gameObject.SetActive(false);
                tapOnScreenText.gameObject.SetActive(true);
                _sceneLoaded = true;
            }
            yield return null;
        }
    }

    private string getRandTip() {
        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Count-1
        // can come up; with no tips loaded the call gives 0 and the lookup fails.
        return tips[Random.Range(0, tips.Count)];
    }
}
