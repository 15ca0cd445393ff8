/*
 * Runs the shop scene: a drum of weapon containers that turns one 30 degree slot per swipe or key
 * press, stat bars for the weapon in front, and purchases of weapons, weapon upgrades, boosters
 * and diamonds. Start builds identity index arrays for weapons and containers and then shows
 * weapon 0. rotateDrum moves both indexes, calls showWeaponInfo and sets rotating, which
 * LateUpdate clears once the drum reaches targetAngle. Each paid action opens BuyPanel with one
 * callback for resources and one for diamonds, and each callback changes state only when the
 * matching ResourcesPanel deduction returns true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShopController : MonoBehaviour {

	public GameObject purchasePanel;

    [SerializeField]
    private Text buyPanelPoints;

    [SerializeField]
    private Text buyPanelIron;

    [SerializeField]
    private Text buyPanelUranium;

    [SerializeField]
    private Text buyPanelDiamonds;

    [SerializeField]
    private Button resourcesBtn;

    [SerializeField]
    private Button diamondsBtn;

    [SerializeField]
    private Weapons weapons;

    [SerializeField]
    private Text weaponName;

    [SerializeField]
    private ShootRate shootRate;

    [SerializeField]
    private Damage damage;

    [SerializeField]
    private Ammo ammo;

    [SerializeField]
    private ReloadTime reloadTime;

    [SerializeField]
    private Amount amount;

    [SerializeField]
    private Accuracy accuracy;

    [SerializeField]
    private Radius radius;

    [SerializeField]
    public Button buyButton;

    [SerializeField]
    public Button upgadeButton;

    [SerializeField]
    public Button toBaseButton;

    [SerializeField]
    public Button toBaseInStuffButton;

    [SerializeField]
    public Button toArmorButton;

    public Button toWeaponButton;

    public RectTransform inAppContainer;

    /// <summary>
    /// True while the camera faces the weapon drum; Update turns the drum only in this state, and
    /// openArmor or a right swipe clears it.
    /// </summary>
    private bool isWeaponPanel = true;

    /// <summary>
    /// Euler angles the drum eases toward; rotateDrum adds or subtracts 30 degrees on x per step
    /// and LateUpdate follows.
    /// </summary>
    private Vector3 targetAngle;

    public AudioClip rotateSound;

    public AudioClip upgradeSound;

    /// <summary>
    /// Both actions start as empty lambdas, so upgrade and buyBooster can invoke them without a
    /// null check.
    /// </summary>
    [HideInInspector]
    public UnityAction upgradeAction = () => { };

    [HideInInspector]
    public UnityAction buyBoosterAction = () => { };

    public Transform drumTransform;

    public GameObject[] weaponContainers;

    public Transform canvas;

    /// <summary>
    /// Identity maps built in Start, with entry i holding i; getIndexes reads the five visible
    /// neighbours from them.
    /// </summary>
    private int[] weaponIndexes;
    private int[] containersIndexes;

    /// <summary>
    /// Position of the front weapon and the front container; rotateDrum moves both together and
    /// wraps each at its own array length.
    /// </summary>
    private int currentWeaponIndex;
    private int currentContainerIndex;

    public Animator cameraAnim;

    public Animator buttonAnim;

    public ResourcesPanel resourcesPanel;

    public BuyPanel buyPanel;

    private PurchaseManager purchaseManager;

    /// <summary>
    /// Indexed by the type argument of buyBooster and upgradeBooster; the tooltip gives the slot
    /// order.
    /// </summary>
    [Space(10)]
    [Header("Boosters and Armor")]
    [Tooltip("0 - Землетрясение, 1 - Взрывная бочка, 2 - Заморозка")]
    [SerializeField]
    private Booster[] boostersType;

    /// <summary>
    /// updateBoosterInfo sets entries 0, 1 and 2 for quake, fire barrel and icy shower in that
    /// order, so this array needs at least three.
    /// </summary>
    public Button[] upgradeBoosterButtons;
    public Button[] boosterButtons;

    [Header("Quake booster")]
    [SerializeField]
    private Text quakeAmount;
    [SerializeField]
    private GameObject quakePowerPanel;

    [Header("FireBarrel booster")]
    [SerializeField]
    private Text fireBarrelAmount;
    [SerializeField]
    private GameObject fireBarrelPowerPanel;

    [Header("IceShower booster")]
    [SerializeField]
    private Text icyShowerAmount;
    [SerializeField]
    private GameObject icyShowerPowerPanel;

    [Header("Localisation")]
    [Space(10)]
    public Text buyButtonText;
    public Text exitButtonText;
    public Text exitArmorButtonText;
    public Text upgradeButtonText;
    public Text toArmorButtonText;
    public Text toWeaponButtonText;
    public Text shootRateText;
    public Text damageText;
    public Text ammoAmountText;
    public Text reloadTimeText;
    public Text amountText;
    public Text accuracyText;
    public Text radiusText;

    /// <summary>
    /// Set by rotateDrum and cleared by LateUpdate on arrival; while it is set, Update ignores drum
    /// and camera input.
    /// </summary>
    private bool rotating = false;

    private Quaternion rotationValue;

    /// <summary>
    /// Index into Weapons.weapons of the weapon in front; the stat components read it to fetch
    /// their level, and buy and upgrade take their prices from it.
    /// </summary>
    public int id;

    /// <summary>
    /// Share of the base price charged per level: an upgrade from level n costs base times
    /// upgradeFactor times (n + 1).
    /// </summary>
    public float upgradeFactor = 0.25f;

    /// <summary>
    /// When true, Update skips all input, the setInactive booster methods take effect, and
    /// purchases notify the tutorial.
    /// </summary>
    public bool isTutorial {get;set;}

	/// <summary>
	/// Order matters: the Find calls must run before any purchase uses buyPanel or resourcesPanel,
	/// and the index arrays and targetAngle must exist before showWeaponInfo(0) builds the drum
	/// through getIndexes.
	/// </summary>
	void Start () {
        buyPanel = FindObjectOfType<BuyPanel>();
        resourcesPanel = FindObjectOfType<ResourcesPanel>();
        weapons = FindObjectOfType<Weapons>();
        purchaseManager = FindObjectOfType<PurchaseManager>();
        resourcesPanel.updateAll();
        resourcesPanel.show();
        weaponIndexes = new int[Weapons.weapons.Length];
        for (int i = 0; i < weaponIndexes.Length; i++)
        {
            weaponIndexes[i] = i;
        }
        containersIndexes = new int[weaponContainers.Length];
        for (int i = 0; i < containersIndexes.Length; i++)
        {
            containersIndexes[i] = i;
        }

        // Starting from the drum's current angle keeps the first LateUpdate from moving it.
        targetAngle = drumTransform.rotation.eulerAngles;

        showWeaponInfo(0);
        updateBoosterInfo();

        buyButtonText.text = Localisation.instance.localDictionary["button_buy"];
        upgradeButtonText.text = Localisation.instance.localDictionary["button_upgrade"];
        // Both exit buttons share one localised label.
        exitButtonText.text = exitArmorButtonText.text = Localisation.instance.localDictionary["button_exit"];
        toArmorButtonText.text = Localisation.instance.localDictionary["button_to_booster"];
        toWeaponButtonText.text = Localisation.instance.localDictionary["button_to_weapon"];
        shootRateText.text = Localisation.instance.localDictionary["weapon_chars_shootrate"];
        damageText.text = Localisation.instance.localDictionary["weapon_chars_damage"];
        ammoAmountText.text = Localisation.instance.localDictionary["weapon_chars_ammo"];
        reloadTimeText.text = Localisation.instance.localDictionary["weapon_chars_reload_speed"];
        amountText.text = Localisation.instance.localDictionary["weapon_chars_amount"];
        accuracyText.text = Localisation.instance.localDictionary["weapon_chars_accuracy"];
        radiusText.text = Localisation.instance.localDictionary["weapon_chars_radius"];
    }

    void Update()
    {
        if (isTutorial)
        {
            return;
        }
        if (!rotating)
        {
            if (isWeaponPanel)
            {

                if ((Input.GetKeyDown(KeyCode.W)) || InputManager.instance.SwipeDown)
                {
                    // With no touch, keyboard and swipe input pass; with a touch, the drum turns
                    // only if the first touch lies left of Screen.width / 2, an integer division.
                    if(Input.touchCount == 0 || Input.touches[0].position.x < (Screen.width / 2))
                        rotateDrum(true);
                }
                
                else if(isWeaponPanel)
                {
                    if ((Input.GetKeyDown(KeyCode.S)) || InputManager.instance.SwipeUp)
                    {
                        if (Input.touchCount == 0 || Input.touches[0].position.x < (Screen.width / 2))
                            rotateDrum(false);
                    }
                }
                // D or a right swipe turns the camera to the booster side; this is checked even
                // after a drum turn in the same frame.
                if ((Input.GetKeyDown(KeyCode.D))  || InputManager.instance.SwipeRight)
                {
                    cameraAnim.SetTrigger("turn");
                    isWeaponPanel = false;
                }
            }

            // isWeaponPanel is read again here, so a D press that just cleared it lets an A press
            // in the same frame turn the camera back.
            if(!isWeaponPanel)
            {
                if ((Input.GetKeyDown(KeyCode.A))  || InputManager.instance.SwipeLeft)
                {
                    cameraAnim.SetTrigger("turnback");
                    isWeaponPanel = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame: RotateTowards moves at most Time.deltaTime * 50 degrees, which is 50
    /// degrees per second, so one 30 degree slot takes about 0.6 s.
    /// </summary>
    void LateUpdate()
    {
        rotationValue = Quaternion.RotateTowards(drumTransform.rotation, Quaternion.Euler(targetAngle), Time.deltaTime * 50);
        // Unity's quaternion equality allows small differences, so this branch ends the turn once
        // the next step would reach the target.
        if (rotationValue != Quaternion.Euler(targetAngle))
        {
            drumTransform.rotation = Quaternion.RotateTowards(drumTransform.rotation, Quaternion.Euler(targetAngle), Time.deltaTime * 50);
        }
        else
        {
            // The last step lands the drum on the slot angle. Clearing the flag only on arrival
            // blocks further swipes until the turn ends.
            drumTransform.rotation = rotationValue;
            rotating = false;
        }
    }

    /// <summary>
    /// up adds 30 degrees on x and advances both indexes, wrapping past the end to 0; down
    /// subtracts and wraps -1 to the last entry. With 6 weapons, index 5 up gives 0 and index 0
    /// down gives 5. The two arrays can differ in length, so each wraps on its own.
    /// </summary>
    public void rotateDrum(bool up)
    {
        if (up)
        {
            targetAngle += Vector3.right * 30;

            currentWeaponIndex++;
            if (currentWeaponIndex > weaponIndexes.Length - 1)
            {
                currentWeaponIndex = 0;
            }
            currentContainerIndex++;
            if (currentContainerIndex > containersIndexes.Length - 1)
            {
                currentContainerIndex = 0;
            }

            AudioSource.PlayClipAtPoint(rotateSound, Camera.main.transform.position, 0.1f);

            showWeaponInfo(currentWeaponIndex);
            rotating = true;
        }
        else
        {
            targetAngle += Vector3.left * 30;

            currentWeaponIndex--;
            if (currentWeaponIndex == -1)
            {
                currentWeaponIndex = weaponIndexes.Length - 1;
            }
            currentContainerIndex--;
            if (currentContainerIndex == -1)
            {
                currentContainerIndex = containersIndexes.Length - 1;
            }

            AudioSource.PlayClipAtPoint(rotateSound, Camera.main.transform.position, 0.1f);

            showWeaponInfo(currentWeaponIndex);

            rotating = true;

        }
    }

    /// <summary>
    /// Button route to the booster side; unlike the swipe, it also plays the button switch
    /// animation.
    /// </summary>
    public void openArmor()
    {
        buttonAnim.SetTrigger("switchShopWtoS");
        cameraAnim.SetTrigger("turn");
        isWeaponPanel = false;
    }

    /// <summary>
    /// Button route back to the weapon drum, mirroring openArmor.
    /// </summary>
    public void openWeapon()
    {
        buttonAnim.SetTrigger("switchShopStoW");
        cameraAnim.SetTrigger("turnback");
        isWeaponPanel = true;
    }

    /// <summary>
    /// Rebuilds the drum and all stat bars for the weapon at currentWeaponIndex, which it copies
    /// into id. Each stat follows one pattern: an owned weapon below level 6 shows the current and
    /// next level with the upgrade button on; otherwise one value shows and the button is off, and
    /// an unowned weapon shows its level 1 value.
    /// </summary>
    public void showWeaponInfo(int inputId)
    {
        // getIndexes returns five entries ordered two ahead, one ahead, current, one behind and
        // two behind; updateDrum pairs them slot by slot.
        updateDrum(getIndexes(containersIndexes, currentContainerIndex), getIndexes(weaponIndexes, currentWeaponIndex));
        id = currentWeaponIndex;

        buyButton.gameObject.SetActive(true);
        
        weaponName.text = Weapons.weapons[id].weaponName;

        // The buy button stays visible only for weapons not yet owned.
        bool owned = Weapons.hasWeapon(Weapons.weapons[id].id);
        buyButton.gameObject.SetActive(!owned);

        // Shotgun and rocket launcher stats start hidden, and only their own weapon type turns
        // them back on below.
        amount.gameObject.SetActive(false);
        accuracy.gameObject.SetActive(false);
        radius.gameObject.SetActive(false);

        if (Weapons.weapons[id].shootRateLevel < 6 && owned)
        {
            // The shown rate is 1.2^level / shootRate: shootRate 0.5 at level 2 gives 1.44 / 0.5 =
            // 2.88, and the next level gives 3.456.
            shootRate.updateValue((1f/(Weapons.weapons[id].shootRate / Mathf.Pow(1.2f, Weapons.weapons[id].shootRateLevel))), ( 1f/(Weapons.weapons[id].shootRate / Mathf.Pow(1.2f, Weapons.weapons[id].shootRateLevel + 1))));
            shootRate.switchButton(true);
        }
        else
        {
            if (owned)
                shootRate.updateValue((1f / (Weapons.weapons[id].shootRate / Mathf.Pow(1.2f, Weapons.weapons[id].shootRateLevel))));
            else
                shootRate.updateValue((1f / (Weapons.weapons[id].shootRate / Mathf.Pow(1.2f, 1))));
            shootRate.switchButton(false);
        }

        if (Weapons.weapons[id].damageLevel < 6 && owned)
        {
            // Damage grows 20% per level: shopDamage 10 at level 1 shows 12 and previews 14.4.
            damage.updateValue(Weapons.weapons[id].shopDamage * Mathf.Pow(1.2f, Weapons.weapons[id].damageLevel), Weapons.weapons[id].shopDamage * Mathf.Pow(1.2f, Weapons.weapons[id].damageLevel + 1));
            damage.switchButton(true);
        }
        else
        {
            if (owned)
                damage.updateValue(Weapons.weapons[id].shopDamage * Mathf.Pow(1.2f, Weapons.weapons[id].damageLevel));
            else
                damage.updateValue(Weapons.weapons[id].shopDamage * Mathf.Pow(1.2f, 1));
            damage.switchButton(false);
        }
            

        // Ammo uses the same 1.2 growth as damage; results stay fractional because the bar only
        // scales them.
        if (Weapons.weapons[id].ammoLevel < 6 && owned)
        {
            ammo.updateValue(Weapons.weapons[id].ammo * Mathf.Pow(1.2f, Weapons.weapons[id].ammoLevel), Weapons.weapons[id].ammo * Mathf.Pow(1.2f, Weapons.weapons[id].ammoLevel + 1));
            ammo.switchButton(true);
        }
        else
        {
            if (owned)
                ammo.updateValue(Weapons.weapons[id].ammo * Mathf.Pow(1.2f, Weapons.weapons[id].ammoLevel));
            else
                ammo.updateValue(Weapons.weapons[id].ammo * Mathf.Pow(1.2f, 1));
            ammo.switchButton(false);
        }
            
        if (Weapons.weapons[id].reloadTimeLevel < 6 && owned)
        {
            // Reload time shrinks by a factor of 1.2 per level: 3 s at level 1 shows 2.5 and
            // previews about 2.08, and ReloadTime inverts it so shorter times fill more.
            reloadTime.updateValue(Weapons.weapons[id].reloadTime / Mathf.Pow(1.2f, Weapons.weapons[id].reloadTimeLevel), Weapons.weapons[id].reloadTime / Mathf.Pow(1.2f, Weapons.weapons[id].reloadTimeLevel + 1));
            reloadTime.switchButton(true);
        }
        else
        {
            if (owned)
                reloadTime.updateValue(Weapons.weapons[id].reloadTime / Mathf.Pow(1.2f, Weapons.weapons[id].reloadTimeLevel));
            else
                reloadTime.updateValue(Weapons.weapons[id].reloadTime / Mathf.Pow(1.2f, 1));
            reloadTime.switchButton(false);
        }
            

        // Only shotguns show amount and accuracy.
        if (Weapons.weapons[id].weaponType == weaponT.shotgun)
        {
            amount.gameObject.SetActive(true);
            accuracy.gameObject.SetActive(true);

            if (Weapons.weapons[id].amountLevel < 6 && owned)
            {
                amount.updateValue(Weapons.weapons[id].amount * Mathf.Pow(1.2f, Weapons.weapons[id].amountLevel), Weapons.weapons[id].amount * Mathf.Pow(1.2f, Weapons.weapons[id].amountLevel + 1));
                amount.switchButton(true);
            }
            else
            {
                if (owned)
                    amount.updateValue(Weapons.weapons[id].amount * Mathf.Pow(1.2f, Weapons.weapons[id].amountLevel));
                else
                    amount.updateValue(Weapons.weapons[id].amount * Mathf.Pow(1.2f, 1));
                amount.switchButton(false);
            }

            if (Weapons.weapons[id].accuracyLevel < 6 && owned)
            {
                // Accuracy is divided by 1.1 per level: 2 at level 1 shows about 1.82 and previews
                // about 1.65.
                accuracy.updateValue(Weapons.weapons[id].accuracy / Mathf.Pow(1.1f, Weapons.weapons[id].accuracyLevel), Weapons.weapons[id].accuracy / Mathf.Pow(1.1f, Weapons.weapons[id].accuracyLevel + 1));
                accuracy.switchButton(true);
            }
            else
            {
                if (owned)
                    accuracy.updateValue(Weapons.weapons[id].accuracy / Mathf.Pow(1.1f, Weapons.weapons[id].accuracyLevel));
                else
                    accuracy.updateValue(Weapons.weapons[id].accuracy / Mathf.Pow(1.1f, 1));
                accuracy.switchButton(false);
            }
        }

        // Only rocket launchers show radius, which grows 10% per level: 5 at level 2 shows 6.05
        // and previews 6.655.
        if (Weapons.weapons[id].weaponType == weaponT.rocketlauncher)
        {
            radius.gameObject.SetActive(true);

            if (Weapons.weapons[id].radiusLevel < 6 && owned)
            {
                radius.updateValue(Weapons.weapons[id].radius * Mathf.Pow(1.1f, Weapons.weapons[id].radiusLevel), Weapons.weapons[id].radius * Mathf.Pow(1.1f, Weapons.weapons[id].radiusLevel + 1));
                radius.switchButton(true);
            }
            else
            {
                if (owned)
                    radius.updateValue(Weapons.weapons[id].radius * Mathf.Pow(1.1f, Weapons.weapons[id].radiusLevel));
                else
                    radius.updateValue(Weapons.weapons[id].radius * Mathf.Pow(1.1f, 1));
                radius.switchButton(false);
            }

        }
        
    }

	/// <summary>
	/// Opens the two-way payment panel for the weapon at id at its full base price; the first
	/// callback pays in credits and two resources, the second in diamonds. Either one adds the
	/// weapon with its startParams, refreshes the stats so the buy button hides and the upgrade
	/// buttons appear, and in the tutorial advances its sub-phase.
	/// </summary>
	public void buy()
	{
        buttonAnim.SetTrigger("BuyUpgradeW");
        SoundFXPlayer.instance.buttonClick();
        buyPanel.showBuyPanelTwoResources(canvas, () => 
        {
            // The weapon is added only if subResources returns true, so a failed deduction leaves
            // ownership and display unchanged.
            if (resourcesPanel.subResources(
                Weapons.weapons [id].credits, 
                Weapons.weapons [id].res1, 
                Weapons.weapons [id].res2,
                Weapons.weapons[id].res1Type,
                Weapons.weapons[id].res2Type))
            {
                Weapons.add (id, Weapons.weapons [id].startParams);
                showWeaponInfo (id);
                SoundFXPlayer.instance.buySoundPlay();
                if(isTutorial)
                {
                    FindObjectOfType<Tutorial>().nextSubPhase();
                }
            }
        }
        , () => 
        {
            if (resourcesPanel.subDiamonds(Weapons.weapons [id].diamonds))
            {
                SoundFXPlayer.instance.buySoundPlay();
                Weapons.add (id, Weapons.weapons [id].startParams);
                showWeaponInfo (id);
                if(isTutorial)
                {
                    FindObjectOfType<Tutorial>().nextSubPhase();
                }
            }
        }
        , Weapons.weapons [id].res1Type
        , Weapons.weapons [id].res2Type
        , Weapons.weapons [id].credits
        , Weapons.weapons [id].res1
        , Weapons.weapons [id].res2
        , Weapons.weapons [id].diamonds
        , Localisation.instance.localDictionary["shop_message_buy_weapon"]
        , false);
	}

	/// <summary>
	/// param names the stat that Weapons.upgrade raises; level is that stat's current level and
	/// sets the price. The price is base times upgradeFactor times (level + 1), cast to int: 1000
	/// credits at level 2 with factor 0.25 costs 750, and the diamond price scales the same way.
	/// </summary>
	public void upgrade(int level, string param)
	{
        SoundFXPlayer.instance.buttonClick();
        buyPanel.showBuyPanelTwoResources(canvas, () => 
        {
            // This price is computed again in the panel arguments below, and the two must stay
            // equal so the charge matches what the panel shows.
            if (resourcesPanel.subResources(
                (int)(Weapons.weapons [id].credits * (upgradeFactor * (level + 1))), 
                (int)(Weapons.weapons [id].res1 * (upgradeFactor * (level + 1))),
                (int)(Weapons.weapons [id].res2 * (upgradeFactor * (level + 1))),
                Weapons.weapons[id].res1Type,
                Weapons.weapons[id].res2Type))
            {
                Weapons.upgrade (id, param);
                showWeaponInfo (id);
                SoundFXPlayer.instance.buySoundPlay();
                if(isTutorial)
                {
                    // upgradeAction runs after a paid upgrade only in tutorial mode.
                    upgradeAction();
                }
            }
        }
        , () => 
        {
            if (resourcesPanel.subDiamonds((int)(Weapons.weapons [id].diamonds * (upgradeFactor * (level + 1)))))
            {
                SoundFXPlayer.instance.buySoundPlay();
                Weapons.upgrade (id, param);
                showWeaponInfo (id);
                if(isTutorial)
                {
                    upgradeAction();
                }
            }
        }
        , Weapons.weapons [id].res1Type
        , Weapons.weapons [id].res2Type
        , (int)(Weapons.weapons [id].credits * (upgradeFactor * (level + 1)))
        , (int)(Weapons.weapons [id].res1 * (upgradeFactor * (level + 1)))
        , (int)(Weapons.weapons [id].res2 * (upgradeFactor * (level + 1)))
        , (int)(Weapons.weapons [id].diamonds * (upgradeFactor * (level + 1)))
        , Localisation.instance.localDictionary["shop_message_buy_weapon"]
        , false);
	}

    /// <summary>
    /// type indexes boostersType. Success in either payment path adds a booster through
    /// Booster.buyBooster, redraws counts and levels, and calls buyBoosterAction whether or not the
    /// tutorial is running.
    /// </summary>
    public void buyBooster(int type)
    {
        SoundFXPlayer.instance.buttonClick();
        buyPanel.showBuyPanelTwoResources(canvas, () =>
        {
            if (resourcesPanel.subResources(
                boostersType[type].credits,
                boostersType[type].res1,
                boostersType[type].res2,
                boostersType[type].res1Type,
                boostersType[type].res2Type))
            {
                SoundFXPlayer.instance.buySoundPlay();
                boostersType[type].buyBooster();
                updateBoosterInfo();
                buyBoosterAction();
            }
        }
        , () =>
        {
            if (resourcesPanel.subDiamonds(boostersType[type].diamonds))
            {
                SoundFXPlayer.instance.buySoundPlay();
                boostersType[type].buyBooster();
                updateBoosterInfo();
                 buyBoosterAction();
            }
        }
        , boostersType[type].res1Type
        , boostersType[type].res2Type
        , boostersType[type].credits
        , boostersType[type].res1
        , boostersType[type].res2
        , boostersType[type].diamonds
        , Localisation.instance.localDictionary["shop_message_buy_booster"]
        , false);
    }

    /// <summary>
    /// Charges half the booster's buy price, truncated by the int cast, so 301 credits becomes 150;
    /// updateBoosterInfo then disables the button once the stored level reaches 5.
    /// </summary>
    public void upgradeBooster(int type)
    {
        SoundFXPlayer.instance.buttonClick();
        buyPanel.showBuyPanelTwoResources(canvas, () =>
        {
            if (resourcesPanel.subResources(
                (int)(boostersType[type].credits * 0.5f),
                (int)(boostersType[type].res1 * 0.5f),
                (int)(boostersType[type].res2 * 0.5f),
                boostersType[type].res1Type,
                boostersType[type].res2Type))
            {
                SoundFXPlayer.instance.buySoundPlay();
                boostersType[type].upgradeBooster();
                updateBoosterInfo();
            }
        }
        , () =>
        {
            if (resourcesPanel.subDiamonds((int)(boostersType[type].diamonds * 0.5f)))
            {
                SoundFXPlayer.instance.buySoundPlay();
                boostersType[type].upgradeBooster();
                updateBoosterInfo();
            }
        }
        , boostersType[type].res1Type
        , boostersType[type].res2Type
        , (int)(boostersType[type].credits * 0.5f)
        , (int)(boostersType[type].res1 * 0.5f)
        , (int)(boostersType[type].res2 * 0.5f)
        , (int)(boostersType[type].diamonds * 0.5f)
        , Localisation.instance.localDictionary["shop_message_upgrade_booster"]
        , false);
    }

    /// <summary>
    /// Reads booster counts and levels from encrypted PlayerPrefs, where a missing key counts as 0.
    /// </summary>
    private void updateBoosterInfo()
    {
        quakeAmount.text = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.quakeAmount, 0).ToString();
        fireBarrelAmount.text = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.fireBarrelAmount, 0).ToString();
        icyShowerAmount.text = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.icyShowerAmount, 0).ToString();
        // Colours the first level children of each power panel green: level 3 colours children 0,
        // 1 and 2, and level 0 colours none. Each panel needs at least as many children as its
        // highest level.
        for (int i = 0; i <= PlayerPrefsUtility.GetEncryptedInt(RegistryManager.quakeLevel, 0) - 1; i++)
        {
            quakePowerPanel.transform.GetChild(i).GetComponent<Image>().color = Color.green;
        }
        for (int i = 0; i <= PlayerPrefsUtility.GetEncryptedInt(RegistryManager.fireBarrelLevel, 0) - 1; i++)
        {
            fireBarrelPowerPanel.transform.GetChild(i).GetComponent<Image>().color = Color.green;
        }
        for (int i = 0; i <= PlayerPrefsUtility.GetEncryptedInt(RegistryManager.icyShowerLevel, 0) - 1; i++)
        {
            icyShowerPowerPanel.transform.GetChild(i).GetComponent<Image>().color = Color.green;
        }
        // Upgrades stop at level 5; this runs after each purchase, so the button greys out as soon
        // as the fifth level is bought.
        upgradeBoosterButtons[0].interactable = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.quakeLevel, 0) < 5;
        upgradeBoosterButtons[1].interactable = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.fireBarrelLevel, 0) < 5;
        upgradeBoosterButtons[2].interactable = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.icyShowerLevel, 0) < 5;
    }

    /// <summary>
    /// Plays the click sound, then loads the scene named Base through LoadManager.
    /// </summary>
    public void toBase(int buttonnum)
    {
        SoundFXPlayer.instance.buttonClick();
        LoadManager.instance.loadScene("Base");
    }

    

    /// <summary>
    /// Picks the five indexes visible on the drum around currentIndex and wraps at both ends. With
    /// 6 entries, index 0 gives [2, 1, 0, 5, 4] and index 5 gives [1, 0, 5, 4, 3]. The wrap
    /// branches read indexes[1] and indexes[Length - 2], so the array needs at least two entries.
    /// </summary>
    private int[] getIndexes(int[] indexes, int currentIndex)
    {
        int[] tmpIndexes = new int[5];

        // Ahead side: from the last index, two ahead and one ahead wrap to 1 and 0; from the one
        // before last, to 0 and the last.
        if (currentIndex == indexes.Length-1)
        {
            tmpIndexes[0] = indexes[1];
            tmpIndexes[1] = indexes[0];
        }
        else if (currentIndex == indexes.Length - 2)
        {
            tmpIndexes[0] = indexes[0];
            tmpIndexes[1] = indexes[indexes.Length - 1];
        }
        else
        {
            tmpIndexes[0] = indexes[currentIndex + 2];
            tmpIndexes[1] = indexes[currentIndex+1];
        }
        tmpIndexes[2] = indexes[currentIndex];
        // The behind side mirrors it: index 0 looks back to the last two entries, and index 1 to 0
        // and the last.
        if (currentIndex == 0)
        {
            tmpIndexes[3] = indexes[indexes.Length - 1];
            tmpIndexes[4] = indexes[indexes.Length - 2];
        }
            
        else if(currentIndex == 1)
        {
            tmpIndexes[3] = indexes[0];
            tmpIndexes[4] = indexes[indexes.Length-1];
        }
        else
        {
            tmpIndexes[3] = indexes[currentIndex - 1];
            tmpIndexes[4] = indexes[currentIndex - 2];
        }
        return tmpIndexes;
    }

    /// <summary>
    /// Clears each container that holds exactly one child, then puts a new instance of weapon
    /// weaponsIndexes[i] into container drumIndexes[i]. Unity's Destroy takes effect at the end of
    /// the frame, so the old child still counts until then.
    /// </summary>
    private void updateDrum(int[] drumIndexes, int[] weaponsIndexes)
    {
        for (byte i = 0; i < weaponContainers.Length; i++)
        {
            if (weaponContainers[i].transform.childCount == 1)
            {
                Destroy(weaponContainers[i].transform.GetChild(0).gameObject);
            }
        }
            
        // Only the five chosen containers are refilled; any other container emptied by the
        // clearing pass stays empty.
        for (byte i = 0; i < 5; i++)
        {
            Instantiate(Weapons.weapons[weaponsIndexes[i]], weaponContainers[drumIndexes[i]].transform);
        }
    }

    /// <summary>
    /// Acts only in the tutorial and returns otherwise; updateBoosterInfo sets interactable again
    /// on its next run.
    /// </summary>
    public void setInactiveUpgradeBoosterBtns()
    {
        if(!isTutorial)
        {
            return;
        }

        for (byte i = 0; i < upgradeBoosterButtons.Length; i++)
        {
            upgradeBoosterButtons[i].interactable = false;
        }
    }

    /// <summary>
    /// Hides all seven stat upgrade buttons without a tutorial check; the next showWeaponInfo turns
    /// them back on where allowed.
    /// </summary>
    public void setInactiveGunUpgrade()
    {
        accuracy.switchButton(false);
        damage.switchButton(false);
        ammo.switchButton(false);
        radius.switchButton(false);
        reloadTime.switchButton(false);
        shootRate.switchButton(false);
        amount.switchButton(false);
    }

    /// <summary>
    /// Same tutorial guard as setInactiveUpgradeBoosterBtns, applied to the booster purchase
    /// buttons.
    /// </summary>
    public void setInactiveBoosterBtns()
    {
        if(!isTutorial)
        {
            return;
        }

        for (byte i = 0; i < boosterButtons.Length; i++)
        {
            boosterButtons[i].interactable = false;
        }
    }

    /// <summary>
    /// Maps a diamond pack size to its store product id and asks PurchaseManager to buy it; any
    /// amount other than 100, 500, 1000 or 5000 does nothing.
    /// </summary>
    public void buyDiamond(int amount)
    {
        string buyID = string.Empty;
        switch (amount)
        {
            case 100:
                buyID = "x100diamonds";
                purchaseManager.buyProduct(buyID);
                break;
            case 500:
                buyID = "x500diamonds";
                purchaseManager.buyProduct(buyID);
                break;
            case 1000:
                buyID = "x1000diamonds";
                purchaseManager.buyProduct(buyID);
                break;
            case 5000:
                buyID = "x5000diamonds";
                purchaseManager.buyProduct(buyID);
                break;
        }
    }
}
