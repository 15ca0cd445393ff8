/*
 * Shows a weapon's shoot rate as a filled bar with a next-level preview bar, and passes upgrade
 * clicks tagged "shootRate" to ShopController.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShootRate: MonoBehaviour
{
    [SerializeField]
    private Image level;
    [SerializeField]
    private Image futureLevel;
    [SerializeField]
    private GameObject button;

    private ShopController shopController;

    [SerializeField]
    private float max = 30f;

    public void updateValue(float current)
    {
        level.fillAmount = current / max;
        futureLevel.fillAmount = level.fillAmount;
    }

    /// <summary>
    /// Fills are shares of max: current 15 and future 18 with max 30 give 0.5 and 0.6, and the gap
    /// shows what one upgrade adds.
    /// </summary>
    public void updateValue(float current, float future)
    {
        level.fillAmount = current / max;
        futureLevel.fillAmount = future/max;
    }

    void Start()
    {
        shopController = FindObjectOfType<ShopController>();
    }
	
	public void upgrade()
    {
        // The current shoot rate level sets the upgrade price in ShopController.upgrade.
        int level = Weapons.weapons[shopController.id].shootRateLevel;
        shopController.upgrade(level, "shootRate");
    }

    public void switchButton(bool active)
    {
        button.SetActive(active);
    }

}
