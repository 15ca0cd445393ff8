/*
 * Shows a modal payment choice by cloning one of three dialog templates under a given canvas: one
 * resource plus diamonds, two resources plus diamonds, or diamonds only. Each show method writes
 * prices, texts and resource icons, instantiates the template, fires its "open" animation trigger
 * and wires buttons by child position. Child 0 is the close button and child 1 holds the payment
 * buttons. A payment button runs the caller's action and then destroys the dialog, while the close
 * button calls destroyPanel, which can also hide the ResourcesPanel. All three methods and
 * destroyPanel share the latest clone through tempGO.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class BuyPanel : MonoBehaviour
{
    /// <summary>
    /// Indexed by the ResType value cast to byte, so its order must follow the enum, and a value
    /// past the array end throws.
    /// </summary>
    [SerializeField] private Sprite[] resourcesSprites;

    [Space(10)]
    [Header("Один ресурс")]
    [SerializeField] private GameObject buyPanelOneResource;
    [SerializeField] private Text oneResourceBtnCreditsText;
    [SerializeField] private Text oneResourceBtnRes1Text;
    [SerializeField] private Image oneResourceBtnRes1Image;
    [SerializeField] private Text oneResourceDiamondsBtnText1;
    [SerializeField] private Text oneResourceMainText;

    [Space(10)]
    [Header("Два ресурса")]
    [SerializeField] private GameObject buyPanelTwoResources;
    [SerializeField] private Text twoResourcesBtnCreditsText;
    [SerializeField] private Text twoResourcesBtnRes1Text;
    [SerializeField] private Text twoResourcesBtnRes2Text;
    [SerializeField] private Image twoResourcesBtnRes1Image;
    [SerializeField] private Image twoResourcesBtnRes2Image;
    [SerializeField] private Text twoResourcesDiamondsBtnText1;
    [SerializeField] private Text twoResourcesMainText;

    [Space(10)]
    [Header("Алмазы")]
    [SerializeField] private GameObject buyPanelDiamonds;
    [SerializeField] private Text diamondsBtnText;
    [SerializeField] private Text diamondsMainText;

    /// <summary>
    /// Holds the most recently instantiated dialog. Every show call overwrites it, and destroyPanel
    /// destroys whatever it holds.
    /// </summary>
    private GameObject tempGO;

    /// <summary>
    /// The template needs an Animator with an "open" trigger and the child layout above, because
    /// children are found by index and each GetComponent result is used directly.
    /// </summary>
    public void showBuyPanelOneResource(Transform parentCanvas,
                                        UnityAction resourcesBtnAction,
                                        UnityAction diamondsBtnAction,
                                        ResType res1Type = ResType.Iron,
                                        int credits = 0,
                                        int resources1 = 0,
                                        int diamonds = 0,
                                        string mainText = "Select a Payment Method",
                                        bool needToHide = true)
    {
        // The labels and icon are written before Instantiate, so where these references lie inside
        // the template, the clone starts with these values.
        oneResourceBtnRes1Image.sprite = resourcesSprites[(byte)res1Type];

        oneResourceBtnCreditsText.text = credits.ToString();
        oneResourceBtnRes1Text.text = resources1.ToString();
        oneResourceDiamondsBtnText1.text = diamonds.ToString();
        oneResourceMainText.text = mainText;

        tempGO = GameObject.Instantiate(buyPanelOneResource, parentCanvas);
        // Resets scale and position after parenting, so the dialog appears at native size on the
        // parent's origin instead of keeping the template's offsets.
        tempGO.transform.localScale = Vector3.one;
        tempGO.transform.localPosition = Vector3.zero;

        tempGO.GetComponent<Animator>().SetTrigger("open");

        // The caller's action is added before the Destroy listener, so it runs first when the
        // button is clicked.
        tempGO.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(resourcesBtnAction);
        tempGO.transform.GetChild(1).GetChild(1).GetComponent<Button>().onClick.AddListener(diamondsBtnAction);

        tempGO.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { Destroy(tempGO); });
        tempGO.transform.GetChild(1).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate { Destroy(tempGO); });

        // Only the close button passes needToHide on. Paying destroys the dialog but never hides
        // the ResourcesPanel.
        tempGO.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { destroyPanel(needToHide); });
    }

    /// <summary>
    /// Follows the same flow as the one-resource version, with a second resource icon and amount.
    /// The defaults show Iron and Uranium.
    /// </summary>
    public void showBuyPanelTwoResources(Transform parentCanvas,
                                         UnityAction resourcesBtnAction,
                                         UnityAction diamondsBtnAction,
                                         ResType res1Type = ResType.Iron,
                                         ResType res2Type = ResType.Uranium,
                                         int credits = 0,
                                         int resources1 = 0,
                                         int resources2 = 0,
                                         int diamonds = 0,
                                         string mainText = "Select a Payment Method",
                                         bool needToHide = true)
    {
        twoResourcesBtnRes1Image.sprite = resourcesSprites[(byte)res1Type];
        twoResourcesBtnRes2Image.sprite = resourcesSprites[(byte)res2Type];

        twoResourcesBtnCreditsText.text = credits.ToString();
        twoResourcesBtnRes1Text.text = resources1.ToString();
        twoResourcesBtnRes2Text.text = resources2.ToString();
        twoResourcesDiamondsBtnText1.text = diamonds.ToString();
        twoResourcesMainText.text = mainText;

        tempGO = GameObject.Instantiate(buyPanelTwoResources, parentCanvas);
        tempGO.transform.localScale = Vector3.one;
        tempGO.transform.localPosition = Vector3.zero;

        tempGO.GetComponent<Animator>().SetTrigger("open");

        tempGO.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(resourcesBtnAction);
        tempGO.transform.GetChild(1).GetChild(1).GetComponent<Button>().onClick.AddListener(diamondsBtnAction);

        tempGO.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { Destroy(tempGO); });
        tempGO.transform.GetChild(1).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate { Destroy(tempGO); });

        tempGO.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { destroyPanel(needToHide); });
    }

    /// <summary>
    /// In this diamonds-only variant, child 1 holds a single payment button and no resource sprite
    /// is used.
    /// </summary>
    public void showBuyPanelDiamonds(Transform parentCanvas,
                                         UnityAction diamondsBtnAction,
                                         int diamonds = 0,
                                         string mainText = "Select a Payment Method",
                                         bool needToHide = true)
    {

        diamondsBtnText.text = diamonds.ToString();
        diamondsMainText.text = mainText;

        tempGO = GameObject.Instantiate(buyPanelDiamonds, parentCanvas);
        tempGO.transform.localScale = Vector3.one;
        tempGO.transform.localPosition = Vector3.zero;

        tempGO.GetComponent<Animator>().SetTrigger("open");

        tempGO.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(diamondsBtnAction);

        tempGO.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { Destroy(tempGO); });

        tempGO.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { destroyPanel(needToHide); });
    }

    /// <summary>
    /// When needToHide is true, a ResourcesPanel must exist in the scene, because the
    /// FindObjectOfType result is used directly.
    /// </summary>
    public void destroyPanel(bool needToHide = true)
    {
        Destroy(tempGO);
        if (needToHide) FindObjectOfType<ResourcesPanel>().hide();
    }
}
