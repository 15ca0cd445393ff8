/*
 * Holds a floor's collected ore in PlayerPrefs under the type name plus OreCollected, capped at
 * CapacityLevel times 100. addOre fills the wagon up to that cap and enables the collect button.
 * collectOre moves the whole load into the type's Ore total, spawns a floating label showing the
 * amount, and notifies Mine through transportOre.
 */
using UnityEngine;
using UnityEngine.UI;

public class MineWagon : MonoBehaviour
{
    [SerializeField]
    private OreType type;

    [SerializeField]
    private Text collectedText;

    [SerializeField]
    private Image mineFillImage;

    public Button collectResource;

    public GameObject collectResPrefab;

    private GameObject tempGO;

    public void updateCollectedText() {
        collectedText.text = PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "OreCollected", 0).ToString();
        // For example, capacity level 2 caps the wagon at 200, so 50 collected fills a quarter of
        // the image.
        mineFillImage.fillAmount = (float)PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "OreCollected", 0) / (PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "CapacityLevel", 0) * 100);
        
        FindObjectOfType<ResourcesPanel>().updateAll();
    }

    public void addOre(int quantity) {
        // Enabled on every call, even when the wagon is already full and nothing gets added.
        if (!collectResource.interactable) {
            collectResource.interactable = true;
        }

        // A full wagon drops new ore; a larger add is cut to the room left.
        if (PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "OreCollected", 0) >= PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "CapacityLevel", 0) * 100) {
            return;
        }

        // For example, a cap of 200 with 198 held and a quantity of 5 adds 2.
        PlayerPrefsUtility.AddEncryptedInt(type.ToString() + "OreCollected", Mathf.Min(quantity, PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "CapacityLevel", 0) * 100 - PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "OreCollected", 0)));
        updateCollectedText();
    }

    public void collectOre() {
        // Places the label at the button's screen position, under the canvas tagged MainCanvas.
        tempGO = Instantiate(
            collectResPrefab,
            RectTransformUtility.WorldToScreenPoint(Camera.main, collectResource.transform.position),
            new Quaternion(),
            GameObject.FindGameObjectWithTag("MainCanvas").transform
        );

        tempGO.GetComponent<CollectedRes>().resImage.sprite = FindObjectOfType<ResourcesPanel>().getCurrentOreSprite();
        // The amount is read before the reset below.
        tempGO.GetComponent<CollectedRes>().resAmount.text = PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "OreCollected", 0).ToString();

        PlayerPrefsUtility.AddEncryptedInt(type.ToString() + "Ore", PlayerPrefsUtility.GetEncryptedInt(type.ToString() + "OreCollected", 0));
        PlayerPrefsUtility.SetEncryptedInt(type.ToString() + "OreCollected", 0);

        collectedText.text = "0";

        FindObjectOfType<ResourcesPanel>().updateAll();

        // Lets Mine's transportOreAct subscribers react to the emptied wagon.
        FindObjectOfType<Mine>().transportOre();

        updateCollectedText();
        // Stays disabled until addOre receives ore again.
        collectResource.interactable = false;
    }
}
