/*
 * Runs an enemy that crawls down the path and, on reaching the end, counts as captured instead of
 * hurting the player. Start relies on set having supplied links. It caches child 1 as the mesh and
 * child 2 as the explosion animator, and fills the label from the localisation dictionary. Update
 * checks in fixed priority: escaped does nothing, and a dead enemy explodes or falls away. A
 * living one is held by Freeze, pushed back by Quake, or stopped by game over. Otherwise it checks
 * for the end and crawls.
 */
using UnityEngine;
using UnityEngine.UI;

public class Enemy_Capturable : Enemy
{
    public Text captureText;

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
        captureText.text = Localisation.instance.localDictionary["enemy_capture"];

        updateCharacteristics(_gameMechanic.waveCount);
    }

    private void Update()
    {
        if (Escaped)
            return;

        if (dead)
        {
            // A close death starts the explosion once; later frames just wait for the coroutine to
            // destroy the object.
            if(closeDeath == true && explosionStarted == false)
            {
                StartCoroutine(enemyExplode());
                return;
            }
            else if(closeDeath == true && explosionStarted == true)
            {
                return;
            }
            
            // Falling enemies are dropped once they rise to local y 2.6.
            if(gameObject.transform.localPosition.y >= 2.6f)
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
                // Freeze time counts in scaled time; when it runs out, the animator speed goes
                // back to 1.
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
                // Quake drives the enemy along +forward at double speed, the opposite way to its
                // normal crawl.
                gameObject.transform.Translate(Vector3.forward * Time.deltaTime * speed * 2);

                return;
            }

            if (gameMechanic.victory || gameMechanic.lose) return;
            // The end of the path hides the hitbox, counts a capture after one second, and
            // destroys the object after two. Escaped stops every later frame.
            if (gameObject.transform.localPosition.y <= endPosition - 0.1f)
            {
                enemyAnim.SetTrigger("escape");
                Escaped = true;
                hitBox.gameObject.SetActive(false);
                StartCoroutine(capture());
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
