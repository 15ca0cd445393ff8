/*
 * Drives the mine upgrade screen for four upgrades: capacity, miner damage, miner speed and touch
 * power. Each level is an encrypted PlayerPrefs int keyed by the current mine type's name plus a
 * suffix, so every mine type keeps its own levels, capped at five. OnEnable shows the resources
 * bar, fills the localized labels and redraws the stats and level pips. Each upgrade method prices
 * the next level with getCost and opens a two-resource BuyPanel. Its callbacks raise the level
 * only after payment succeeds, then redraw and notify the Mine.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradePanel : MonoBehaviour
{

    [SerializeField] private Text headerName;
    [SerializeField] private Text capacityName;
    [SerializeField] private Text blocksPerHourName;
    [SerializeField] private Text touchPowerName;

    [Space(10)]

    [SerializeField] private GameObject upgradePanel;

    [Space(10)]

    [SerializeField] private Text capacity;
    [SerializeField] private Text blocksPerHour;
    [SerializeField] private Text touchPower;

    [Space(10)]

    [SerializeField] private Image[] capacityLevels;
    [SerializeField] private Image[] minersDamageLevels;
    [SerializeField] private Image[] minersSpeedLevels;
    [SerializeField] private Image[] touchPowerLevels;

    [Space(10)]

    [SerializeField] private Button capacityBtn;
    [SerializeField] private Button minersDamageBtn;
    [SerializeField] private Button minersSpeedBtn;
    [SerializeField] private Button touchPowerBtn;

    [Space(10)]

    [SerializeField] private Sprite levelSprite;
    [SerializeField] private Sprite levelSpriteFill;

    /// <summary>
    /// Found on the first enable and reused afterwards.
    /// </summary>
    private Mine mine;

    private void OnEnable()
    {
        mine = mine ?? FindObjectOfType<Mine>();

        // The resources bar stays visible while this screen is open, and close hides it again.
        mine.resourcesPanel.show();

        headerName.text = Localisation.instance.localDictionary["mine_upgrade_header"];
        capacityName.text = Localisation.instance.localDictionary["mine_capacity"];
        blocksPerHourName.text = Localisation.instance.localDictionary["mine_BPH"];
        touchPowerName.text = Localisation.instance.localDictionary["mine_touchPower"];

        updateStats();

        updateCapacity();
        updateMinersDamage();
        updateMinersSpeed();
        updateTouchPower();
    }

    private void updateStats()
    {
        // Capacity shows the level times 100, so level 3 reads 300.
        capacity.text = ((PlayerPrefsUtility.GetEncryptedInt(mine.currentType.ToString() + "CapacityLevel", 0)) * 100).ToString();
        // Blocks per hour is damage per second times 3600 divided by ore health: 2 DPS against an
        // ore health of 100 gives 72.00.
        blocksPerHour.text = ((PlayerPrefsUtility.GetEncryptedFloat(mine.currentType.ToString() + "MinersDPS", 0) * 3600) / mine.getOreHealth()).ToString("f2");
        touchPower.text = (PlayerPrefsUtility.GetEncryptedInt(mine.currentType.ToString() + "TouchLevel", 0)).ToString();
    }

    private void updateCapacity()
    {
        var level = PlayerPrefsUtility.GetEncryptedInt(mine.currentType.ToString() + "CapacityLevel", 0);

        // All five pips are reset before the first level pips are filled, so a lower level leaves
        // no stale fills. The level stays within 0 to 5 because the button is disabled at 5, which
        // keeps the fill loop inside the pip arrays.
        for (int i = 0; i < 5; i++)
        {
            capacityLevels[i].sprite = levelSprite;
        }

        for (int i = 0; i < level; i++)
        {
            capacityLevels[i].sprite = levelSpriteFill;
        }

        capacityBtn.interactable = level < 5;
    }

    private void updateMinersDamage()
    {
        // Draws the pips the same way as updateCapacity, for the miner damage level.
        var level = PlayerPrefsUtility.GetEncryptedInt(mine.currentType.ToString() + "MinersDamageLevel", 0);

        for (int i = 0; i < 5; i++)
        {
            minersDamageLevels[i].sprite = levelSprite;
        }

        for (int i = 0; i < level; i++)
        {
            minersDamageLevels[i].sprite = levelSpriteFill;
        }

        minersDamageBtn.interactable = level < 5;
    }

    private void updateMinersSpeed()
    {
        var level = PlayerPrefsUtility.GetEncryptedInt(mine.currentType.ToString() + "MinersSpeedLevel", 0);

        for (int i = 0; i < 5; i++)
        {
            minersSpeedLevels[i].sprite = levelSprite;
        }

        for (int i = 0; i < level; i++)
        {
            minersSpeedLevels[i].sprite = levelSpriteFill;
        }

        minersSpeedBtn.interactable = level < 5;
    }

    private void updateTouchPower()
    {
        var level = PlayerPrefsUtility.GetEncryptedInt(mine.currentType.ToString() + "TouchLevel", 0);

        for (int i = 0; i < 5; i++)
        {
            touchPowerLevels[i].sprite = levelSprite;
        }

        for (int i = 0; i < level; i++)
        {
            touchPowerLevels[i].sprite = levelSpriteFill;
        }

        touchPowerBtn.interactable = level < 5;
    }

    /// <summary>
    /// Prices come from getCost: credits are cost times 1000, Iron is cost times 10 and Uranium
    /// equals cost, or diamonds are cost times 1.25, truncated. At level 2 the cost is 3, giving
    /// 3000 credits, 30 Iron and 3 Uranium, or 3 diamonds. At level 0 every price is 0.
    /// </summary>
    public void upgradeCapacity()
    {
        int cost = getCost("CapacityLevel");

        FindObjectOfType<BuyPanel>().showBuyPanelTwoResources(mine.canvas, delegate {
            // The level rises only when the payment call returns true. The BuyPanel destroys its
            // dialog after this callback either way.
            if (mine.resourcesPanel.subResources(cost * 1000, cost * 10, cost, ResType.Iron, ResType.Uranium))
            {
                PlayerPrefsUtility.AddEncryptedInt(mine.currentType.ToString() + "CapacityLevel", 1);

                updateCapacity();
                // The capacity upgrade changes only the saved level and the shown stats, not the
                // Mine.
                updateStats();
            }
        },
        delegate {
            if (mine.resourcesPanel.subDiamonds((int)(cost * 1.25f)))
            {
                PlayerPrefsUtility.AddEncryptedInt(mine.currentType.ToString() + "CapacityLevel", 1);

                updateCapacity();
                updateStats();
            }
        }, 
        ResType.Iron, ResType.Uranium, cost * 1000, cost * 10, cost, (int)(cost * 1.25f),Localisation.instance.localDictionary["mine_upgrade_capacity"]);
    }

    public void upgradeMinersDamage()
    {
        int cost = getCost("MinersDamageLevel");

        FindObjectOfType<BuyPanel>().showBuyPanelTwoResources(mine.canvas, delegate {
            if (mine.resourcesPanel.subResources(cost * 1000, cost * 10, cost, ResType.Iron, ResType.Uranium))
            {
                PlayerPrefsUtility.AddEncryptedInt(mine.currentType.ToString() + "MinersDamageLevel", 1);

                updateMinersDamage();
                // mine.upgradeMiners runs before updateStats, so the shown rate is read after the
                // Mine has handled the new level.
                mine.upgradeMiners();
                updateStats();
            }
        },
        delegate {
            if (mine.resourcesPanel.subDiamonds((int)(cost * 1.25f)))
            {
                PlayerPrefsUtility.AddEncryptedInt(mine.currentType.ToString() + "MinersDamageLevel", 1);

                updateMinersDamage();
                mine.upgradeMiners();
                updateStats();
            }
        }, 
        ResType.Iron, ResType.Uranium, cost * 1000, cost * 10, cost, (int)(cost * 1.25f), Localisation.instance.localDictionary["mine_upgrade_drone_power"]);
    }

    /// <summary>
    /// Miner speed uses the same prices as miner damage, but with its own level key.
    /// </summary>
    public void upgradeMinersSpeed()
    {
        int cost = getCost("MinersSpeedLevel");

        FindObjectOfType<BuyPanel>().showBuyPanelTwoResources(mine.canvas, delegate {
            if (mine.resourcesPanel.subResources(cost * 1000, cost * 10, cost, ResType.Iron, ResType.Uranium))
            {
                PlayerPrefsUtility.AddEncryptedInt(mine.currentType.ToString() + "MinersSpeedLevel", 1);

                updateMinersSpeed();
                mine.upgradeMiners();
                updateStats();
            }
        },
        delegate {
            if (mine.resourcesPanel.subDiamonds((int)(cost * 1.25f)))
            {
                PlayerPrefsUtility.AddEncryptedInt(mine.currentType.ToString() + "MinersSpeedLevel", 1);

                updateMinersSpeed();
                mine.upgradeMiners();
                updateStats();
            }
        }, 
        ResType.Iron, ResType.Uranium, cost * 1000, cost * 10, cost, (int)(cost * 1.25f), Localisation.instance.localDictionary["mine_upgrade_drone_speed"]);
    }

    public void upgradeTouchPower()
    {
        int cost = getCost("TouchLevel");

        FindObjectOfType<BuyPanel>().showBuyPanelTwoResources(mine.canvas, delegate {
            if (mine.resourcesPanel.subResources(cost * 1000, cost * 10, cost, ResType.Iron, ResType.Uranium))
            {
                PlayerPrefsUtility.AddEncryptedInt(mine.currentType.ToString() + "TouchLevel", 1);

                updateTouchPower();
                // The touch upgrade notifies the Mine through upgradeTouchPower instead of
                // upgradeMiners.
                mine.upgradeTouchPower();
                updateStats();
            }
        },
        delegate {
            if (mine.resourcesPanel.subDiamonds((int)(cost * 1.25f)))
            {
                PlayerPrefsUtility.AddEncryptedInt(mine.currentType.ToString() + "TouchLevel", 1);

                updateTouchPower();
                mine.upgradeTouchPower();
                updateStats();
            }
        }, 
        ResType.Iron, ResType.Uranium, cost * 1000, cost * 10, cost, (int)(cost * 1.25f), Localisation.instance.localDictionary["mine_upgrade_touch"]);
    }

    /// <summary>
    /// Sums 1 through the current level: level 4 gives 1+2+3+4 = 10, and level 0 gives 0.
    /// </summary>
    private int getCost(string levelKey)
    {
        int level = PlayerPrefsUtility.GetEncryptedInt(mine.currentType.ToString() + levelKey, 0);
        int cost = 0;

        for (int i = 1; i <= level; i++)
        {
            cost += i;
        }

        return cost;
    }

    /// <summary>
    /// Hides the resources bar that OnEnable showed.
    /// </summary>
    public void close()
    {
        mine.resourcesPanel.hide();
    }
}
