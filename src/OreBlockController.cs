/*
 * Ore block of one floor. It tracks what is left of the serialized health as a fraction from 1
 * down to 0. Taps and clicks on the floor the camera shows, and miner hits, all go through hit,
 * which scales damage by Mine's multiplier. When the block breaks, hit adds one ore to the wagon
 * and starts a fresh block. set turns damage gathered offline into whole ores plus a partly mined
 * block, and saveParams writes that partial damage back for the next visit.
 */
using UnityEngine;
using UnityEngine.UI;

public class OreBlockController : MonoBehaviour
{
    [SerializeField]
    private OreType type;

    [SerializeField]
    private int health;

    [SerializeField]
    private Image progressBar;

    [SerializeField]
    private Text healthText;

    private Mine mine;

    private MineWagon mineWagon;

    /// <summary>
    /// Fraction of the block left: 1 means untouched, and 0 or below means broken.
    /// </summary>
    private float currentHealth = 1f;

    /// <summary>
    /// Takes the TouchLevel value, so at level 0 a tap deals no damage.
    /// </summary>
    private float clickDamage = 1f;

    private int multiplier = 1;

    void Start() {
        mine = FindObjectOfType<Mine>();

        // Read in Start; upgradeTouchPower reads it again after an upgrade.
        clickDamage = PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "TouchLevel", 0);
    }

    void Update() {
        if (Input.touchCount > 0) {
            // Only the block on the floor the camera shows reacts to input.
            if (type == mine.currentType) {
                foreach (var touch in Input.touches) {
                    // Both the start and the end of a touch hit the block, so one tap deals
                    // clickDamage twice; the mouse branch likewise hits on press and on release.
                    if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Ended) {
                        hit(clickDamage);
                    }
                }
            }
        } else if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) {
            if (type == mine.currentType) {
                hit(clickDamage);
            }
        }
    }

    public void set(float damage, MineWagon mineWagon) {
        this.mineWagon = mineWagon;
        
        // Whole ores in the offline damage, capped by the room left in the wagon; (int)damage /
        // health is an integer division.
        PlayerPrefsUtility.AddEncryptedInt(type.ToString() + "OreCollected", Mathf.Min(PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "CapacityLevel", 0) * 100 - PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "OreCollected", 0),
                                                                                (int)damage / health));

        // The remainder becomes the block's progress. For example, health 10 and damage 25 give 2
        // ores and a currentHealth of 0.5.
        currentHealth = (health - damage % health) / health;

        updateHealth();

        mineWagon.updateCollectedText();
    }

    public void upgradeTouchPower() {
        clickDamage = PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "TouchLevel", 0);
    }

    public void setMultiplier(bool value) {
        multiplier = value ? 2 : 1;
    }

    public void hit(float damage) {
        // Doubling comes from Mine.multiplier, so it applies to taps and miners alike.
        damage *= mine.multiplier;

        // Damage is taken as a fraction of health: 2 damage on a 10-health block removes 0.2.
        currentHealth -= damage / health;

        // Any damage beyond zero is dropped, because the next block starts at full health.
        if (currentHealth <= 0) {
            SoundFXPlayer.instance.playSound(SoundFXPlayer.instance.mineCollectResource, .1f);
            mine.brokeOreBlock();
            mineWagon.addOre(1);
            currentHealth = 1f;
        }

        updateHealth();
    }

    private void updateHealth() {
        // The bar shows mined progress, so 0.25 health left displays 75%.
        progressBar.fillAmount = 1 - currentHealth;
        healthText.text = ((int)(progressBar.fillAmount * 100)).ToString() + "%";
    }

    public void saveParams() {
        // Saves the damage already dealt to this block, for example 5 for health 10 at 0.5;
        // calculateDamage adds it back on the next load.
        PlayerPrefsUtility.SetEncryptedFloat(type.ToString() + "Health", health - health * currentHealth);
    }

    public int getOreHealth() {
        return health;
    }
}
