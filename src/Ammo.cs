/*
 * Shows a weapon's ammo stat as a shop bar and forwards its upgrade. Each updateValue sets the
 * fill to value divided by max, so 40 of 100 gives 0.4, and the second image previews the next
 * level. upgrade reads the selected weapon through the ShopController found in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ammo : MonoBehaviour
{
    [SerializeField] private Image level;
    [SerializeField] private Image futureLevel;
    [SerializeField] private GameObject button;
    private ShopController shopController;
    [SerializeField] private float max = 100;

    public void updateValue (float current)
    {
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
        shopController = GameObject.FindObjectOfType<ShopController>();
    }

    public void upgrade()
    {
        // The weapon's current ammo level and the "ammo" key let ShopController tell which stat to
        // raise.
        int level = Weapons.weapons[shopController.id].ammoLevel;
        shopController.upgrade(level, "ammo");
    }

    public void switchButton(bool active)
    {
        button.SetActive(active);
    }
}
