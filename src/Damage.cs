/*
 * Shows a weapon's damage stat as a shop bar and forwards its upgrade. Fill is value divided by
 * max, so 5 of 20 gives 0.25, and the second image previews the level after upgrading. upgrade
 * needs the ShopController that Start looks up, so it only works after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Damage : MonoBehaviour
{
    [SerializeField] private Image level;
    [SerializeField] private Image futureLevel;
    [SerializeField] private GameObject button;
    private ShopController shopController;
    [SerializeField] private float max = 20;

    public void updateValue(float current)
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
        // Sends the current damage level with the "damage" key so ShopController raises the right
        // stat.
        int level = Weapons.weapons[shopController.id].damageLevel;
        shopController.upgrade(level, "damage");
    }

    public void switchButton(bool active)
    {
        button.SetActive(active);
    }
}
