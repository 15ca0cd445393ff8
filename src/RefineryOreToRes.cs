/*
 * Runs one ore-to-resource refinery through three states, choosing an amount, processing and
 * finished, each shown by its own panel. The state is kept in encrypted prefs keyed by the
 * resource type: a quantity plus start and finish times in UTC, so OnEnable can rebuild the right
 * panel after a reload. startRefine spends ore and writes the times, the process coroutine drives
 * the progress bar until the finish time, and collect moves the quantity into the resource total
 * and returns to the start panel. Ads and diamonds shorten the wait, and hooks such as startAction
 * let a tutorial react to each step.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RefineryOreToRes : MonoBehaviour
{
    [Space(10)]
    [SerializeField] private GameObject startPanel;
    [SerializeField] private GameObject processPanel;
    [SerializeField] private GameObject finishPanel;

    [Space(10)]
    [SerializeField] private Image currentOreImage;
    [SerializeField] private Text currentOreText;
    [Space(10)]
    [SerializeField] private OreType oreType;
    public ResType resType;
    /// <summary>
    /// Ore spent per unit of resource; it also divides the ore stock to set the slider maximum.
    /// </summary>
    [SerializeField] private int oreTo1Res;
    /// <summary>
    /// Base minutes per unit, before the bulk discount applied in Update.
    /// </summary>
    [SerializeField] private float minutesTo1Res;
    [SerializeField] private Image oreImage;
    [SerializeField] private Image resImage;
    [SerializeField] private Text oreText;
    [SerializeField] private Text resText;
    [SerializeField] private Text timeText;

    [Space(10)]
    [SerializeField] private Image processResImage;
    [SerializeField] private Text processResText;
    [SerializeField] private Image progressBar;
    [SerializeField] private Text timeLeft;
    [SerializeField] private Text costText;
    public AdsChecker adsChecker;

    [Space(10)]
    [SerializeField] private Text finishResText;
    [SerializeField] private Image finishResImage;
    public GameObject rawResource;
    public GameObject doneResource;
    public Button toBaseBtn;
    public Slider slider;
    public Button ADSSpeedUp;
    public Button diamondSpeedUp;
    public Button startRefineBtn;
    public Animator refineBackAnim;
    public Text goText;
    public Color inactiveGo;
    public Color activeGo;
    public Button collectResBtn;
    public Button adsButton;
    public CanvasGroup startButtonCG;
    public Animator startRefineAnim;
    public CanvasGroup processPanelCG;
    public CanvasGroup finishPanelCG;
    public Image backGround;
    public Sprite backOff;
    public Sprite backOn;
    public ParticleSystem dust;
    private ResourcesPanel resourcesPanel;
    /// <summary>
    /// Last whole slider value, so the texts are recalculated only when the slider moves.
    /// </summary>
    private int lastValue;
    /// <summary>
    /// Refine duration in minutes divided by five; startRefine multiplies it back by five.
    /// </summary>
    private float currentTime;
    /// <summary>
    /// Remaining and total refine seconds, loaded from the stored times by showProcessingPanel.
    /// </summary>
    private float secondsToFinish;
    private float secondsFromStartToFinish;
    /// <summary>
    /// Handle of the latest process step; each step replaces it, so buyNow can stop the running
    /// chain.
    /// </summary>
    private Coroutine processing;
    public bool inProcess { get; set; }
    public bool refineFinished { get; set; }
    private bool wasStart;
    private bool transitionFinished;
    /// <summary>
    /// Stops a second arrow fade from starting while one is running.
    /// </summary>
    private bool transitionStarted;

    public bool isTutorial { get; set; }
    public CanvasGroup arrows;
    /// <summary>
    /// Empty defaults let these hooks be called without a null check.
    /// </summary>
    [HideInInspector] public UnityAction startAction = delegate { };
    [HideInInspector] public UnityAction collectAction = delegate { };
    [HideInInspector] public UnityAction refineFinishAction = delegate { };
    [HideInInspector] public UnityAction maxSliderAction = delegate { };
    void Start()
    {
        // resourcesPanel must be set before the state logic in OnEnable runs, because every panel
        // method reads sprites from it.
        resourcesPanel = GameObject.FindObjectOfType<ResourcesPanel>();
        resourcesPanel.hideOre();
        resourcesPanel.show();
        currentOreText.text = PlayerPrefsUtility.GetEncryptedInt(oreType.ToString() + "Ore", 0).ToString();
        currentOreImage.sprite = resourcesPanel.oreSprite[(int)oreType];
        oreImage.sprite = currentOreImage.sprite;
        resImage.sprite = resourcesPanel.resourcesSprite[(int)resType];
        oreText.text = "0";
        resText.text = "0";
        timeText.text = "0 min";
        wasStart = true;
        // Unity calls OnEnable before Start on the first enable, while wasStart is still false, so
        // the first state restore happens through this call; later enables run it directly.
        OnEnable();
        // Added after the state setup, so the slider reset inside showStartPanel here doesn't play
        // the slider sound.
        slider.onValueChanged.AddListener(sliderChangeVal);
    }
    private void OnEnable()
    {
        if (!wasStart)
        {
            return;
        }
        //If player havent started refine
        if (PlayerPrefsUtility.GetEncryptedInt(resType.ToString() + "RefineryQuantity", 0) == 0)
        {
            startButtonCG.alpha = 1;
            finishPanelCG.alpha = 0;
            processPanelCG.alpha = 0;
            startRefineBtn.interactable = false;
            goText.color = inactiveGo;
            doneResource.SetActive(false);
            rawResource.SetActive(true);
            showStartPanel();
        }
        else if (DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(resType.ToString() + "RefineryFinishTime", string.Empty), CultureInfo.InvariantCulture) <= DateTime.UtcNow)
        {
            startButtonCG.alpha = 0;
            finishPanelCG.alpha = 1;
            processPanelCG.alpha = 0;
            doneResource.SetActive(true);
            rawResource.SetActive(false);
            showFinishPanel();
        }
        else
        {
            startButtonCG.alpha = 0;
            finishPanelCG.alpha = 0;
            processPanelCG.alpha = 1;
            doneResource.SetActive(true);
            rawResource.SetActive(false);
            showProcessingPanel();
        }
    }

    void Update()
    {
        if (isTutorial)
        {
            // While the slider sits at its maximum this fires maxSliderAction every frame.
            checkMaxSlider();
        }
        if (lastValue != slider.value)
        {
            lastValue = (int)slider.value;
            oreText.text = (lastValue * oreTo1Res).ToString();
            resText.text = lastValue.ToString();
            // Worked example: minutesTo1Res 2 and 10 units give 2 × 10 × 0.997^10 ≈ 19.41, rounded
            // up to 20 min, so bigger batches take slightly less time per unit.
            currentTime = Mathf.Ceil(minutesTo1Res * lastValue * Mathf.Pow(0.997f, lastValue));
            timeText.text = currentTime.ToString() + " min";
            currentTime = currentTime / 5;
        }
        // Go can be pressed only when a nonzero amount is chosen.
        startRefineBtn.interactable = slider.value > 0 ? true : false;
        goText.color = slider.value > 0 ? activeGo : inactiveGo;

        // Arrows fade out once an amount is picked and fade back in when the slider returns to 0.
        if (slider.value > 0 && arrowVisible && !transitionStarted)
        {
            StartCoroutine(hideArrows());
            transitionStarted = true;
        }
        if (slider.value == 0 && !arrowVisible && !transitionStarted)
        {
            StartCoroutine(showArrows());
            transitionStarted = true;
        }
    }
    bool arrowVisible = true;

    /// <summary>
    /// Each step waits about 1/60 s and lowers alpha by 1/30, so a full fade takes about 30 steps,
    /// roughly half a second; each step starts the next as a new coroutine.
    /// </summary>
    private IEnumerator hideArrows()
    {
        yield return new WaitForSeconds(0.05f / 3f);
        arrows.alpha -= 0.1f / 3f;
        if (arrows.alpha <= 0)
        {
            StopCoroutine(hideArrows());
            arrowVisible = false;
            transitionStarted = false;
        }
        else
        {
            StartCoroutine(hideArrows());
        }
    }

    private IEnumerator showArrows()
    {
        yield return new WaitForSeconds(0.05f / 3f);
        arrows.alpha += 0.1f / 3f;
        if (arrows.alpha >= 1)
        {
            StopCoroutine(showArrows());
            arrowVisible = true;
            transitionStarted = false;
        }
        else
        {
            StartCoroutine(showArrows());
        }
    }

    private void checkMaxSlider()
    {
        // Fires only on exact equality with the maximum.
        if (slider.value == slider.maxValue)
        {
            maxSliderAction();
        }
    }
    /// <summary>
    /// fromFinish is set by collect, whose fromFinishToStart coroutine animates the alphas, so only
    /// the start panel is activated here.
    /// </summary>
    private void showStartPanel(bool fromFinish = false)
    {
        if (!fromFinish)
        {
            startButtonCG.alpha = 1;
            finishPanelCG.alpha = 0;
            processPanelCG.alpha = 0;
            startPanel.SetActive(true);
            finishPanel.SetActive(false);
            processPanel.SetActive(false);
        } else
        {
            startPanel.SetActive(true);
        }
        
        doneResource.SetActive(false);
        rawResource.SetActive(true);
        inProcess = false;
        // Resetting to 0 makes Update reset the ore, resource and time texts on the next frame.
        slider.value = 0;
        var dustNoiseModule = dust.noise;
        dustNoiseModule.strength = 0.1f;
        // The maximum is the number of whole units the ore buys, capped at 100: 250 ore at 20 per
        // unit gives 12 through integer division.
        slider.maxValue = Mathf.Min(PlayerPrefsUtility.GetEncryptedInt(oreType.ToString() + "Ore", 0) / oreTo1Res, 100);
    }

    /// <summary>
    /// fromStart is set by startRefine, where fadeFromStartToProcess animates the alphas and the
    /// "start_refine" trigger plays instead of "refine".
    /// </summary>
    private void showProcessingPanel(bool fromStart = false)
    {

        // Flags that other code reads to learn the refinery state.
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.refineInProgress, 1);
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.refineFinished, 0);

        if (!fromStart)
        {
            processPanelCG.alpha = 1;
            startButtonCG.alpha = 0;
            finishPanelCG.alpha = 0;
            processPanel.SetActive(true);
            startPanel.SetActive(false);
            finishPanel.SetActive(false);
            refineBackAnim.SetTrigger("refine");
        }
        else
        {
            processPanel.SetActive(true);
            refineBackAnim.SetTrigger("start_refine");
        }
        doneResource.SetActive(false);
        rawResource.SetActive(true);
        inProcess = true;
        var dustNoiseModule = dust.noise;
        // Dust noise is 4 while refining and 0.1 in the other states.
        dustNoiseModule.strength = 4;

        processResImage.sprite = resourcesPanel.resourcesSprite[(int)resType];
        processResText.text = PlayerPrefsUtility.GetEncryptedInt(resType.ToString() + "RefineryQuantity", 0).ToString();
        // Rounded up to hundredths.
        secondsToFinish = (float)(DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(resType.ToString() + "RefineryFinishTime", string.Empty), CultureInfo.InvariantCulture) - DateTime.UtcNow).TotalSeconds;
        // For example, 12.341 s becomes 12.35.
        secondsToFinish = Mathf.Ceil(secondsToFinish * 100) / 100;
        // Total duration from the stored start to the stored finish; ad and diamond speed-ups move
        // both times together, so it stays the same.
        secondsFromStartToFinish = (float)(DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(resType.ToString() + "RefineryFinishTime", string.Empty), CultureInfo.InvariantCulture) - DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(resType.ToString() + "RefineryStartTime", string.Empty), CultureInfo.InvariantCulture)).TotalSeconds;
        // process needs both second counts set above before its first step.
        processing = StartCoroutine(process());
    }

    /// <summary>
    /// fromProcess is set when processing ends or is bought out; the caller runs fadeOut for the
    /// alphas, and the close sound plays here.
    /// </summary>
    private void showFinishPanel(bool fromProcess = false)
    {
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.refineFinished, 1);
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.refineInProgress, 0);

        // Runs each time the finish panel is shown, including when OnEnable restores a finished
        // refine.
        refineFinishAction();

        finishResImage.sprite = resourcesPanel.resourcesSprite[(int)resType];
        finishResText.text = PlayerPrefsUtility.GetEncryptedInt(resType.ToString() + "RefineryQuantity", 0).ToString();
        var dustNoiseModule = dust.noise;
        doneResource.SetActive(true);
        rawResource.SetActive(false);
        dustNoiseModule.strength = 0.1f;
        if (!fromProcess)
        {
            finishPanelCG.alpha = 1;
            startButtonCG.alpha = 0;
            processPanelCG.alpha = 0;
            finishPanel.SetActive(true);
            processPanel.SetActive(false);
            startPanel.SetActive(false);
            refineBackAnim.SetTrigger("end_refine");
        } else
        {
            SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.refineryCloseCan, 0.4f);
            finishPanel.SetActive(true);
            refineBackAnim.SetTrigger("end_refine");
        }
    }

    

    

    /// <summary>
    /// Writes times, quantity and ore in that order because showProcessingPanel reads the stored
    /// times and quantity right after.
    /// </summary>
    public void startRefine()
    {
        SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.refineryCloseCan, 0.1f);
        DateTime dateTime = DateTime.UtcNow;
        // Times are stored and read back in the invariant culture, so they read the same whatever
        // the device's culture.
        PlayerPrefsUtility.SetEncryptedString(resType.ToString() + "RefineryStartTime", dateTime.ToString(CultureInfo.InvariantCulture));
        // currentTime × 5 restores the minutes computed in Update, e.g. 4 becomes 20 minutes.
        dateTime = dateTime.AddMinutes(currentTime * 5);
        PlayerPrefsUtility.SetEncryptedString(resType.ToString() + "RefineryFinishTime", dateTime.ToString(CultureInfo.InvariantCulture));
        // A nonzero quantity is what OnEnable later uses to tell that a refine is running.
        PlayerPrefsUtility.SetEncryptedInt(resType.ToString() + "RefineryQuantity", (int)slider.value);
        // Spends slider value × oreTo1Res, e.g. 12 units at 20 ore each removes 240 ore.
        PlayerPrefsUtility.SubEncryptedInt(oreType.ToString() + "Ore", (int)slider.value * oreTo1Res);
        currentOreText.text = PlayerPrefsUtility.GetEncryptedInt(oreType.ToString() + "Ore", 0).ToString();
        StartCoroutine(fadeFromStartToProcess());
        showProcessingPanel(true);
        startAction();
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.refineInProgress, 1);
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.refineFinished, 0);
    }

    public void collect()
    {
        // The quantity is added to the total stored under the resource name, then zeroed so the
        // next OnEnable shows the start panel.
        PlayerPrefsUtility.AddEncryptedInt(resType.ToString(), PlayerPrefsUtility.GetEncryptedInt(resType.ToString() + "RefineryQuantity", 0));
        PlayerPrefsUtility.SetEncryptedInt(resType.ToString() + "RefineryQuantity", 0);
        resourcesPanel.updateAll();
        StartCoroutine(fromFinishToStart());
        showStartPanel(true);
        collectAction();

    }

    public void showAds()
    {
        // The button stays off until the ad is watched or the checker's cancel event restores it.
        adsButton.interactable = false;
        adsChecker.gameObject.SetActive(true);
        adsChecker.cancelEvent = delegate { adsButton.interactable = true; adsChecker.gameObject.SetActive(false); } ;
        adsChecker.adsEvent = delegate {playRewardVideo(); };
    }


    private void playRewardVideo()
    {
        ADSManager.instance.showRewardVideo(new UnityAction(() =>
        {
            adsButton.interactable = true;
            adsChecker.gameObject.SetActive(false);
            // Removes 30 minutes: the remaining time drops at once so the bar jumps, and both
            // stored times move back by the same 1800 s so the total stays and a reload shows the
            // same progress.
            secondsToFinish -= 1800;
            PlayerPrefsUtility.SetEncryptedString(resType.ToString() + "RefineryFinishTime", DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(resType.ToString() + "RefineryFinishTime", string.Empty), CultureInfo.InvariantCulture).AddSeconds(-1800).ToString(CultureInfo.InvariantCulture));
            PlayerPrefsUtility.SetEncryptedString(resType.ToString() + "RefineryStartTime", DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(resType.ToString() + "RefineryStartTime", string.Empty), CultureInfo.InvariantCulture).AddSeconds(-1800).ToString(CultureInfo.InvariantCulture));
        }));
    }

    public void buyNow()
    {
        // One diamond per started two hours left, at least 1: 9000 s gives ceil(1.25) = 2. The
        // rest runs only when subDiamonds returns true.
        if (resourcesPanel.subDiamonds(Mathf.Max(1, (int)Mathf.Ceil(secondsToFinish / 7200))))
        {
            // The process chain is stopped first so it can't reach the finish a second time.
            StopCoroutine(processing);
            StartCoroutine(fadeOut(processPanelCG, finishPanelCG, processPanel, finishPanel));
            showFinishPanel(true);
            // Shifting both stored times back by the remaining seconds puts the finish at about
            // now, so a later OnEnable shows the finished state.
            PlayerPrefsUtility.SetEncryptedString(resType.ToString() + "RefineryFinishTime", DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(resType.ToString() + "RefineryFinishTime", string.Empty), CultureInfo.InvariantCulture).AddSeconds(-secondsToFinish).ToString(CultureInfo.InvariantCulture));
            PlayerPrefsUtility.SetEncryptedString(resType.ToString() + "RefineryStartTime", DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(resType.ToString() + "RefineryStartTime", string.Empty), CultureInfo.InvariantCulture).AddSeconds(-secondsToFinish).ToString(CultureInfo.InvariantCulture));
            secondsToFinish = 0;
        }
    }

    public void sliderChangeVal(float amount)
    {
        // Pitch goes from 1 at zero to 3 at the maximum, e.g. half the maximum gives 2.
        SoundFXPlayer.instance.source_refinery.pitch = 1 + (amount / slider.maxValue) * 2;
        SoundFXPlayer.instance.source_refinery.PlayOneShot(SoundFXPlayer.instance.refineryNoise);
    }

    private IEnumerator process()
    {
        yield return new WaitForSeconds(0.01f);
        // Each step waits about 0.01 s, then subtracts the current frame's deltaTime from the
        // remaining seconds.
        secondsToFinish -= Time.deltaTime;
        // Example: total 1200 s with 300 s left gives 0.75.
        progressBar.fillAmount = 1 - (secondsToFinish / secondsFromStartToFinish);
        TimeSpan timeSpan = TimeSpan.FromSeconds(secondsToFinish);
        // Parts are joined without padding, e.g. 1 hour 5 minutes 3.2 seconds shows as 1:5:3.200.
        timeLeft.text = timeSpan.Hours.ToString() + ":" + timeSpan.Minutes.ToString() + ":" + timeSpan.Seconds.ToString() + "." + timeSpan.Milliseconds.ToString();
        // Same diamond cost formula as buyNow, so the label matches the price charged.
        costText.text = Mathf.Max(1, (int)Mathf.Ceil(secondsToFinish / 7200)).ToString();
        // A full bar ends the refine: the finish state is set and the process panel fades into the
        // finish panel.
        if (progressBar.fillAmount >= 1)
        {
            showFinishPanel(true);
            StartCoroutine(fadeOut(processPanelCG, finishPanelCG, processPanel, finishPanel));
        } else
        {
            // The handle is renewed each step so buyNow always stops the live one.
            processing = StartCoroutine(process());
        }
    }

    /// <summary>
    /// Moves alpha by 0.1 about every 1/60 s, about ten steps; at the end it clamps both alphas and
    /// swaps which panel is active.
    /// </summary>
    private IEnumerator fadeOut(CanvasGroup fadeOutCG, CanvasGroup fadeInCG, GameObject outPanel, GameObject inPanel)
    {
        yield return new WaitForSeconds(0.05f / 3f);
        fadeOutCG.alpha -= 0.3f / 3;
        fadeInCG.alpha += 0.3f / 3;
        if (fadeOutCG.alpha <= 0)
        {
            inPanel.SetActive(true);
            outPanel.SetActive(false);
            fadeInCG.alpha = 1;
            fadeOutCG.alpha = 0;
            StopCoroutine(fadeOut(fadeOutCG, fadeInCG, outPanel, inPanel));
        }
        else
        {
            StartCoroutine(fadeOut(fadeOutCG, fadeInCG, outPanel, inPanel));
        }
    }

    private IEnumerator fadeFromStartToProcess()
    {
        yield return new WaitForSeconds(0.05f / 3f);
        startButtonCG.alpha -= 0.3f / 3;
        processPanelCG.alpha += 0.3f / 3;
        // When the fade ends, "slider_down" plays on the start animator.
        if (startButtonCG.alpha <= 0)
        {
            startButtonCG.alpha = 0;
            processPanelCG.alpha = 1;
            startRefineAnim.SetTrigger("slider_down");
            StopCoroutine(fadeFromStartToProcess());
        }
        else
        {
            StartCoroutine(fadeFromStartToProcess());
        }
    }

    /// <summary>
    /// Same stepping as fadeOut, but at the end it only deactivates the process panel.
    /// </summary>
    private IEnumerator fromProcessToFinish()
    {
        yield return new WaitForSeconds(0.05f / 3f);
        processPanelCG.alpha -= 0.3f / 3;
        finishPanelCG.alpha += 0.3f / 3;
        if (processPanelCG.alpha <= 0)
        {
            processPanelCG.alpha = 0;
            finishPanelCG.alpha = 1;
            processPanel.SetActive(false);
            StopCoroutine(fromProcessToFinish());
        }
        else
        {
            StartCoroutine(fromProcessToFinish());
        }
    }

    private IEnumerator fromFinishToStart()
    {
        yield return new WaitForSeconds(0.05f / 3f);
        finishPanelCG.alpha -= 0.3f / 3;
        startButtonCG.alpha += 0.3f / 3;
        // When the fade ends, "slider_up" plays on the start animator.
        if (finishPanelCG.alpha <= 0)
        {
            finishPanelCG.alpha = 0;
            startButtonCG.alpha = 1;
            startRefineAnim.SetTrigger("slider_up");
            StopCoroutine(fromFinishToStart());
        }
        else
        {
            StartCoroutine(fromFinishToStart());
        }
    }

    private IEnumerator fadeIn(CanvasGroup fadeInCG)
    {
        yield return new WaitForSeconds(0.05f / 3f);
        // Raises alpha by 1/30 per step until it reaches 1.
        fadeInCG.alpha += 0.1f / 3f;
        if (fadeInCG.alpha >= 1)
        {
            StopCoroutine(fadeIn(fadeInCG));
        }
        else
        {
            StartCoroutine(fadeIn(fadeInCG));
        }
    }

    public void disableStartPanel()
    {
        startPanel.SetActive(false);
    }

    public void disableFinishPanel()
    {
        finishPanel.SetActive(false);
    }

    public Color colorFromHex(string hex)
    {
        Color color = new Color();
        // Returns white when the string can't be parsed as an HTML color.
        if (ColorUtility.TryParseHtmlString(hex, out color))
        {
            return color;
        }
        return Color.white;
    }
}
