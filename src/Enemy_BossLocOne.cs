/*
 * Runs a boss that stays on the field, takes projectile damage and summons minions every 15
 * seconds. Start finds the shared links itself and binds the health bar found under the
 * BossHealthBar tag. Each Update starts the delayed death coroutine once, plays a one-time scream
 * after a short delay, and moves the boss. A main boss oscillates between local y 0 and 2; any
 * other type jitters in place. Each Update also runs the spawn timer, which picks between a small
 * regular wave and a full ring of minions depending on how much health has been lost.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Enemy_BossLocOne : Enemy
{
    [SerializeField]
    private string bossType;

    private bool bossApeared = false;
    private bool goingBackward = false;
    private bool deadTrigger;
    /// <summary>
    /// Seconds left before the appearance sound plays.
    /// </summary>
    private float screamDelay = 0.5f;

    private float spawnDelay = 15f;
    /// <summary>
    /// The next 20% health-loss threshold to answer with an aggressive wave; it starts at 1,
    /// meaning 20%.
    /// </summary>
    private byte healthStep = 1;

    private GameObject tempGO;

    private Vector3 startEnemyPosition;

    private GameObject gameField;

    public GameObject bossMinion;

    private bool goingForward = true;

    /// <summary>
    /// Jitter step, with its sign flipped every frame.
    /// </summary>
    private float parkinson = 0.01f;

    private void Start()
    {
        links = FindObjectOfType<LinkLibrary>();
        _gameMechanic = links.gameMechanic;
        gameField = links.gameField;

        // The health bar image is the first child of the tagged object.
        healthImage = GameObject.FindGameObjectWithTag("BossHealthBar").transform.GetChild(0).GetComponent<Image>();
        currentHealth = Health;
        healthImage.fillAmount = currentHealth / Health;
    }

    private void Update()
    {
        // deadTrigger, set inside the coroutine, keeps it from being started again on later
        // frames.
        if (dead && deadTrigger == false)
        {
            StartCoroutine(_bossDeathCor());
        }
        if (bossApeared == false)
        {
            screamDelay -= Time.deltaTime;
            if (screamDelay <= 0f)
            {
                SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.bossApear, 0.1f);                
                bossApeared = true;
            }
        }
        if(bossType == "mainBoss")
        {
            if (goingForward == true)
            {
                transform.Translate(Vector3.forward * Time.deltaTime * speed);

                // Direction flips when local y reaches 2, and flips back at 0 below.
                if (transform.localPosition.y >= 2f && goingForward == true)
                {
                    goingForward = false;
                    goingBackward = true;
                }
            }

            if(goingBackward == true)
            {
                transform.Translate(Vector3.back * Time.deltaTime * speed);

                if (transform.localPosition.y <= 0 && goingBackward == true)
                {
                    goingForward = true;
                    goingBackward = false;
                }
            }
        }
        else
        {
            // A step of +0.01 then -0.01 on every axis cancels out every two frames, giving a
            // shake with no drift.
            transform.Translate(Vector3.one * parkinson);
            parkinson = -parkinson;
        }

        spawnDelay -= Time.deltaTime;
        if (spawnDelay <= 0)
        {
            // One wave per timer tick: aggressive when the lost fraction passes healthStep × 0.2.
            // With health 100 and current 55, the lost fraction is 0.45. That beats 0.2 and then
            // 0.4 on the next two ticks, giving two aggressive waves, and then falls back to
            // regular since 0.45 is not above 0.6.
            if (((Health - currentHealth) / Health) > (healthStep * 0.2f))
            {
                SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.bossAgroSpawn, 0.1f);
                spawnMinions("agressive");
                healthStep++;
                spawnDelay = 15f;
            }
            else
            {
                spawnMinions("regular");
                spawnDelay = 15f;
            }
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "Projectile")
        {
            hitBoss(other.gameObject.GetComponent<ProjectileParams>().damage);
            Destroy(other.gameObject);
        }
    }

    private void spawnMinions(string type)
    {
        switch (type)
        {
            case "regular":

                // Random.Range with ints excludes 37, so the start angle is 0 to 360 in steps of
                // 10. The loop then places 5 minions 20° apart: start, +20, +40, +60 and +80.
                int spawnStart = Random.Range(0, 37) * 10;

                // Minions start on the boss's local y at the field's x and z origin.
                startEnemyPosition = new Vector3(0f, transform.localPosition.y, 0f);
                for (int angle = spawnStart; angle < spawnStart + 90; angle += 20)
                {
                    // The empty rotation is replaced by the euler angles set below.
                    tempGO = Instantiate(bossMinion, bossMinion.transform.position, new Quaternion());
                    tempGO.transform.SetParent(gameField.transform);
                    tempGO.transform.localScale = new Vector3(0.1f, 0.1f, 0.05f);
                    tempGO.transform.localPosition = startEnemyPosition;
                    tempGO.transform.eulerAngles = new Vector3(0f, 0f, angle);

                    // Registering in enemyList and enemyStay lets the game mechanic count minions
                    // like other enemies. Depth 0 leaves their end position at the default.
                    gameMechanic.enemyList.Add(tempGO.GetComponent<Enemy>());
                    gameMechanic.enemyStay += 1;
                    tempGO.GetComponent<Enemy>().set(startEnemyPosition, new Vector3(startEnemyPosition.x, -1f, startEnemyPosition.z), 0f, links);

                }
                break;
            case "agressive":

                startEnemyPosition = new Vector3(0f, transform.localPosition.y, 0f);
                // Aggressive waves cover the full circle: 0 to 340 in steps of 20, which is 18
                // minions.
                for (int angle = 0; angle < 360; angle += 20)
                {
                    tempGO = Instantiate(bossMinion, bossMinion.transform.position, new Quaternion());
                    tempGO.transform.SetParent(gameField.transform);
                    tempGO.transform.localScale = new Vector3(0.1f, 0.1f, 0.05f);
                    tempGO.transform.localPosition = startEnemyPosition;
                    tempGO.transform.eulerAngles = new Vector3(0f, 0f, angle);

                    gameMechanic.enemyList.Add(tempGO.GetComponent<Enemy>());
                    gameMechanic.enemyStay += 1;
                    tempGO.GetComponent<Enemy>().set(startEnemyPosition, new Vector3(startEnemyPosition.x, -1f, startEnemyPosition.z), 0f, links);

                }
                break;
        }
    }

    private IEnumerator _bossDeathCor()
    {
        deadTrigger = true;
        // The one-second wait comes before the boss object is removed.
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

    public override string getType()
    {
        return type;
    }
}
