/*
 * Moves one enemy down its lane each frame and settles what happens when it gets through, dies or
 * reaches the player. A living enemy stands still while frozen or after victory or loss. "fast"
 * enemies double their speed once past local y 0. "jumper" enemies attach to the camera and drain
 * drone hit points until they die. At local y -1.3 the enemy is removed and counted as captured if
 * it is a "spy", or as missed otherwise, which costs operator hit points. Dead enemies fall with
 * growing speed and are destroyed at local y 1.3.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EnemyControl : MonoBehaviour
{
    [HideInInspector]
    public GameMechanic gameMechanic;
    [HideInInspector]
    public PlayerControl playerControl;
    
    public string enemyType;

    [SerializeField]
    private int hitPoint = 10;
    [SerializeField]
    private float speed = 1f;
    public int power = 1;
    public int points = 10;

    [HideInInspector]
    public int currentHP;
    [HideInInspector]
    public bool dead;
    public AudioClip deathSound;

    public Image health;

    [HideInInspector]
    public Vector3 startPosition;
    [HideInInspector]
    public Vector3 endPosition;

    /// <summary>
    /// Grows by 1 each frame of the death fall, so the distance covered per frame rises linearly.
    /// </summary>
    private int fallMultiplier = 1;
    private Vector3 fallVec = new Vector3(0f, -0.1f, 1f);
    private Vector3 jumperFallVec = new Vector3(0f, 0f, 0.1f);

    private bool boosted;
    private bool jump;

    [HideInInspector]
    public Animator enemyAnim;
    public bool freezed { get; set; }
    private float freezeTime;

    [HideInInspector]
    public Renderer rend;

    public int HitPoints
    {
        get
        {
            return hitPoint;
        }
    }

    void Start()
    {
        health.fillAmount = 1;
        currentHP = hitPoint;
        gameMechanic = FindObjectOfType<GameMechanic>();
        playerControl = FindObjectOfType<PlayerControl>();

        enemyAnim = GetComponentInChildren<Animator>();

        freezed = false;

        rend = transform.GetChild(0).GetComponent<Renderer>();
        
    }
	
	void Update () {

        if (dead)
        {
            // A jumper that landed on the camera is moved back under the game field first, so its
            // fall no longer follows the camera.
            if(enemyType == "jumper" && jump)
            {
                transform.SetParent(GameObject.FindGameObjectWithTag("GameField").transform);
                if (gameObject.transform.localPosition.y >= 1.3f)
                    Destroy(gameObject);
                gameObject.transform.Translate(jumperFallVec * Time.deltaTime * fallMultiplier);
                fallMultiplier += 1;
            }
            else {
                if (gameObject.transform.localPosition.y >= 1.3f)
                    Destroy(gameObject);
                gameObject.transform.Translate(fallVec * Time.deltaTime * fallMultiplier);
                fallMultiplier += 1;
            }
        }
        else
        {
            if (freezed)
            {
                freezeTime += Time.deltaTime;
                // Here the freeze length comes from ConstantsAndStuff.freezeTime, not from the
                // booster's power.
                if(freezeTime >= ConstantsAndStuff.freezeTime)
                {
                    freezed = false;
                    freezeTime = 0f;
                    enemyAnim.speed = 1f;
                }
                return;
            }

            if (gameMechanic.victory || gameMechanic.lose)
                return;
            
            // boosted makes the doubling happen once. Without it, speed would double on every
            // frame below y 0.
            if (enemyType == "fast" && !boosted)
            {
                if (gameObject.transform.localPosition.y <= 0)
                {
                    speed *= 2;
                    boosted = true;
                }
            }

            if(enemyType == "jumper")
            {
                if(!jump)
                {
                    // After reparenting to the camera, local positions are relative to it, so the
                    // leap aims at the camera's origin.
                    if(gameObject.transform.localPosition.y <= 0)
                    {
                        transform.SetParent(Camera.main.transform);
                        jump = true;
                        return;
                    }
                }
                if(jump)
                {
                    // While it is 2.5 or more in front, the enemy closes on the camera at 60
                    // units/s. Its first two children gather at its origin and the second child
                    // tilts to 90 degrees on X. Between 2 and 2.5 it falls through to the normal
                    // forward move below.
                    if(gameObject.transform.localPosition.z >= 2.5f)
                    {
                        gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, Vector3.zero, Time.deltaTime * 60f);
                        transform.GetChild(1).localPosition = Vector3.MoveTowards(transform.GetChild(1).localPosition, Vector3.zero, Time.deltaTime * 12f);
                        transform.GetChild(0).localPosition = Vector3.MoveTowards(transform.GetChild(0).localPosition, Vector3.zero, Time.deltaTime * 12f);
                        transform.GetChild(1).localRotation = Quaternion.RotateTowards(transform.GetChild(1).localRotation,
                            Quaternion.Euler(90f, transform.GetChild(1).localRotation.eulerAngles.y, transform.GetChild(1).localRotation.eulerAngles.z),
                            Time.deltaTime * 200f);
                    }
                    else if(gameObject.transform.localPosition.z <= 2)
                    {
                        gameObject.transform.localPosition = new Vector3(0, 0, 2);
                        // jumperOnDroid stops a second jumper from starting another damage loop,
                        // and gameMechanic.jumper records which enemy is attached.
                        if (!playerControl.jumperOnDroid)
                        {
                            StartCoroutine(_hitPlayer());
                            playerControl.jumperOnDroid = true;
                            gameMechanic.jumper = this.gameObject;
                        }
                        return;
                    }

                }
            }
            

            if (gameObject.transform.localPosition.y <= -1.3f)
            {
                if (enemyType == "spy")
                {
                    Destroy(gameObject);
                    gameMechanic.enemyStay -= 1;
                    gameMechanic.enemyCaptured += 1;
                }
                else
                {
                    Destroy(gameObject);
                    gameMechanic.enemyStay -= 1;
                    playerControl.operatorHitPoints -= power;
                    gameMechanic.enemyMissed += 1;
                }
            }

            gameObject.transform.Translate(-Vector3.forward * Time.deltaTime * speed);
        }

	}

    public void showImg()
    {
        gameMechanic.showResources(transform);
    }

    /// <summary>
    /// Removes one drone hit point after the first delay, then every 0.5 s while the enemy lives.
    /// For example, alive 3 s after landing, it hits at 1, 1.5, 2, 2.5 and 3 s, five points.
    /// </summary>
    IEnumerator _hitPlayer(float delay = 1f)
    {
        yield return new WaitForSeconds(delay);

        if(!dead)
        {
            playerControl.droneHitPoints--;
            StartCoroutine(_hitPlayer(0.5f));
        }
    }
}
