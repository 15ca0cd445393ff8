/*
 * Turns stored upgrade levels into a weapon's current stats and tracks its remaining ammo.
 * loadParameters parses a slash-separated level string from Weapons.getParams(id) and derives the
 * current values. Each upgrade method raises one level and recomputes that one stat. PlayerControl
 * reads the current values, spends rounds through subAmmoLeft and refills through reload.
 */
using UnityEngine;

/// <summary>
/// Holds a weapon's base stats, upgrade levels and the values derived from them. Each level
/// multiplies or divides a stat by 1.2, or by 1.1 for accuracy and radius.
/// </summary>
public class WeaponControl : MonoBehaviour
{
    public int id;
    public string weaponName;
    public Sprite weaponIcon;
    public Sprite weaponSwapIcon;

    #region parameters
    public weaponT weaponType;
    public ResType res1Type;
    public ResType res2Type;
    public int credits;
    public int res1;
    public int res2;
    public int diamonds;
    public float shootRate = .1f;
    public float reloadTime = 1f;
    public float damage = 1f;
    public float amount = 15f;
    public float accuracy = 2.5f;
    public float radius = 5f;

    public GameObject projectile;   //prefab of projectile weapon makes with every shoot

    ProjectileFly projectileFly;    //link to projectile to get it's params
    AudioSource audioSource;        //weapon's audio source
    #endregion

    #region in storage
    /// <summary>
    /// Base magazine size. currentAmmo is this value scaled by ammoLevel, and ammoLeft is what
    /// remains of that.
    /// </summary>
    public int ammo;
    public float ammoLeft;
    public float currentAmmo;
    public float currentShootRate;
    public float currentDamage;
    public float currentReloadTime;
    public float currentAmount;
    public float currentAccuracy;
    public float currentRadius;

    [HideInInspector] public int ammoLevel;
    [HideInInspector] public int shootRateLevel;
    [HideInInspector] public int damageLevel;
    [HideInInspector] public int reloadTimeLevel;
    [HideInInspector] public int amountLevel;
    [HideInInspector] public int accuracyLevel;
    [HideInInspector] public int radiusLevel;

    private ProjectileParams _projectileParams;
    #endregion

    #region getters
    public float shopDamage
    {
        // For a shotgun the base damage is multiplied by the pellet count, so damage 1 with
        // currentAmount 15 shows 15. Other types show base damage only.
        get => weaponType == weaponT.shotgun ? damage * currentAmount : damage;
    }

    /// <summary>
    /// Starting levels in the same layout as currentParams. There are four 1s, plus two for a
    /// shotgun or one for a rocket launcher, each followed by a slash, for example "1/1/1/1/1/1/"
    /// for a shotgun.
    /// </summary>
    public string startParams
    {
        get
        {
            string temp = string.Empty;

            temp += "1/1/1/1/";

            if (weaponType == weaponT.shotgun)
            {
                temp += "1/1/";
            }
            if (weaponType == weaponT.rocketlauncher)
            {
                temp += "1/";
            }

            return temp;
        }
    }

    /// <summary>
    /// Order is shootRate, ammo, damage and reloadTime, then amount and accuracy or radius,
    /// matching the indices loadParameters reads. The trailing slash leaves an empty last entry
    /// after Split, which loadParameters never indexes.
    /// </summary>
    public string currentParams
    {
        get
        {
            string temp = string.Empty;

            temp += shootRateLevel.ToString() + "/";
            temp += ammoLevel.ToString() + "/";
            temp += damageLevel.ToString() + "/";
            temp += reloadTimeLevel.ToString() + "/";

            if (weaponType == weaponT.shotgun)
            {
                temp += amountLevel.ToString() + "/";
                temp += accuracyLevel.ToString() + "/";
            }

            if (weaponType == weaponT.rocketlauncher)
            {
                temp += radiusLevel.ToString() + "/";
            }

            return temp;
        }
    }

    /// <summary>
    /// Fetched lazily from the first child of the projectile prefab, so it works even before Start.
    /// The setter discards any value.
    /// </summary>
    public ProjectileParams projectileParams
    {
        get
        {
            _projectileParams = _projectileParams ?? 
                                projectile.transform.GetChild(0).GetComponent<ProjectileParams>();

            return _projectileParams;
        }
        set { }
    }

    #endregion
    /// <summary>
    /// Level 1 is the base stat: the exponent level-1 is then 0, so each Pow factor is 1.
    /// </summary>
    void Start()
    {
        reloadTimeLevel = 1;
        ammoLevel = 1;
        shootRateLevel = 1;
        damageLevel = 1;
        amountLevel = 1;
        radiusLevel = 1;
        accuracyLevel = 1;

        projectileFly = projectile.GetComponent<ProjectileFly>();
        audioSource = gameObject.GetComponent<AudioSource>();

        _projectileParams = projectile.transform.GetChild(0).GetComponent<ProjectileParams>();
    }

