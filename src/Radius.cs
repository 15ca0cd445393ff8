/*
 * Shows a weapon's radius as a filled bar with a second bar previewing the next level, and passes
 * upgrade clicks to ShopController with the current radius level.
 */
using UnityEngine;
using UnityEngine.UI;

public class Radius: MonoBehaviour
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
        // Fill is the share of max, so 15 of 30 gives 0.5; the preview bar copies it, so no
        // next-level gain shows.
        level.fillAmount = current / max;
        futureLevel.fillAmount = level.fillAmount;
    }

    public void updateValue(float current, float future)
    {
       level.fillAmount = current / max;
       futureLevel.fillAmount = future / max;
    }

    void Start()
    {
        shopController = FindObjectOfType<ShopController>();
    }
	
	public void upgrade()
    {
        int level = Weapons.weapons[shopController.id].radiusLevel;
        shopController.upgrade(level, "radius");

    }

    public void switchButton(bool active)
    {
        button.SetActive(active);
    }
}
