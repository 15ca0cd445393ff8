/*
 * Carries a projectile's damage and splash radius and reacts to collisions. A "rocket" that hits
 * an Enemy or Boss spawns an explosion under GameField, plays the parent ProjectileFly's impact
 * clip, triggers the camera's explosion animation, and damages each Enemy-tagged collider within
 * splashRadius. A "bullet" only plays the impact clip on an Enemy.
 */
using UnityEngine;

public class ProjectileParams : MonoBehaviour
{
    public string projectileType;
    private Collider[] hits;

    public float splashRadius;
    public float damage = 1f;
    public byte damageType = 1;

    private ProjectileFly projectileFly;

    private Transform smoke;
    public GameObject explPrefab;
    void Start()
    {
        // Looked up on a parent because ProjectileFly sits one level above, where it reaches this
        // object as child 0.
        projectileFly = gameObject.GetComponentInParent<ProjectileFly>();
        
        if (projectileType == "rocket")
            smoke = transform.GetChild(0);
    }

    void Update()
    {

    }

    void OnCollisionEnter(Collision other)
    {
        if(projectileType == "rocket")
        {
            if (other.gameObject.tag == "Enemy" || other.gameObject.tag == "Boss")
            {
                Instantiate(explPrefab, transform.position, transform.rotation, GameObject.FindGameObjectWithTag("GameField").transform);
                AudioSource.PlayClipAtPoint(projectileFly.impactFX, Camera.main.transform.position);
                Camera.main.GetComponent<Animator>().SetTrigger("explosion");
                // The loop only damages Enemy tags, so a Boss that set off the explosion takes no
                // damage from this splash.
                hits = Physics.OverlapSphere(gameObject.transform.position, splashRadius);
                foreach (Collider hit in hits)
                {
                    if(hit.gameObject.tag == "Enemy")
                        hit.gameObject.GetComponent<EnemyHitBox>().getHit(damage, "hit");
                }
            }
        }

        if (projectileType == "bullet")
        {
            if (other.gameObject.tag == "Enemy")
                AudioSource.PlayClipAtPoint(projectileFly.impactFX, Camera.main.transform.position);
        }
    }
}
