/*
 * An Enemy that advances in a repeating crawl-then-jump gait and reacts to the Freeze and Quake
 * flags that boosters set. When dead, it runs its explosion on a close death, or else tumbles away
 * until it is removed from GameMechanic.enemyList and destroyed. When its local y reaches
 * endPosition, it plays an escape, hits the base and is destroyed 2 s later.
 */
using UnityEngine;

public class Enemy_Simple : Enemy {
    private float blendCount;
    private float crawlCountdown = 3f;
    private float jumpCountdown = 1.5f;

    private bool jump;

    // Use this for initialization
    void Start()
    {
        links = FindObjectOfType<LinkLibrary>();
        _gameMechanic = links.gameMechanic;
        _playerControl = links.playerControl;

        _hitBox = GetComponentInChildren<EnemyHitBox>();

        enemyAnim = GetComponentInChildren<Animator>();
        // Child order matters: index 1 is the mesh and index 2 is the explosion animator, which
        // stays hidden until needed.
        enemyMesh = transform.GetChild(1).gameObject;
        explosionFX = transform.GetChild(2).GetComponent<Animator>();
        explosionFX.gameObject.SetActive(false);

        Freeze = false;
        Escaped = false;

        updateCharacteristics(_gameMechanic.waveCount);
    }
	
	// Update is called once per frame
	void Update () {
        if (Escaped)
            return;

        if (dead)
        {
            if (closeDeath && !explosionStarted)
            {
                StartCoroutine(enemyExplode());
            }
            else if (closeDeath && explosionStarted)
                return;
            else
            {
                // The enemy leaves enemyList before it is destroyed, so booster loops over that
                // list no longer reach it. The fall runs on unscaled time, so it ignores the time
                // scale.
                if (gameObject.transform.localPosition.y >= 2.6f)
                {
                    gameMechanic.enemyList.Remove(this);
                    Destroy(gameObject);
                }
                gameObject.transform.Translate(fallVec * Time.unscaledDeltaTime * fallMultiplier);
                enemyMesh.transform.Rotate(fallAngles * Time.unscaledDeltaTime * 30);
                fallMultiplier += 1;
            }
        }
        else
        {
            if(Freeze)
            {
                freezeTime += Time.deltaTime;
                if(freezeTime >= TimeInFreeze)
                {
                    Freeze = false;
                    freezeTime = 0f;
                    enemyAnim.speed = 1f;
                }
                return;
            }

            // Quake moves the enemy along +forward, against its normal direction, at twice its
            // speed until SlideDownTime runs out.
            if (Quake)
            {
                quakeAffectTime += Time.deltaTime;
                if (quakeAffectTime >= SlideDownTime)
                {
                    Quake = false;
                    quakeAffectTime = 0f;
                }

                gameObject.transform.Translate(Vector3.forward * Time.deltaTime * speed * 2);
                return;
            }

            if (gameMechanic.victory || gameMechanic.lose)
                return;

            if(gameMechanic.isTutorial)
            {
                if (gameObject.transform.localPosition.y <= 0f)
                    return;
            }

            // Escaped returns early from every later Update, so hitBase starts only once. The
            // movement below still runs for this frame.
            if (gameObject.transform.localPosition.y <= endPosition)
            {
                enemyAnim.SetTrigger("escape");
                Escaped = true;
                hitBox.gameObject.SetActive(false);
                Destroy(gameObject, 2f);
                StartCoroutine(hitBase(power));
            }

            // Gait cycle: 3 s of crawling, then Blend rises at 2 per second, from 0 to 1 in 0.5 s,
            // before the switch to jumping at speed 3. After 1.5 s it blends back over 0.5 s and
            // crawls at speed 1. One cycle takes about 5.5 s.
            if (!jump)
            {
                crawlCountdown -= Time.deltaTime;
                gameObject.transform.Translate(-Vector3.forward * Time.deltaTime * speed);
                if (crawlCountdown <= 0f)
                {
                    blendCount += Time.deltaTime * 2f;
                    enemyAnim.SetFloat("Blend", blendCount);
                    if (blendCount >= 1f)
                    {
                        jump = true;
                        speed = 3f;
                        crawlCountdown = 3f;
                        blendCount = 1f;
                        enemyAnim.SetFloat("Blend", blendCount);
                    }
                }
            }
            else {
                jumpCountdown -= Time.deltaTime;
                gameObject.transform.Translate(-Vector3.forward * Time.deltaTime * speed);
                if (jumpCountdown <= 0f)
                {
                    blendCount -= Time.deltaTime*2f;
                    enemyAnim.SetFloat("Blend", blendCount);
                    if (blendCount <= 0f)
                    {
                        jump = false;
                        speed = 1f;
                        jumpCountdown = 1.5f;
                        blendCount = 0f;
                        enemyAnim.SetFloat("Blend", blendCount);
                    }
                }
            }
        }
    }

    public override string getType()
    {
        return type;
    }
}