    /// <summary>
    /// Plays the prefab's shootFX at volume 0.2. It depends on the references cached in Start.
    /// </summary>
    public void playShot()
    {
        audioSource.PlayOneShot(projectileFly.shootFX, .2f);
    }

    public void loadParameters()
    {
        // A single number sets all levels to that value. Otherwise entries are read by position,
        // and int.Parse throws on any entry that is not numeric. For example, "3" makes
        // currentDamage = damage × 1.2² = 1.44 × damage.
        var prms = Weapons.getParams(id).Split('/');
        int tempLevel = 0;

        if(prms.Length == 1)
        {
            tempLevel = int.Parse(Weapons.getParams(id));
            shootRateLevel = tempLevel;
            ammoLevel = tempLevel;
            damageLevel = tempLevel;
            reloadTimeLevel = tempLevel;
        }
        else
        {
            shootRateLevel = int.Parse(prms[0]);
            ammoLevel = int.Parse(prms[1]);
            damageLevel = int.Parse(prms[2]);
            reloadTimeLevel = int.Parse(prms[3]);
        }

        // Shoot rate and reload time are delays, so dividing makes higher levels faster. shootRate
        // 0.1 at level 3 becomes 0.1 / 1.44 ≈ 0.069 s.
        currentShootRate = shootRate / Mathf.Pow(1.2f, (shootRateLevel-1));
        currentAmmo = ammo * Mathf.Pow(1.2f, (ammoLevel-1));
        currentDamage = damage * Mathf.Pow(1.2f, (damageLevel-1));
        currentReloadTime = reloadTime / Mathf.Pow(1.2f, (reloadTimeLevel-1));

        switch (weaponType)
        {
            case weaponT.shotgun:
                if (prms.Length == 1)
                {
                    amountLevel = tempLevel;
                    accuracyLevel = tempLevel;
                }
                else
                {
                    amountLevel = int.Parse(prms[4]);
                    accuracyLevel = int.Parse(prms[5]);
                }

                currentAmount = amount * Mathf.Pow(1.2f, amountLevel - 1);
                // Accuracy is the ± range PlayerControl draws pellet turn rates from, so dividing
                // narrows it: 2.5 at level 2 becomes about 2.27.
                currentAccuracy = accuracy / Mathf.Pow(1.1f, accuracyLevel - 1);
                break;

            case weaponT.rocketlauncher:
                if (prms.Length == 1)
                {
                    radiusLevel = tempLevel;
                }
                else
                {
                    radiusLevel = int.Parse(prms[4]);
                }

                currentRadius = radius * Mathf.Pow(1.1f, radiusLevel - 1);
                break;
        }

        // Loading refills the magazine to the newly computed size.
        ammoLeft = currentAmmo;
    }

    public void reload()
    {
        ammoLeft = currentAmmo;
    }

    /// <summary>
    /// Returns false and leaves ammoLeft unchanged when it is already zero or less, so spending
    /// never pushes it lower.
    /// </summary>
    public bool subAmmoLeft()
    {
     	if (ammoLeft > 0)
        {
            ammoLeft--;
			return true;
		}
        return false;
    }
    #region Upgrade Opportunity

    /// <summary>
    /// Each upgrade recomputes from the base stat rather than scaling the current value, so the
    /// result depends only on the new level.
    /// </summary>
    public void upgradeReloadTime()
    {
        reloadTimeLevel++;
        currentReloadTime = reloadTime / Mathf.Pow(1.2f, (reloadTimeLevel-1));
    }

    /// <summary>
    /// ammoLeft is untouched here and only grows to the new size on the next reload or
    /// loadParameters.
    /// </summary>
    public void upgradeAmmo()
    {
        ammoLevel++;
        currentAmmo = ammo * Mathf.Pow(1.2f, (ammoLevel-1));
    }

    public void upgradeDamage()
    {
        damageLevel++;
        currentDamage = damage * Mathf.Pow(1.2f, (damageLevel -1));
    }

    public void upgradeShootRate()
    {
        shootRateLevel++;
        currentShootRate = shootRate / Mathf.Pow(1.2f, (shootRateLevel-1));
    }

    public void upgradeAmount()
    {
        amountLevel++;
        currentAmount = amount * Mathf.Pow(1.2f, (amountLevel - 1));
    }

    public void upgradeAccuracy()
    {
        accuracyLevel++;
        currentAccuracy = accuracy / Mathf.Pow(1.1f, (accuracyLevel - 1));
    }

    public void upgradeRadius()
    {
        radiusLevel++;
        currentRadius = radius * Mathf.Pow(1.1f, (radiusLevel - 1));
    }
    #endregion
}
