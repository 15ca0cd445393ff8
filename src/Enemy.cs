/*
 * Holds the stats, status flags and shared coroutines for every crawling enemy; each subclass
 * wires its references in Start and moves itself in Update. Outside effects switch enemies through
 * Freeze and Quake, each with its own duration. How an enemy leaves play is settled against the
 * game mechanic here: hitBase damages the player, capture counts a capture and checks for a win,
 * and enemyExplode plays a close-range death. Subclasses other than the boss read links in Start,
 * so set must run before their first frame. setDeath marks the death and records whether it
 * happened close enough to need the explosion path.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public abstract class Enemy : MonoBehaviour
{
    protected LinkLibrary links;

    [SerializeField]
    protected string type;
    
    [SerializeField]
    protected float health;
    [HideInInspector]
    public float currentHealth;
    
    [SerializeField]
    protected float speed;
    
    [SerializeField]
    protected int power;
    
    [SerializeField]
    protected int reward;
    
    [SerializeField]
    protected Image healthImage;

    protected Vector3 startVector;
    protected Vector3 endVector;

    /// <summary>
    /// Local y at which a crawler counts as arrived. set lowers it by 0.8 per unit of depth on
    /// every call, so depth 1 gives -1.3 - 0.8 = -2.1. Subclasses treat the end as endPosition -
    /// 0.1.
    /// </summary>
    protected float endPosition = -1.3f;

    protected bool dead;

    protected float quakeAffectTime;
    protected float freezeTime;

    [SerializeField]
    protected Animator enemyAnim;
    protected GameObject enemyMesh;

    protected GameMechanic _gameMechanic;
    protected PlayerControl _playerControl;
    protected EnemyHitBox _hitBox;

    protected Animator explosionFX;

    /// <summary>
    /// The dead branch of the subclasses moves along fallVec scaled by unscaled frame time and
    /// fallMultiplier, which grows by 1 each frame, so the fall speeds up.
    /// </summary>
    protected Vector3 fallVec = new Vector3(0f, -0.1f, 1f);
    protected Vector3 fallAngles = new Vector3(5f, 0f, 10f);
    protected float fallMultiplier = 1f;

    /// <summary>
    /// closeDeath chooses the explosion over the fall, and explosionStarted stops enemyExplode from
    /// being started a second time.
    /// </summary>
    protected bool closeDeath;
    protected bool explosionStarted;



    public float Health { get { return health; } }
    public float Speed { get { return speed; } set { } }
    public int Power { get { return power; } }
    public int Reward { get { return reward; } }

    public Image HealthImage { get { return healthImage; } }

    public bool Freeze { get; set; }
    public bool Quake { get; set; }

    protected bool Escaped { get; set; }
    public float SlideDownTime { get; set; }
    public float TimeInFreeze { get; set; }

    public Animator EnemyAnim { get { return enemyAnim; } }

    public GameMechanic gameMechanic { get { return _gameMechanic; } }
    public PlayerControl playerControl { get { return _playerControl; } }
    public EnemyHitBox hitBox { get { return _hitBox; } }

    // ===========================================

    public virtual void setDeath()
    {
        dead = true;
        currentHealth = 0;
        enemyAnim.enabled = false;

        SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.monsterDeath, 0.1f);

        // A death at local y -0.6 or below is near the end of the path, and the Fast, Capturable
        // and Jumper subclasses then explode in place.
        if (transform.localPosition.y <= -0.6f)
        {
            closeDeath = true;
        }
    }

    public bool getDeath()
    {
        return dead;
    }


    /// <summary>
    /// Wave 1 keeps the base stats. Speed grows 10% for each wave after the first. Health grows
    /// only on even waves, by 1 when it is 10 or less, otherwise by a tenth. Wave 4 with speed 2
    /// and health 20 gives speed 2.6 and health 22. currentHealth is not touched here.
    /// </summary>
    protected void updateCharacteristics(int wave)
    {
        if (wave == 1) return;
        speed *= 1 + (wave - 1) * 0.1f;
        health += (wave % 2 == 0) ? ((health <= 10) ? 1 : (health / 10)) : 0;
    }


    public virtual string getType()
    {
        return type;
    }

    public void set(Vector3 start, Vector3 end, float depth, LinkLibrary link)
    {
        startVector = start;
        endVector = end;
        links = link;
        endPosition = endPosition - depth * 0.8f;

        // The random normalized start time keeps enemies spawned together from crawling in step.
        enemyAnim.Play("Crawl", -1, Random.Range(0f, 1f));
    }

    public void showImg()
    {
        gameMechanic.showResources(transform);
    }

    public void hitBoss(float damage)
    {
        // Once health is spent, further hits are ignored, so the death sound and bossDefeated
        // happen only once.
        if (currentHealth <= 0)
        {
            return;
        }
        currentHealth -= damage;
        if (currentHealth <= 0)
        {
            healthImage.fillAmount = 0;
            SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.monsterDeath, 0.1f);
            dead = true;
            gameMechanic.bossDefeated = true;
        }
        else
        {
            // The fill is the remaining fraction: health 100 hit for 30 leaves 70, giving 0.7.
            healthImage.fillAmount = currentHealth / health;
        }
    }

    public IEnumerator hitBase(int damage)
    {
        // Removal and damage happen only after a one-second wait.
        yield return new WaitForSeconds(1f);
        gameMechanic.enemyList.Remove(this);
        gameMechanic.enemyStay--;
        playerControl.operatorHitPoints -= damage;
        playerControl.updateHealthStatus();
        gameMechanic.enemyMissed++;

        SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.playerHit, 0.1f);
    }

    public IEnumerator capture()
    {
        yield return new WaitForSeconds(1f);
        // The capture is counted before checkWin runs, so the check already sees it.
        gameMechanic.enemyCaptured++;
        gameMechanic.checkWin();
        gameMechanic.enemyList.Remove(this);
        gameMechanic.enemyStay--;
    }

    public IEnumerator enemyExplode()
    {
        SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.monsterCloseDeath, 0.1f);
        explosionStarted = true;
        explosionFX.gameObject.SetActive(true);

        enemyMesh.SetActive(false);

        explosionFX.SetTrigger("explode");

        yield return new WaitForSeconds(1f);

        // Destroy takes effect at the end of the frame, so the removal below still runs.
        Destroy(gameObject);

        gameMechanic.enemyList.Remove(this);
    }
}
