/*
 * Runs the quake, fire barrel and icy shower boosters from UI buttons indexed 0, 1 and 2. The
 * first press on a button starts a timed charge, which Update shows as a fill image, and the other
 * buttons are disabled. Pressing the same button while it charges cancels the charge. Once it is
 * charged, a press spends one stored unit and starts that booster's coroutine, which acts on every
 * enemy in GameMechanic.enemyList through flags and hit boxes. Stock counts and booster strengths
 * are read from encrypted player prefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class BoosterControl : MonoBehaviour
{
    public Button[] boosterButtons;
    public Image[] boosterImages;

    public Text quakeBoosterAmount;
    public Text iceBoosterAmount;
    public Text fireBoosterAmount;

    [SerializeField]
    private float chargeTime = 5f;

    private float elapsedTime;
    private bool boosterCharging;
    private bool boosterReady;

    /// <summary>
    /// Index of the booster pressed last. The value -1 means none yet, so the first press of any
    /// button takes the new-type branch in activateBooster.
    /// </summary>
    private int lastType = -1;

    private GameMechanic gameMechanic;

    [Space(10), Header("Ice Booster")]
    [SerializeField]
    private ParticleSystem nitroHose_1;
    [SerializeField]
    private ParticleSystem nitroHose_2;
    [SerializeField]
    private ParticleSystem holeBottomNitro;

    [Space(10), Header("Fire Booster")]
    [SerializeField]
    private ParticleSystem holeBottomFire;
    [SerializeField]
    private GameObject barrelPrefab;
    [SerializeField]
    private GameObject fireBarrelContainer;
    private Vector3 startContainerPos;
    private bool barrelReadyToDrop;
    private GameObject tempBarrel;

    /// <summary>
    /// Per-frame speed factor for the falling barrel container. It grows by 1 each frame of the
    /// drop and is set back to 20 when the drop ends.
    /// </summary>
    private float fallMult = 20f;

    private float icyShowerPower;
    private float fireBarrelPower;
    private float quakePower;

    [HideInInspector]
    public UnityAction boosterChargeAction = () => { };
    [HideInInspector]
    public UnityAction chargeFinishAction = () => { };
    [HideInInspector]
    public UnityAction boosterUsedAction = () => { };

    public bool isTutorial { get; set; }

    void Awake()
    {
        for (int i = 0; i < boosterImages.Length; ++i)
            boosterImages[i].fillAmount = 0f;

        gameMechanic = FindObjectOfType<GameMechanic>();

        startContainerPos = fireBarrelContainer.transform.localPosition;

        icyShowerPower = PlayerPrefsUtility.GetEncryptedFloat(RegistryManager.icyShowerPower);
        fireBarrelPower = PlayerPrefsUtility.GetEncryptedFloat(RegistryManager.fireBarrelPower);
        quakePower = PlayerPrefsUtility.GetEncryptedFloat(RegistryManager.quakePower);

        updateButtonStatus();
    }

    void Update()
    {
        // The fill grows linearly. With chargeTime 5, the image shows 0.5 after 2.5 s. At 5 s the
        // booster is marked ready, the fill snaps to 1 and the timer resets.
        if(boosterCharging && !boosterReady)
        {
            elapsedTime += Time.deltaTime;
            boosterImages[lastType].fillAmount = elapsedTime / chargeTime;

            if(elapsedTime >= chargeTime)
            {
                boosterReady = true;
                boosterImages[lastType].fillAmount = 1f;
                elapsedTime = 0f;
                chargeFinishAction.Invoke();
            }
        }

        // The container moves along its local forward on unscaled time, faster each frame: at 60
        // fps about 0.33 units, then 0.35, and so on. Once its local y passes 2.6, the barrel is
        // destroyed and the container goes back under the Player-tagged object at its starting
        // local position.
        if (barrelReadyToDrop)
        {
            if (fireBarrelContainer.transform.localPosition.y > 2.6)
            {
                Destroy(tempBarrel);
                barrelReadyToDrop = false;
                fallMult = 20f;
                fireBarrelContainer.transform.SetParent(GameObject.FindGameObjectWithTag("Player").transform);
                fireBarrelContainer.transform.localPosition = startContainerPos;
                return;
            }
            fireBarrelContainer.transform.Translate(Vector3.forward * Time.unscaledDeltaTime * fallMult);
            fallMult += 1;
        }
    }

    /// <summary>
    /// Disables every button except the one at lastType, so only the charging booster can be
    /// pressed again.
    /// </summary>
    private void chargeBooster(int type)
    {
        boosterCharging = true;
        boosterChargeAction.Invoke();

        for (int i = 0; i < boosterButtons.Length; ++i)
        {
            if (i == lastType)
                continue;
            else
                boosterButtons[i].interactable = false;
        }
    }

    /// <summary>
    /// Chooses a branch from lastType and the two flags. A different button switches to it and
    /// charges. The same button cancels while charging (except in the tutorial), starts a new
    /// charge after a cancel or use, or fires the booster once it is ready.
    /// </summary>
    public void activateBooster(int type)
    {
        if (type != lastType)
        {
            lastType = type;
            chargeBooster(lastType);
        }
        else if (type == lastType && !boosterReady && boosterCharging)
        {
            if (isTutorial)
                return;
            cancelCharge();
        }
        else if (type == lastType && !boosterReady && !boosterCharging)
            chargeBooster(lastType);
        else if(type == lastType && boosterReady)
        {
            useBooster();
            updateButtonStatus();
        }
    }

    /// <summary>
    /// A button is enabled only while its stock is above zero. In the tutorial only the counts are
    /// refreshed.
    /// </summary>
    public void updateButtonStatus()
    {
        quakeBoosterAmount.text = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.quakeAmount).ToString();
        fireBoosterAmount.text = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.fireBarrelAmount).ToString();
        iceBoosterAmount.text = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.icyShowerAmount).ToString();

        if (isTutorial)
            return;

        boosterButtons[0].interactable = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.quakeAmount) > 0;
            boosterButtons[1].interactable = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.fireBarrelAmount) > 0;
            boosterButtons[2].interactable = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.icyShowerAmount) > 0;
    }

    /// <summary>
    /// Clears the timer and all fill images. boosterReady is left unchanged, so useBooster clears
    /// it itself.
    /// </summary>
    private void cancelCharge()
    {
        boosterCharging = false;
        elapsedTime = 0f;

        updateButtonStatus();
        for (int i = 0; i < boosterImages.Length; ++i)
            boosterImages[i].fillAmount = 0f;
    }

    /// <summary>
    /// Each case takes one unit from stock, starts the effect and resets the charge. lastType keeps
    /// its value, so the next press of the same button starts a new charge.
    /// </summary>
    private void useBooster()
    {
        boosterUsedAction.Invoke();
        switch(lastType)
        {
            case 0:
                PlayerPrefsUtility.SubEncryptedInt(RegistryManager.quakeAmount, 1);
                StartCoroutine(_quake(quakePower));
                cancelCharge();
                boosterReady = false;
                break;

            case 1:
                PlayerPrefsUtility.SubEncryptedInt(RegistryManager.fireBarrelAmount, 1);
                cancelCharge();
                StartCoroutine(_fireBarrel(fireBarrelPower));
                boosterReady = false;
                break;

            case 2:
                PlayerPrefsUtility.SubEncryptedInt(RegistryManager.icyShowerAmount, 1);
                StartCoroutine(_icyShower(icyShowerPower));
                cancelCharge();
                boosterReady = false;
                break;
        }
    }

    /// <summary>
    /// Sprays for 3 s before freezing. freezePower becomes each enemy's TimeInFreeze, which
    /// Enemy_Simple counts down before it restores animation speed.
    /// </summary>
    IEnumerator _icyShower(float freezePower)
    {
        SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.boosterIce, 0.1f);
        nitroHose_1.Play();
        nitroHose_2.Play();
        yield return new WaitForSeconds(3f);

        holeBottomNitro.Play();
        foreach (Enemy enemy in gameMechanic.enemyList)
        {
            enemy.Freeze = true;
            enemy.TimeInFreeze = freezePower;
            enemy.EnemyAnim.speed = 0;
        }
    }

    /// <summary>
    /// After 2 s, sets Quake on each enemy, and Enemy_Simple pushes that enemy back for shakeTime
    /// seconds.
    /// </summary>
    IEnumerator _quake(float shakeTime)
    {
        yield return new WaitForSeconds(2f);
        SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.boosterQuake, 0.1f);
        Camera.main.GetComponent<Animator>().SetTrigger("quake");

        foreach(Enemy enemy in gameMechanic.enemyList)
        {
            enemy.Quake = true;
            enemy.SlideDownTime = shakeTime;
        }
    }

    /// <summary>
    /// Moves the container into the game field so it stays put when the player moves while Update
    /// drops it. Damage lands 2 s after the start and is truncated to an int, so 7.9 becomes 7.
    /// </summary>
    IEnumerator _fireBarrel(float damage)
    {
        tempBarrel = Instantiate(barrelPrefab, fireBarrelContainer.transform);
        tempBarrel.transform.localPosition = Vector3.zero;
        tempBarrel.transform.localScale = Vector3.one * 100f;
        fireBarrelContainer.transform.SetParent(GameObject.FindGameObjectWithTag("GameField").transform);
        barrelReadyToDrop = true;

        yield return new WaitForSeconds(1f);
        Camera.main.GetComponent<Animator>().SetTrigger("quake");
        SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.boosterFireBarrel, 0.1f);
        holeBottomFire.Play();

        yield return new WaitForSeconds(1f);
        foreach(Enemy enemy in gameMechanic.enemyList)
        {
            enemy.hitBox.getHit((int)damage, "hit");
        }
    }

    public void setAllBoosterInactive()
    {
        for(int i = 0; i < boosterButtons.Length; ++i)
        {
            boosterButtons[i].interactable = false;
        }
    }
}
