/*
 * Holds one floor. set builds its ore block and two miners and at once credits the mining done
 * while the player was away. That credit is the seconds since the last saved visit times the
 * stored miner DPS, plus the partial damage saved on the current block, with extra damage for any
 * part of the absence a doubling window covered. saveParams runs when focus is lost or when the
 * player leaves for the base, and it writes the visit time and block state that the next
 * calculation reads.
 */
using System;
using System.Globalization;
using UnityEngine;

public class MineStorey : MonoBehaviour
{
    [SerializeField]
    private Transform oreBlockContainer;

    [SerializeField]
    private Transform leftMinerContainer;

    [SerializeField]
    private Transform rightMinerContainer;

    private MinerController leftMiner;

    private MinerController rightMiner;

    private OreBlockController oreBlock;

    private OreType type;

    private float damage;

    private Mine mine;

    public Animator outDoorsAC;

    /// <summary>
    /// Seconds of the doubling window that were still left when the player last left the mine.
    /// </summary>
    private int leftMultiplierSeconds;

    void Start() {
    }
    
    void Update() {
    }

    public void set(GameObject oreBlockInput, GameObject leftMinerInput, GameObject rightMinerInput, OreType typeInput, ref OreBlockController oreBlock) {
        // Instantiate places each object under its container, so it moves with the floor.
        this.oreBlock = Instantiate(oreBlockInput, oreBlockContainer).GetComponent<OreBlockController>();

        this.leftMiner = Instantiate(leftMinerInput, leftMinerContainer).GetComponent<MinerController>();
        this.rightMiner = Instantiate(rightMinerInput, rightMinerContainer).GetComponent<MinerController>();

        // Writes the new block into the caller's array through the ref parameter.
        oreBlock = this.oreBlock;

        // The miners receive the block before their Start runs, and Start is where they begin
        // hitting it.
        leftMiner.set(oreBlock, this);
        rightMiner.set(oreBlock, this);

        type = typeInput;

        // Found before calculateDamage, which needs multiplierTime.
        mine = FindObjectOfType<Mine>();

        calculateDamage();
    }

    public void updateMinersDPS() {
        // Stores the sum of both miners' DPS for calculateDamage. upgradeMiners levels the left
        // miner first, so its write still holds the old right-miner DPS until the right miner's
        // call writes the final sum.
        PlayerPrefsUtility.SetEncryptedFloat(type.ToString() + "MinersDPS", leftMiner.getDPS() + rightMiner.getDPS());
    }

    private void calculateDamage() {
        var dt = DateTime.UtcNow - DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(RegistryManager.LastMineVisit, string.Empty), CultureInfo.InvariantCulture);
        int seconds = (int)dt.TotalSeconds;
        
        float DPS = PlayerPrefsUtility.GetEncryptedFloat(type.ToString() + "MinersDPS", 0);

        // For example, 300 s away at 0.6 DPS gives 180 damage before the carried partial damage is
        // added.
        damage = seconds * DPS;

        damage += PlayerPrefsUtility.GetEncryptedFloat(type.ToString() + "Health", 0);

        if (PlayerPrefsUtility.GetEncryptedString("StartMultiplier", string.Empty) == string.Empty) {
            oreBlock.set(damage, GetComponent<MineWagon>());
        } else {
            var startToLastVisit = DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(RegistryManager.LastMineVisit, string.Empty), CultureInfo.InvariantCulture) - DateTime.Parse(PlayerPrefsUtility.GetEncryptedString("StartMultiplier", string.Empty), CultureInfo.InvariantCulture);
            int secondsStartToLastVisit = (int)startToLastVisit.TotalSeconds;

            // Window time left when the player left. For example, a 180 s window that started 30 s
            // before the last visit leaves 150.
            leftMultiplierSeconds = mine.multiplierTime - secondsStartToLastVisit;

            // The window had ended before the player left, so there is no bonus.
            if (leftMultiplierSeconds <= 0) {
                oreBlock.set(damage, GetComponent<MineWagon>());
            } else if (leftMultiplierSeconds >= seconds) {  
                oreBlock.set(damage + seconds * DPS, GetComponent<MineWagon>());
                oreBlock.setMultiplier(true);
            } else {
                // Partial window: doubles the covered seconds, e.g. 100 damage over 200 s with 50 s
                // left gives 125.
                damage += DPS * leftMultiplierSeconds;
                oreBlock.set(damage, GetComponent<MineWagon>());
            }
        }
    }

    private void OnApplicationFocus(bool focusStatus) {
        // Saving on focus loss records the visit time even when the app is backgrounded.
        if (!focusStatus) {
            saveParams();
        }
    }

    public void saveParams() {
        // The invariant culture matches the DateTime.Parse calls in calculateDamage.
        PlayerPrefsUtility.SetEncryptedString(RegistryManager.LastMineVisit, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
        
        oreBlock.saveParams();
    }

    public int getOreHealth() {
        return oreBlock.getOreHealth();
    }

    public void upgradeMiners() {
        leftMiner.levelUp();
        rightMiner.levelUp();
    }

    public void upgradeTouchPower() {
        oreBlock.upgradeTouchPower();
    }
}
