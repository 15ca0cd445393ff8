/*
 * Runs an enemy that crawls until its local y reaches 1, then leaps onto the camera. It reparents
 * to the main camera, closes to a fixed spot in front of it and latches on, damaging the drone
 * repeatedly until it dies. While latched, it sets playerControl.jumperOnDroid,
 * gameMechanic.jumper and the tap panel. The death branch releases these and reparents back to the
 * field before falling. Freeze and Quake stop or push back the crawl only while the enemy is
 * alive.
 */
using System.Collections;
using UnityEngine;

public class Enemy_Jumper : Enemy
{
    private bool jump;
    private Vector3 jumperFallVec = new Vector3(0f, 0f, 0.1f);

    private void Start()
    {
        _gameMechanic = links.gameMechanic;
        _playerControl = links.playerControl;
        enemyAnim = GetComponentInChildren<Animator>();
        _hitBox = GetComponentInChildren<EnemyHitBox>();
        enemyMesh = transform.GetChild(1).gameObject;
        explosionFX = transform.GetChild(2).GetComponent<Animator>();
        explosionFX.gameObject.SetActive(false);
        Freeze = false;

        updateCharacteristics(_gameMechanic.waveCount);
    }

    private void Update()
    {
        if (dead)
        {
            if (closeDeath == true && explosionStarted == false)
            {
                StartCoroutine(enemyExplode());
                return;
            }
            else if (closeDeath == true && explosionStarted == true)
            {
                return;
            }
            else if (jump)
            {
                if (playerControl.jumperOnDroid)
                {
                    playerControl.jumperOnDroid = false;
                    gameMechanic.tapPanel.SetActive(false);
                }

                transform.SetParent(GameObject.FindGameObjectWithTag("GameField").transform);

                if (gameObject.transform.localPosition.y >= 2.6f)
                {
                    gameMechanic.enemyList.Remove(this);
                    Destroy(gameObject);
                }
                gameObject.transform.Translate(fallVec * Time.unscaledDeltaTime * fallMultiplier * 1f);
                // It spins at 1 instead of 30, far slower than a normal fall.
                enemyMesh.transform.Rotate(fallAngles * Time.unscaledDeltaTime * 1f);
                fallMultiplier += 1f;
            }
            else
            {
                
                if (gameObject.transform.localPosition.y >= 2.6f)
                {
                    gameMechanic.enemyList.Remove(this);
                    Destroy(gameObject);
                }
                gameObject.transform.Translate(fallVec * Time.unscaledDeltaTime * fallMultiplier * 1f);
                enemyMesh.transform.Rotate(fallAngles * Time.unscaledDeltaTime * 30f);
                fallMultiplier += 1f;
            }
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
                gameObject.transform.Translate(Vector3.forward * Time.deltaTime * speed * 2);

                return;
            }

            if (gameMechanic.victory || gameMechanic.lose) return;




            if (jump == false)
            {
                // The leap starts here. The animator is turned off, the object moves under the
                // camera with its scale reset to one, and the frame ends.
                if (gameObject.transform.localPosition.y <= 1)
                {
                    enemyAnim.enabled = false;
                    enemyAnim.SetBool("droneAttack", true);
                    transform.SetParent(Camera.main.transform);
                    transform.localScale = Vector3.one;
                    jump = true;

                    SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.jumperJump, 0.3f);
                    return;
                }
            }

        
            if (jump == true)
            {
                // Beyond z 2.1 in camera space, the object closes at 60 units per second. The mesh
                // and child 0 are pulled to their own origins, and the mesh tilts to 90° on x.
                // Between 2 and 2.1, neither branch runs and the crawl translate below applies.
                if (gameObject.transform.localPosition.z >= 2.1f)
                {
                    gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, Vector3.zero, Time.deltaTime * 60);
                    enemyMesh.transform.localPosition = Vector3.MoveTowards(enemyMesh.transform.localPosition, Vector3.zero, Time.deltaTime * 12);
                    transform.GetChild(0).localPosition = Vector3.MoveTowards(transform.GetChild(0).localPosition, Vector3.zero, Time.deltaTime * 12);
                    enemyMesh.transform.localRotation = Quaternion.RotateTowards(enemyMesh.transform.localRotation, Quaternion.Euler(90f, enemyMesh.transform.localRotation.eulerAngles.y, enemyMesh.transform.localRotation.eulerAngles.z) , Time.deltaTime * 200);


                }
                else if (gameObject.transform.localPosition.z <= 2f)
                {
                    // The object is snapped to the latch point.
                    gameObject.transform.localPosition = new Vector3(0f, 0f, 2f);

                    // Only one jumper can hold the latch. Any other arriving while the flag is set
                    // waits at the same spot without attacking.
                    if (playerControl.jumperOnDroid == false)
                    {
                        playerControl.droneHealthImage.gameObject.SetActive(true);
                        enemyAnim.enabled = true;
                        enemyAnim.SetTrigger("onDroid");
                        StartCoroutine(_hitPlayer());
                        playerControl.jumperOnDroid = true;
                        gameMechanic.jumper = gameObject;
                        gameMechanic.tapPanel.SetActive(true);
                    }
                    return;
                }
            }

            gameObject.transform.Translate(-Vector3.forward * Time.deltaTime * speed);
        }
    }


    /// <summary>
    /// The first hit comes after one second. Each hit costs the drone 1 point and flashes the
    /// static effect for 0.1 s. The coroutine then restarts itself with a 0.5 s delay, so later
    /// hits come about every 0.6 s. The chain ends once dead is set.
    /// </summary>
    private IEnumerator _hitPlayer(float delay = 1f)
    {
        yield return new WaitForSeconds(delay);
        if(dead == false)
        {
            playerControl.droneHitPoints -= 1;
            playerControl.updateHealthStatus();
            SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.droidHit, 0.1f);
            playerControl.staticHit.SetActive(true);
            playerControl.camAnim.SetTrigger("hitted");
            yield return new WaitForSeconds(0.1f);
            playerControl.staticHit.SetActive(false);

            StartCoroutine(_hitPlayer(0.5f));
        }
    }

    public override string getType()
    {
        return type;
    }
}
