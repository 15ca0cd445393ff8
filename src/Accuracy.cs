using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upgrade bar for accuracy. As in the reload time bar, the fill is inverted, so a lower value
/// shows a fuller bar.
/// </summary>
public class Accuracy : MonoBehaviour
{
    [SerializeField] private Image level;
    [SerializeField] private Image futureLevel;
    [SerializeField] private GameObject button;
    private ShopController shopController;
    [SerializeField] private float max = 30;

    public void updateValue(float current)
    {
        // max divided by current. Example: with max 30, a current of 60 fills 0.5. Values below
        // max go over 1, and Image clamps the fill.
        level.fillAmount = 1 / (current / max);
        futureLevel.fillAmount = level.fillAmount;
    }

    public void updateValue(float current, float future)
    {
        level.fillAmount = 1 / (current / max);
        futureLevel.fillAmount = 1 / (future / max);
    }
    void Start()
    {
        shopController = GameObject.FindObjectOfType<ShopController>();
    }

    /// <summary>
    /// Passes the current level and stat key to the shop, which handles the upgrade for the
    /// selected weapon id.
    /// </summary>
    public void upgrade()
    {
        int level = Weapons.weapons[shopController.id].accuracyLevel;
        shopController.upgrade(level, "accuracy");
    }

    public void switchButton(bool active)
    {
        button.SetActive(active);
    }
}
