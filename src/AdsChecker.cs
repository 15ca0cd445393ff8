/*
 * Each frame, shows a loading or no-video message based on ADSManager.state, and once
 * ADSManager.isReady is true runs the pending adsEvent callback.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class AdsChecker : MonoBehaviour
{

    public UnityAction adsEvent;
    public UnityAction cancelEvent;

    [SerializeField] private Text buttonText;
    [SerializeField] private Text adsText;

    private void OnEnable()
    {
        
    }

    void Update()
    {
        if (ADSManager.state == "Ready" || ADSManager.state == "Waiting")
        {
            adsText.text = "Loading ADS...";
        }
        else
        {
            adsText.text = "No video... =(";
        }

        if (ADSManager.isReady)
        {
            adsEvent.Invoke();
            // Swapping in an empty delegate stops the callback from running again on later frames
            // while isReady stays true.
            adsEvent = delegate { };
        }
    }

    public void cancel()
    {
        cancelEvent.Invoke();
        adsEvent = delegate { };
    }
}
