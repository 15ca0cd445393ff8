/*
 * Wraps Unity Ads for one rewarded placement. A lazily built singleton survives scene loads and
 * initializes the service on first access. showRewardVideo stores a callback and shows the ad, and
 * HandleShowResult runs that callback only when the video finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class ADSManager : MonoBehaviour {
    private static ADSManager _instance;
    private const string appId = "YOUR_GAME_ID";
    private const string rewardId = "rewardedVideo";
    private ShowOptions options;
    public static ADSManager instance {
        get {
            // The first access creates the host object and initializes ads; later accesses reuse
            // that same component.
            if (_instance == null) {
                GameObject gameObject = new GameObject();
                gameObject = Instantiate(gameObject);
                DontDestroyOnLoad(gameObject);
                _instance = gameObject.AddComponent<ADSManager>();
                Advertisement.Initialize(appId);
            }
            return _instance;
        }
    }

    public void init() {
    }

    UnityAction rewardEvent = delegate { 
    };

    public static bool isReady {
        get {
            return Advertisement.IsReady(rewardId);
        }
    }

    public static string state {
        get {
            return Advertisement.GetPlacementState(rewardId).ToString();
        }
    }

    public void showRewardVideo(UnityAction rewardEvent) {
        // Kept in a field because the result arrives later through HandleShowResult; a second call
        // before then replaces the earlier callback.
        this.rewardEvent = rewardEvent;
        options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show(rewardId, options);
    }

    void HandleShowResult(ShowResult result) {
        if (result == ShowResult.Finished) {
            rewardEvent.Invoke();
        } 
        else if(result == ShowResult.Skipped) {
        } 
        else if(result == ShowResult.Failed) {
            Debug.LogError("Video failed to show");
        }
    }
}
