/*
 * Runs a fast enemy that follows the same flow as the other crawlers. The first time its local y
 * drops to 0 it doubles both its movement and animation speed. On reaching the end it damages the
 * player by its power. Start sets the type in code and otherwise caches the same child references
 * as its siblings. Wave scaling is applied in Start before any boost.
 */
using UnityEngine;

public class Enemy_Fast : Enemy
{
    private bool boosted;

    private void Start()
    {
        // This assignment replaces whatever type was set in the inspector.
        type = "fast";

        _gameMechanic = links.gameMechanic;
        enemyAnim = GetComponentInChildren<Animator>();
        _playerControl = links.playerControl;
        _hitBox = GetComponentInChildren<EnemyHitBox>();
        enemyMesh = transform.GetChild(1).gameObject;
        explosionFX = transform.GetChild(2).GetComponent<Animator>();
        explosionFX.gameObject.SetActive(false);
        Freeze = false;

        updateCharacteristics(_gameMechanic.waveCount);
    }

    private void Update()
    {
        if (Escaped)
            return;

        if (dead)
        {
            if (closeDeath == true && explosionStarted == false)
            {
                StartCoroutine(enemyExplode());
                return;
            }
            else if(closeDeath == true && explosionStarted == true)
            {
                return;
            }

            if (gameObject.transform.localPosition.y >= 2.6f)
            {
                gameMechanic.enemyList.Remove(this);
                Destroy(gameObject);
            }

            gameObject.transform.Translate(fallVec * Time.unscaledDeltaTime * fallMultiplier * 1f);
            enemyMesh.transform.Rotate(fallAngles * Time.unscaledDeltaTime * 30f);
            fallMultiplier += 1f;
        }
        else
        {
            if (Freeze)
            {
                freezeTime += Time.deltaTime;
                if (freezeTime >= TimeInFreeze)
                {
                    Freeze = false;
                    freezeTime = 0f;
                    // A boosted enemy goes back to double animation speed after a freeze, not to
                    // 1.
                    enemyAnim.speed = boosted ? 2 : 1;
                }
                return;
            }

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

            if (gameMechanic.victory || gameMechanic.lose) return;

            // The boost happens once and compounds with wave scaling: base speed 1 at wave 3
            // becomes 1.2, then 2.4.
            if (boosted == false)
            {
                if(gameObject.transform.localPosition.y <= 0f)
                {
                    speed *= 2;
                    enemyAnim.speed = 2;
                    boosted = true;
                }
            }

            // At the end, hitBase subtracts power from the player after one second, and the object
            // is destroyed after two.
            if (gameObject.transform.localPosition.y <= endPosition - 0.1f)
            {
                enemyAnim.SetTrigger("escape");
                Escaped = true;
                hitBox.gameObject.SetActive(false);
                StartCoroutine(hitBase(power));
                Destroy(gameObject, 2f);
            }

            gameObject.transform.Translate(-Vector3.forward * Time.deltaTime * speed);
        }
    }
}
