/*
 * Shows a weapon's reload time as a filled bar with a next-level preview bar, and passes upgrade
 * clicks to ShopController with the current reload time level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReloadTime : MonoBehaviour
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
        // Fill is max divided by current, so shorter reloads fill more: with max 30, a reload of
        // 60 gives 0.5.
        level.fillAmount = 1f/(current / max);
        futureLevel.fillAmount = level.fillAmount;
    }

    public void updateValue(float current, float future)
    {
        level.fillAmount = 1f / (current / max);
        futureLevel.fillAmount = 1f / (future / max);
    }

    void Start()
    {
        shopController = FindObjectOfType<ShopController>();
    }

    public void upgrade()
    {
        int level = Weapons.weapons[shopController.id].reloadTimeLevel;
        shopController.upgrade(level, "reloadTime");
    }


    public void switchButton(bool active)
    {
        button.SetActive(active);
    }
}
