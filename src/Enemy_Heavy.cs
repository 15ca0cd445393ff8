/*
 * Runs a heavy enemy that crawls the path and damages the player by its power at the end. It is
 * frozen or pushed back by status effects like its siblings. Unlike them, its dead branch never
 * checks closeDeath, so a dying heavy enemy always falls away instead of exploding.
 */
using UnityEngine;

public class Enemy_Heavy : Enemy
{
    private void Start()
    {
        _gameMechanic = links.gameMechanic;
        enemyAnim = GetComponentInChildren<Animator>();
        _playerControl = links.playerControl;
        _hitBox = GetComponentInChildren<EnemyHitBox>();
        enemyMesh = transform.GetChild(1).gameObject;
        explosionFX = transform.GetChild(2).GetComponent<Animator>();
        explosionFX.gameObject.SetActive(false);
        Freeze = false;
        // Escaped is cleared explicitly here, unlike in the sibling classes.
        Escaped = false;

        updateCharacteristics(_gameMechanic.waveCount);
    }

    private void Update()
    {
        if (Escaped)
            return;

        if (dead)
        {
            // Even a death near the end takes this falling path.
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
                    enemyAnim.speed = 1;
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
                // Quake pushes along +forward at twice the crawl speed.
                gameObject.transform.Translate(Vector3.forward * Time.deltaTime * speed * 2);

                return;
            }

            if (gameMechanic.victory || gameMechanic.lose) return;
            // Past the end, it stops, hides its hitbox, damages the player after one second, and
            // is removed after two.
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

    public override string getType()
    {
        return type;
    }
}
