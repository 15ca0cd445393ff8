/*
 * Automatic miner that hits its floor's ore block in a repeating coroutine. Its hit rate and
 * damage are the serialized base values times the type's level keys. levelUp rereads those keys
 * and pushes the combined DPS to the floor. set must supply the block and the floor before Start
 * launches the hitting coroutine.
 */
using System.Collections;
using UnityEngine;

public class MinerController : MonoBehaviour
{
    [SerializeField]
    private GameObject model;

    [SerializeField]
    private OreType type;

    [SerializeField]
    private float hitsPerSecond = 1f;

    [SerializeField]
    private double damagePerHit = .1f;

    private float lvl;

    private float currentHitsPerSecond;

    private double currentDamagePerHit;

    private Mine mine;

    private MineStorey mineStorey;

    private OreBlockController oreBlock;

    private void Start() {
        Instantiate(
            model,
            transform.GetChild(0)
        );

        mine = FindObjectOfType<Mine>();

        // The stored values are kept at one eighth and the getters multiply by eight, so the
        // effective rate equals base times level. For example, a base of 1 hit/s at speed level 3
        // gives 3 hits/s.
        hitsPerSecond /= 8f;
        damagePerHit /= 8f;

        setDamagePerHit();
        setHitsPerSecond();

        StartCoroutine(hitOreBlock());
    }

    private void Update() {
        
    }

    public void set(OreBlockController oreBlockInput, MineStorey mineStoreyInput) {
        oreBlock = oreBlockInput;

        mineStorey = mineStoreyInput;
    }

    private void setLevel() {
        setHitsPerSecond();
        setDamagePerHit();
    }

    private void setHitsPerSecond() {
        // Rate comes from the "MinersSpeedLevel" key and damage from "MinersDamageLevel"; at level
        // 0 both are zero.
        currentHitsPerSecond = hitsPerSecond * PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "MinersSpeedLevel", 0);
    }

    private void setDamagePerHit() {
        currentDamagePerHit = damagePerHit * PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "MinersDamageLevel", 0);
    }

    private float getLvl() {
        return lvl * 8f;
    }

    private float getHitsPerSecond() {
        return currentHitsPerSecond * 8f;
    }

    private float getDamagePerHit() {
        return (float)(currentDamagePerHit * 8f);
    }

    public void levelUp() {
        // Rereads both level keys, then has the floor store the new combined DPS.
        setDamagePerHit();
        setHitsPerSecond();
        mineStorey.updateMinersDPS();
    }

    public float getDPS() {
        // For example, 3 hits/s with a base damage of 0.1 at damage level 2, which is 0.2 per hit,
        // gives 0.6 DPS.
        return getHitsPerSecond() * getDamagePerHit();
    }

    private IEnumerator hitOreBlock() {
        // The wait is the reciprocal of the rate, for example 1/3 s at 3 hits/s; after each hit a
        // new copy of the coroutine starts.
        yield return new WaitForSeconds(1f / getHitsPerSecond());

        // The block applies Mine's multiplier itself.
        oreBlock.hit(getDamagePerHit());

        StartCoroutine(hitOreBlock());
    }
}
