/*
 * Shows a weapon's amount stat as a shop bar and forwards its upgrade. Fill is value divided by
 * max, so 15 of 30 gives 0.5, and the second image previews the next level. upgrade uses the
 * ShopController found in Start, so it only works after Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class Amount : MonoBehaviour
{
    [SerializeField] private Image level;
    [SerializeField] private Image futureLevel;
    [SerializeField] private GameObject button;
    private ShopController shopController;
    [SerializeField] private float max = 30;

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
        // Passes the current amount level with the "amount" key so ShopController knows which stat
        // to raise.
        int level = Weapons.weapons[shopController.id].amountLevel;
        shopController.upgrade(level, "amount");
    }

    public void switchButton(bool active)
    {
        button.SetActive(active);
    }
}
