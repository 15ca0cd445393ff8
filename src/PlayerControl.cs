/*
 * Runs the player's shooting, reloading, weapon swapping and health while the GameField object is
 * turned around it. Start creates both weapons from saved indices and fills the ammo and health
 * displays. In every frame that is unpaused and still being played, Update reads InputManager,
 * fires through shoot, checks health and any jumper attack, rotates the field from the Horizontal
 * axis and stretches the laser to the raycast distance. The cooldown and reload flags gate
 * shooting and are cleared by coroutines. currentAmmo mirrors the primary weapon's ammoLeft for
 * the HUD.
 */
using System.Collections;
using CnControls;
using UnityEngine;
using UnityEngine.UI;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Step added to rotateVector.x by each moveLeft or moveRight call.
    /// </summary>
    public int rotationMultiplier = 1;
    public GameObject staticHit;
    public Animator camAnim;
    public PauseManager pauseManager;
    public ParticleSystem gunFireFX;
    public Image operatorHealthImage;
    public Image droneHealthImage;



    #region private Values

    private GameObject player;

    private Vector3 playerPosition;
    private Vector3 aimOrigin;
    private Vector3 shootVector;
    private Vector3 startShootVec;
    private Vector3 rotateVector;

    private RaycastHit hit;

    private GameObject tempGO;
    private GameObject gameField;

    private bool cooldown;
    private bool reload;

    private bool lowHealthWarning;

    /// <summary>
    /// Whatever values these hold when Start runs become the maxima, and the HUD fill ratios are
    /// measured against them.
    /// </summary>
    public float droneHitPoints = 5;
    public float operatorHitPoints = 10;

    private float MaxOperatorHP, MaxDroneHP;

    public float shakeForce = 2.5f;

    /// <summary>
    /// These latch to true in checkStatus, and after that Update skips all player logic.
    /// </summary>
    [HideInInspector] public bool dead;
    [HideInInspector] public bool baseDestroyed;

    /// <summary>
    /// While this is true, checkShake turns each tap into one point of damage on the jumper held by
    /// GameMechanic.
    /// </summary>
    [HideInInspector] public bool jumperOnDroid;

    private GameMechanic gameMechanic;

    #endregion

    #region Guns
    public Image swapIcon;

    private WeaponControl weaponPrimary;
    private WeaponControl weaponSecondary;
    WeaponControl tempWC;
    public GameObject weaponContainer;

    private int ammoAmount;
    private int currentAmmo;
    public Text ammoCount;
    public Image ammoCountImage;
    public GameObject laser;
    public Animator reloadAnim;

    public ParticleSystem bulletTrail;

    /// <summary>
    /// The empty default delegate lets weaponSwap invoke it in the tutorial without first checking
    /// for null.
    /// </summary>
    public UnityEngine.Events.UnityAction weaponSwapAction = delegate { };

    #endregion

    #region

    public bool isTutorial { get; set; }

    #endregion

    private void Start()
    {
        Input.gyro.enabled = true;
        dead = baseDestroyed = false;
        gameField = GameObject.FindGameObjectWithTag("GameField");

        InputManager.instance.init();

        player = gameObject;

        playerPosition = player.transform.position;

        // The aim ray starts half a unit below the player and is cast along world +z in Update.
        aimOrigin = playerPosition;
        aimOrigin.y -= .5f;

        rotateVector = gameField.transform.rotation.eulerAngles;

        // Weapon prefabs are picked by indices read through PlayerPrefsUtility, and both default
        // to index 0, so the two slots can hold the same prefab.
        weaponPrimary = Instantiate(Weapons.weapons[PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon1, 0)], weaponContainer.transform).GetComponent<WeaponControl>();
        weaponSecondary = Instantiate(Weapons.weapons[PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon2, 0)], weaponContainer.transform).GetComponent<WeaponControl>();
        // Every child of the container is scaled to 16, including any child that was there before
        // these two instances.
        for (byte i = 0; i < weaponContainer.transform.childCount; i++)
        {
            weaponContainer.transform.GetChild(i).gameObject.transform.localScale = new Vector3(16, 16, 16);
        }
        // Both counters start at the primary's magazine size, truncated to int.
        currentAmmo = ammoAmount = (int)weaponPrimary.currentAmmo;

        ammoCount.text = $"{currentAmmo}/{ammoAmount}";
        ammoCountImage.fillAmount = (float)currentAmmo / ammoAmount;

        weaponPrimary.gameObject.SetActive(true);

        MaxOperatorHP = operatorHitPoints;
        MaxDroneHP = droneHitPoints;

        // The bars are filled against the maxima just stored. The drone bar is then hidden, and
        // restoreDroneHealth hides it again when it finishes.
        updateHealthStatus();
        droneHealthImage.gameObject.SetActive(false);
        weaponSecondary.gameObject.SetActive(false);
        gameMechanic = FindObjectOfType<GameMechanic>();

        swapIcon.sprite = weaponPrimary.weaponSwapIcon;
    }

    private void Update()
    {
        // Checked in order: pause, this object's own death flags, then the match result. Any one
        // of them skips input, rotation and aiming for this frame.
        if (pauseManager.isPaused)
            return;

        if (dead || baseDestroyed)
            return;

        if (gameMechanic.lose || gameMechanic.victory)
            return;


        checkInput();
        checkStatus();
        checkShake();

        // At full deflection the field turns 80 degrees per second about the y axis, with the
        // opposite sign to the axis value.
        gameField.transform.Rotate(CnInputManager.GetAxisRaw("Horizontal") * Vector3.down * Time.deltaTime * 80);

		// The result is kept in hit for the rifle branch of shoot. Because checkInput runs earlier
		// in Update, shots fired from there use the previous frame's ray. On a miss the distance
		// is 0, so the laser collapses.
		Physics.Raycast(aimOrigin, Vector3.forward, out hit, 200f);
        laser.transform.localScale = new Vector3(1, 1, hit.distance);
    }

    /// <summary>
    /// A pending reload or an active cooldown drops the shot. An empty magazine starts a reload
    /// instead of firing. Each branch sets cooldown, spends one round from both currentAmmo and the
    /// weapon's ammoLeft, refreshes the HUD, and starts _charge to clear cooldown after
    /// currentShootRate seconds.
    /// </summary>
    public void shoot()
    {
        if(reload) return;

        if (cooldown)
            return;

        // Firing the last round leaves currentAmmo at 0, so the automatic reload only begins on
        // the next attempt to shoot.
        if (currentAmmo <= 0) 
        {
            reload = true;
            StartCoroutine(_reload(weaponPrimary.currentReloadTime));
            return;
        }

        gunFireFX.Emit(1);

        if (weaponPrimary.weaponType == weaponT.shotgun)
        {
            cooldown = true;

            // Projectiles start 5.5 units above the player, and ProjectileFly destroys them once
            // their z reaches 30.
            shootVector = new Vector3(playerPosition.x, playerPosition.y + 5.5f, 30.0f);
            startShootVec = new Vector3(playerPosition.x, playerPosition.y + 5.5f, playerPosition.z);

            // currentAmount is a float, so the loop below rounds a fractional count up. For
            // example, 15 × 1.44 = 21.6 at level 3 fires 22 pellets.
            var amount = weaponPrimary.currentAmount;

            var accuracy = weaponPrimary.currentAccuracy;

            for (int i = 0; i < amount; i++)
            {
                tempGO = Instantiate(weaponPrimary.projectile, startShootVec, new Quaternion());
                tempGO.transform.SetParent(gameField.transform);
                var bullet = tempGO.GetComponent<ProjectileFly>();
                bullet.startVector = startShootVec;
                bullet.endVector = shootVector;
                // Each pellet gets a random turn rate about z within ±currentAccuracy, which
                // ProjectileFly applies on every frame.
                bullet.projectileAngle = Vector3.forward * Random.Range(-accuracy, accuracy);
                bullet.setDamage(weaponPrimary.currentDamage);
            }

            camAnim.SetTrigger("gunshot");
        
            AudioCenter.playSound(SoundFXPlayer.instance.weaponShotgunID);

            // A whole blast costs one round, however many pellets it fires.
            currentAmmo -= 1;
            weaponPrimary.subAmmoLeft();

			ammoCount.text = $"{currentAmmo}/{ammoAmount}";
            ammoCountImage.fillAmount = (float)currentAmmo / ammoAmount;

            StartCoroutine(_charge(weaponPrimary.currentShootRate));
        }
        else if(weaponPrimary.weaponType == weaponT.rifle)
        {
            // The rifle spawns no projectile. Its damage lands at once on whatever the stored
            // raycast hit.
            bulletTrail.Emit(1);

            // With no hit there is no transform, and the shot hits nothing.
            if(hit.transform != null && hit.transform.tag == "Enemy")
            {
                hit.collider.gameObject.GetComponent<EnemyHitBox>().getHit(weaponPrimary.currentDamage, "hit");
            }
            // Boss colliders take damage through Enemy.hitBoss instead of EnemyHitBox. Colliders
            // with any other tag take none.
            if(hit.transform != null && hit.transform.tag == "Boss")
            {
                hit.collider.gameObject.GetComponent<Enemy>().hitBoss(weaponPrimary.currentDamage);
            }
            
            cooldown = true;
            // Inside this branch the type is rifle, so this triggers "machinegun".
            camAnim.SetTrigger(weaponPrimary.weaponType == weaponT.rocketlauncher ? "rocket" : "machinegun" );
        
            AudioCenter.playSound(SoundFXPlayer.instance.weaponSMGID);

            currentAmmo -= 1;
            weaponPrimary.subAmmoLeft();

            ammoCount.text = $"{currentAmmo}/{ammoAmount}";
            ammoCountImage.fillAmount = (float)currentAmmo / ammoAmount;
            StartCoroutine(_charge(weaponPrimary.currentShootRate));
        }
        else
        {
            // Every other weapon type fires one projectile with zero turn rate that carries the
            // splash radius, which ProjectileParams reads when a rocket collides.
            cooldown = true;

            shootVector = new Vector3(playerPosition.x, playerPosition.y+5.5f, 30.0f);
            startShootVec = new Vector3(playerPosition.x, playerPosition.y+5.5f, playerPosition.z);
            tempGO = Instantiate(weaponPrimary.projectile, startShootVec, new Quaternion());
            tempGO.transform.SetParent(gameField.transform);
            var bullet = tempGO.GetComponent<ProjectileFly>();
            bullet.startVector = startShootVec;
            bullet.endVector = shootVector;
            bullet.projectileAngle = Vector3.zero;
            bullet.setDamage(weaponPrimary.currentDamage);
            bullet.setRadius(weaponPrimary.currentRadius);

            camAnim.SetTrigger(weaponPrimary.weaponType == weaponT.rocketlauncher ? "rocket" : "machinegun" );
        
            AudioCenter.playSound(SoundFXPlayer.instance.weaponRocketID);

            currentAmmo -= 1;
            weaponPrimary.subAmmoLeft();

            ammoCount.text = $"{currentAmmo}/{ammoAmount}";
            ammoCountImage.fillAmount = (float)currentAmmo / ammoAmount;
            StartCoroutine(_charge(weaponPrimary.currentShootRate));
        }
    }

    /// <summary>
    /// Shifts rotateVector.x by one step and pins y and z at 90.
    /// </summary>
    public void moveLeft()
    {
        rotateVector.x -= rotationMultiplier;
        rotateVector.y = 90;
        rotateVector.z = 90;
    }

    public void moveRight()
    {
        rotateVector.x += rotationMultiplier;
        rotateVector.y = 90;
        rotateVector.z = 90;
    }

    private void checkInput()
    {
        if (InputManager.instance.Shoot)
        {
            shoot();
        }
        if (InputManager.instance.MoveLeft)
        {
            moveLeft();
        }
        if (InputManager.instance.MoveRight)
        {
            moveRight();
        }
        // A manual reload is ignored when the magazine is full. The return only ends checkInput,
        // and this is its last check.
        if (InputManager.instance.Reload || InputManager.instance.SwipeUp)
        {
            if(currentAmmo == ammoAmount) return;
            reload = true;
            StartCoroutine(_reload(weaponPrimary.currentReloadTime));
        }
    }

    private void checkShake()
    {
        // Taps or a release of the O key only count while a jumper is on the drone. When a tap
        // kills the jumper, the drone starts regenerating and the tap panel closes.
        if (jumperOnDroid == false) return;

        if(InputManager.instance.Tap || Input.GetKeyUp(KeyCode.O))
        {
            SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.closeCombatMonsterHit, 0.1f);
            gameMechanic.jumper.GetComponentInChildren<EnemyHitBox>().getHit(1, "hitOnDrone");
            if (gameMechanic.jumper.GetComponent<Enemy>().getDeath())
            {
                StartCoroutine(restoreDroneHealth());
                jumperOnDroid = false;
                gameMechanic.tapPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The low-health warning fires once, at 3 HP or below, and triples the speed of the operator
    /// bar's animator. This class never clears lowHealthWarning, so healing does not re-arm it.
    /// </summary>
    private void checkStatus()
    {
        if(droneHitPoints <= 0)
            dead = true;

        if(operatorHitPoints <= 3 && lowHealthWarning == false)
        {
            SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.lowHP, 0.1f);
            operatorHealthImage.gameObject.GetComponent<Animator>().speed = 3;
            lowHealthWarning = true;
        }
        if(operatorHitPoints <= 0)
            baseDestroyed = true;
    }

    /// <summary>
    /// Clears cooldown after the weapon's shot delay. For example, currentShootRate 0.1 allows at
    /// most about ten shots per second.
    /// </summary>
    private IEnumerator _charge(float shootRate )
    {
        yield return new WaitForSeconds(shootRate);

        cooldown = false;
    }

    /// <summary>
    /// The animation speed comes from the base reloadTime, while the wait uses the upgraded time
    /// passed in. Base 1 s at reload level 2 plays at speed 1 and refills after about 0.83 s. The
    /// refill restores both currentAmmo and the weapon's ammoLeft, and then clearing reload lets
    /// shooting resume.
    /// </summary>
    private IEnumerator _reload(float reloadTime)
    {
        SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.reloadWeapon, 0.1f);

        reloadAnim.speed = 1/weaponPrimary.reloadTime;
        reloadAnim.SetTrigger("reload");
        yield return new WaitForSeconds(reloadTime);

        currentAmmo = ammoAmount;
        weaponPrimary.reload();
		ammoCount.text = $"{currentAmmo}/{ammoAmount}";
        ammoCountImage.fillAmount = (float)currentAmmo / ammoAmount;
        reload = false;
    }

    /// <summary>
    /// Swapping is refused during a reload. The tutorial callback runs before the swap. The HUD is
    /// rebuilt from the new primary's own ammoLeft, so each weapon keeps its remaining rounds
    /// across swaps.
    /// </summary>
    public void weaponSwap()
    {
        if(reload) return;
		if (isTutorial) 
        { 
            weaponSwapAction.Invoke(); 
        }

        tempWC = weaponPrimary;
        weaponPrimary = weaponSecondary;
        weaponSecondary = tempWC;

        // Both values are floats truncated to int. A magazine of 15 × 1.2 = 18 stays 18, but 15 ×
        // 1.44 = 21.6 shows as 21.
        currentAmmo = (int)weaponPrimary.ammoLeft;
        ammoAmount = (int)weaponPrimary.currentAmmo;
        ammoCount.text = $"{currentAmmo}/{ammoAmount}";
		ammoCountImage.fillAmount = (float)currentAmmo / ammoAmount;

        weaponPrimary.gameObject.SetActive(true);
        weaponSecondary.gameObject.SetActive(false);

        swapIcon.sprite = weaponPrimary.weaponSwapIcon;
    }

    /// <summary>
    /// Public counterpart to the reload input, with the same check for a full magazine.
    /// </summary>
    public void reloadWeapon()
    {
        if(currentAmmo == ammoAmount) return;
        reload = true;
        StartCoroutine(_reload(weaponPrimary.currentReloadTime));
    }

    /// <summary>
    /// The ratios use the maxima captured in Start. For example, 4 of 10 operator HP fills 0.4.
    /// </summary>
    public void updateHealthStatus()
    {
        operatorHealthImage.fillAmount = operatorHitPoints / MaxOperatorHP;
		droneHealthImage.fillAmount = droneHitPoints / MaxDroneHP;
    }

    /// <summary>
    /// Adds MaxDroneHP / (500 × level) every 0.05 s, starting a fresh copy of itself for each step
    /// until the maximum is reached. At level 1, a refill from zero takes 500 steps, at least 25
    /// seconds. The last step clamps HP to the maximum and hides the drone bar.
    /// </summary>
    public IEnumerator restoreDroneHealth( int level = 1 )
    {
        yield return new WaitForSeconds(.05f);
        
        droneHitPoints += MaxDroneHP / (500 * level);

        updateHealthStatus();

        if(droneHitPoints >= MaxDroneHP)
        {
            droneHitPoints = MaxDroneHP;
            updateHealthStatus();
            StopCoroutine(restoreDroneHealth( level ));
            droneHealthImage.gameObject.SetActive(false);
        }
        else
            StartCoroutine(restoreDroneHealth(level));
    }
}
