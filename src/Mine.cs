/*
 * Drives the mine scene. On Awake it stacks one floor per OreType vertically, gives each floor its
 * ore block and two miners, and keeps currentType as the floor the camera shows. The up and down
 * handlers shift the camera by the same spacing used to place the floors, and they keep
 * currentType and the resources panel in step. A rewarded video sets multiplier to 2 for
 * multiplierTime seconds and stores the start time, so Start and each floor's offline calculation
 * can resume it; counter ticks the visible countdown once a second. Leaving through toBase first
 * saves every floor so offline progress can be credited on return.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Globalization;

public class Mine : MonoBehaviour
{
    [Space(10)]
    [SerializeField]
    private float distanceBetweenMines = 20f;

    [SerializeField]
    private AdsChecker adsChecker;

    [SerializeField]
    private GameObject multiplierPanel;

    [SerializeField]
    private GameObject[] mineStoreyObjects;

    [SerializeField]
    private GameObject[] ironMiners;

    [SerializeField]
    private GameObject[] uraniumMiners;

    [SerializeField]
    private GameObject[] oreBlocks;

    [Space(10)]
    public int multiplierTime = 180;

    [HideInInspector]
    public MineStorey[] mineStoreys;

    public GameObject resParticle;

    public Transform canvas;

    [HideInInspector]
    public ResourcesPanel resourcesPanel;

    private Dictionary<string, int[]> currentMiners = new Dictionary<string, int[]>();

    /// <summary>
    /// One entry per OreType in ordinal order; its length sets the number of floors and the lower
    /// limit for nextMineDown.
    /// </summary>
    private string[] mineNames = Enum.GetNames(typeof(OreType));

    [HideInInspector]
    public OreType currentType;

    private string currentName = "Iron";

    /// <summary>
    /// Invoked through brokeOreBlock whenever a floor's block breaks; the empty delegate lets it be
    /// called with no subscribers.
    /// </summary>
    public UnityAction dropOre = delegate{};

    public UnityAction transportOreAct = delegate{};

    public UnityAction upgradeM = delegate{};

    /// <summary>
    /// Read by OreBlockController.hit on every hit, so it scales taps and miner hits on all floors.
    /// </summary>
    public int multiplier = 1;

    /// <summary>
    /// Counter bumped by each disableMultiplier call; only the newest call may reset multiplier.
    /// </summary>
    private int multiplierWindows;

    public Text leftMultiplierText;

    /// <summary>
    /// Seconds shown by counter; decremented once per tick while positive.
    /// </summary>
    public int leftMultiplierSeconds;

    [Space(10)]
    public Button upBtn;

    public Button downBtn;

    public Button toBaseBtn;

    public Button upgradeBtn;

    public Button doubleUpBtn;

    public Sprite acitveBtnSprite;

    public Sprite inacitveBtnSprite;

    private bool showed = true;

    [Space(10)]
    [SerializeField]
    private CameraController cameraController;

    private OreBlockController[] oreBlockControllers;

    [Space(10)]
    [SerializeField]
    private Animator liftAnimator;

    [SerializeField]
    private GameObject upgradePanel;

    /// <summary>
    /// Objects tagged MineUI that were found at the end of load; hideUI and showUI toggle exactly
    /// these.
    /// </summary>
    private GameObject[] uis;

    private void Awake() {
        // load runs in Awake so the floors exist before any Start. resourcesPanel must be found
        // first because load calls setOre on it.
        resourcesPanel = FindObjectOfType<ResourcesPanel>();
        load();
    }

    private void Start() {
        resourcesPanel.hide();
        resourcesPanel.showOre();

        // The panel's third child holds the localised message.
        multiplierPanel.transform.GetChild(2).GetComponent<Text>().text = Localisation.instance.localDictionary["mine_double_message"];

        // Resumes a multiplier started before the scene was left for what is left of its window.
        if (PlayerPrefsUtility.GetEncryptedString("StartMultiplier", string.Empty) != string.Empty) {
            // Parsed with the invariant culture to match how showAds writes the value.
            var sinceStart = DateTime.UtcNow - DateTime.Parse(PlayerPrefsUtility.GetEncryptedString("StartMultiplier", string.Empty), CultureInfo.InvariantCulture);
            int secondsSinceStart = (int)sinceStart.TotalSeconds;

            // For example, multiplierTime 180 and a start 60 s ago leave 120 s, so multiplier
            // becomes 2 and is reset after 120 s. A result of zero or less leaves multiplier at 1.
            leftMultiplierSeconds = multiplierTime - secondsSinceStart;
            
            if (leftMultiplierSeconds > 0) {
                multiplier = 2;
                StartCoroutine(disableMultiplier(leftMultiplierSeconds));
            }
        }

        // Started once; counter restarts itself every second for the life of this object.
        StartCoroutine(counter());
    }

    /// <summary>
    /// Builds every floor top-down, each distanceBetweenMines lower than the previous one, and
    /// leaves Iron selected.
    /// </summary>
    private void load() {
        Vector3 position = Vector3.zero;

        mineStoreys = new MineStorey[mineNames.Length];
        oreBlockControllers = new OreBlockController[mineNames.Length];
        
        for (int i = 0; i < mineNames.Length; i++) {
            // Set per floor so getMiner picks that floor's prefabs; it is reset to Iron after the
            // loop.
            currentType = (OreType)i;

            // With a spacing of 20, floor 0 sits at y 0, floor 1 at -20 and floor 2 at -40.
            position.y = -i * distanceBetweenMines;

            mineStoreys[i] = Instantiate(mineStoreyObjects[i], position, new Quaternion()).GetComponent<MineStorey>();

            // set instantiates the block and miners inside the floor, credits offline damage, and
            // writes the block controller into oreBlockControllers[i] through the ref argument.
            mineStoreys[i].set
            (
                oreBlocks[i], 
                getMiner(currentType, 0), 
                getMiner(currentType, 1), 
                currentType,
                ref oreBlockControllers[i]
            );
        }

        currentType = OreType.Iron;
        currentName = currentType.ToString();

        resourcesPanel.setOre(currentType);

        // FindGameObjectsWithTag returns only active objects, so a MineUI object that is inactive
        // at this point is never toggled by hideUI or showUI.
        uis = GameObject.FindGameObjectsWithTag("MineUI");
    }

    /// <summary>
    /// Returns null for any OreType other than Iron and Uranium; i is 0 for the left miner and 1
    /// for the right.
    /// </summary>
    private GameObject getMiner(OreType type, byte i) {
        switch (type)
        {
            case OreType.Iron:
                return ironMiners[i];

            case OreType.Uranium:
                return uraniumMiners[i];

            default:
                return null;
        }
    }

    public void brokeOreBlock() {
        dropOre();
    }

    public void nextMineUp() {
        SoundFXPlayer.instance.buttonClick();

        // A lower ordinal is the floor above, so index 0 is the top floor and moving up stops
        // there.
        if (currentType > 0) {
            multiplierPanel.SetActive(false);
            // Closes the doors of the floor being left, if that floor has a door animator.
            if (mineStoreys[(int)currentType].outDoorsAC != null)
                mineStoreys[(int)currentType].outDoorsAC.SetTrigger("close");

            FindObjectOfType<BuyPanel>().destroyPanel(true);
            adsChecker.gameObject.SetActive(false);
            upgradePanel.SetActive(false);

            // The name, the camera and the type all move by one floor; the camera rises by the
            // same spacing load used.
            currentName = mineNames[(int)currentType - 1];
            cameraController.addPositionY(distanceBetweenMines);

            currentType = (OreType)((int)currentType - 1);
            resourcesPanel.setOre(currentType);
        
            // Both buttons are disabled here, and nothing in this method enables them again.
            upBtn.interactable = false;
            downBtn.interactable = false;
            upBtn.GetComponent<Image>().sprite = acitveBtnSprite;
        }
    }

    public void nextMineDown() {
        SoundFXPlayer.instance.buttonClick();

        // Stops at the last ordinal, which is the bottom floor.
        if ((int)currentType < mineNames.Length - 1) {
            multiplierPanel.SetActive(false);
            if (mineStoreys[(int)currentType].outDoorsAC != null)
                mineStoreys[(int)currentType].outDoorsAC.SetTrigger("close");

            FindObjectOfType<BuyPanel>().destroyPanel(true);
            adsChecker.gameObject.SetActive(false);
            upgradePanel.SetActive(false);

            currentName = mineNames[(int)currentType + 1];
            // A negative offset moves the camera down one floor.
            cameraController.addPositionY(-distanceBetweenMines);
            
            currentType = (OreType)((int)currentType + 1);
            resourcesPanel.setOre(currentType);
        
            upBtn.interactable = false;
            downBtn.interactable = false;
            downBtn.GetComponent<Image>().sprite = acitveBtnSprite;
        }
    }

    public Sprite getCurrentResSprite() {
        // Sprites are indexed by OreType ordinal.
        return resourcesPanel.resourcesSprite[(int)currentType];
    }

    public void toBase() {
        SoundFXPlayer.instance.buttonClick();

        // Each floor writes the visit time and its block's partial damage; calculateDamage reads
        // both on the next load to credit the time spent away.
        for (int i = 0; i < mineStoreys.Length; i++) {
            mineStoreys[i].saveParams();
        }
        
        LoadManager.instance.loadScene("Base");
    }

    public void showMultiplierPanel() {
        multiplierPanel.SetActive(true);
    }

    public void getMultiplier() {
        // Stays disabled until the ad checker is cancelled or the reward is granted.
        doubleUpBtn.interactable = false;
        
        adsChecker.gameObject.SetActive(true);

        // Both callbacks are replaced on every call, so only the latest handlers run.
        adsChecker.cancelEvent = new UnityAction(() => {
            doubleUpBtn.interactable = true;
            adsChecker.gameObject.SetActive(false);
        });
        
        adsChecker.adsEvent = new UnityAction(() => {
            showAds();
        });
    }

    private void showAds() {
        // Everything inside runs only when the reward callback fires.
        ADSManager.instance.showRewardVideo(new UnityAction(() => {
            doubleUpBtn.interactable = true;
            adsChecker.gameObject.SetActive(false);
            multiplier = 2;
            // Starts a new window; any older disableMultiplier coroutine then sees a stale window
            // number and leaves multiplier alone.
            StartCoroutine(disableMultiplier(multiplierTime));
            // Stored as UTC in the invariant culture so that Start and MineStorey.calculateDamage
            // can parse it after a scene change.
            PlayerPrefsUtility.SetEncryptedString("StartMultiplier", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            multiplierPanel.SetActive(false);
            leftMultiplierSeconds = multiplierTime;
        }));
    }

    public void hideShowLift() {
        // showed tracks the lift state, so each call flips the animation trigger and the UI
        // visibility together.
        if (showed) {
            liftAnimator.SetTrigger("Hide");
            showed = false;
            hideUI();
        } else {
            liftAnimator.SetTrigger("Show");
            showed = true;
            showUI();
        }
    }

    public void transportOre() {
        transportOreAct();
    }

    public void hideUI() {
        for (int i = 0; i < uis.Length; i++) {
            uis[i].SetActive(false);
        }
    }

    public void showUI() {
        for (int i = 0; i < uis.Length; i++) {
            uis[i].SetActive(true);
        }
    }

    public void showUpgradePanel() {
        multiplierPanel.SetActive(false);
        upgradePanel.SetActive(true);
    }

    /// <summary>
    /// This method and the two upgrade methods below act on the floor the camera currently shows.
    /// </summary>
    public int getOreHealth() {
        return mineStoreys[(int)currentType].getOreHealth();
    }

    public void upgradeMiners() {
        mineStoreys[(int)currentType].upgradeMiners();
    }

    public void upgradeTouchPower() {
        mineStoreys[(int)currentType].upgradeTouchPower();
    }

    /// <summary>
    /// Each run either shows the remaining seconds and decrements them, or hides the label's parent
    /// once they reach zero. It then waits one second and starts a fresh copy of itself.
    /// </summary>
    public IEnumerator counter() {
        if (leftMultiplierSeconds > 0) {
            leftMultiplierText.text = leftMultiplierSeconds.ToString();
            leftMultiplierText.transform.parent.gameObject.SetActive(true);
            leftMultiplierSeconds--;
        } else {
            leftMultiplierText.transform.parent.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(1);

        StartCoroutine(counter());
    }

    /// <summary>
    /// Resets multiplier to 1 after the delay unless a newer ad reward started another window in
    /// the meantime.
    /// </summary>
    public IEnumerator disableMultiplier(int seconds) {
        // For example, a first reward starts window 1 and a second reward starts window 2. When
        // the first wait ends, 1 differs from 2, so multiplier stays 2 until the second wait ends.
        int window = ++multiplierWindows;
        yield return new WaitForSeconds(seconds);
        if (window == multiplierWindows)
            multiplier = 1;
    }
}
