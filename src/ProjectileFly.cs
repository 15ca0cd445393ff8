/*
 * Moves a projectile forward at bulletSpeed on every frame, turns it by projectileAngle, and
 * destroys it once its z reaches endVector.z. The damage and radius set by the shooter are written
 * into the ProjectileParams on its first child.
 */
using UnityEngine;

public class ProjectileFly : MonoBehaviour
{
    public int bulletSpeed = 50;
    public int angleMultiplier = 5;
    [HideInInspector] public Vector3 endVector;
    [HideInInspector] public Vector3 startVector;
    [HideInInspector] public Vector3 projectileAngle;

    public AudioClip shootFX; //sound when character shoot with this projectile
    public AudioClip impactFX; //sound when projectile impacts on something

    private ProjectileParams projectileParams;
    void Start()
    {
        projectileParams = transform.GetChild(0).GetComponent<ProjectileParams>();
    }

    void Update()
    {
        // Destroy takes effect at the end of the frame, so the move below still runs on this
        // frame.
        if(gameObject.transform.position.z >= endVector.z)
            Destroy(gameObject);

        gameObject.transform.Translate(Vector3.forward * Time.deltaTime * bulletSpeed);
        gameObject.transform.Rotate(projectileAngle* Time.deltaTime * angleMultiplier);
    }

    public void setDamage(float damage)
    {
        // Callers such as PlayerControl run this right after Instantiate, before Start has cached
        // the reference, so the lookup is repeated here when the field is still null.
        projectileParams = projectileParams ?? transform.GetChild(0).GetComponent<ProjectileParams>();
        projectileParams.damage = damage;
    }

    public void setRadius(float radius)
    {
        projectileParams = projectileParams ??  transform.GetChild(0).GetComponent<ProjectileParams>();
        projectileParams.splashRadius = radius;
    }
}
