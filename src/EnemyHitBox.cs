/*
 * Takes collisions on an Enemy's hit box and turns them into damage on the parent Enemy, doing the
 * kill bookkeeping when health runs out.
 */
using UnityEngine;

public class EnemyHitBox : MonoBehaviour
{
    [HideInInspector]
    public GameMechanic gameMechanic;

    private Enemy enemy;
    [SerializeField]
    private ParticleSystem hitFX;

    private float oneThirdHealth;

	// Use this for initialization
	void Start () {
        enemy = GetComponentInParent<Enemy>();
        gameMechanic = enemy.gameMechanic;

        enemy.HealthImage.fillAmount = 1f;
        enemy.currentHealth = enemy.Health;
        oneThirdHealth = (enemy.Health / 3f) + 0.1f;
    }

    void Update()
    {

    }

    void OnCollisionEnter(Collision other)
    {
        // Ramming the player costs the drone a third of the enemy's Health and deals the enemy its
        // full Health, which kills it.
        if (other.gameObject.tag == "Player")
        {
            enemy.playerControl.droneHitPoints -= enemy.Health / 3f;
            enemy.playerControl.droneHealthImage.gameObject.SetActive(true);
            getHit(enemy.Health);
            enemy.playerControl.updateHealthStatus();

            StartCoroutine(enemy.playerControl.restoreDroneHealth(1));
        }

        if (other.gameObject.tag == "Projectile")
        {
            getHit(other.gameObject.GetComponent<ProjectileParams>().damage);
            Destroy(other.gameObject);
        }
    }

    public void getHit(float amount, string trigger = "hit")
    {
        // An enemy already at zero health is not counted or rewarded a second time.
        if (enemy.currentHealth <= 0f)
            return;

        enemy.currentHealth -= amount;
        hitFX.Emit(10);

        enemy.EnemyAnim.SetTrigger(trigger);

        // On death, the reward and counters are applied and only this hit box object is destroyed.
        // Otherwise the bar shows the remaining share, so 6 of 10 gives 0.6.
        if (enemy.currentHealth <= 0)
        {
            enemy.HealthImage.fillAmount = 0;
            enemy.setDeath();
            enemy.showImg();
            gameMechanic.credits += enemy.Reward;
            gameMechanic.enemyStay -= 1;
            gameMechanic.enemyKilled += 1;
            Destroy(gameObject);
        }
        else enemy.HealthImage.fillAmount = enemy.currentHealth / enemy.Health;
    }
}
