/*
 * Shows tutorial messages in a help panel created from a prefab, stepping through a list set by
 * setHelpText, and blinks the teacher avatar between two sprites. After the last message it tells
 * the Tutorial to unlock its next phase and destroys the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : MonoBehaviour
{
    [SerializeField] private GameObject helpPanelPrefab;
    [SerializeField] private Text tutorialText;
    [SerializeField] private Image teacherAva;
    [SerializeField] private Sprite[] avaSprites;
    private List<string> currentSceneHelp = new List<string>();
    [HideInInspector] public GameObject tapText;
    [HideInInspector] public int index;
    [HideInInspector] public GameObject tempGO;
    [HideInInspector] public Tutorial tutorial;
    void Start()
    {

    }

    private float counter;
    private bool avaChanged;
    void Update()
    {
        // Unscaled time keeps the blink going while timeScale is 0; each branch resets counter, so
        // the sprite alternates every half second, and avaSprites needs at least two entries.
        counter += Time.unscaledDeltaTime;
        if (counter >= 0.5f && avaChanged)
        {
            counter = 0;
            avaChanged = false;
            teacherAva.sprite = avaSprites[0];
        }
        if (counter >= 0.5f && !avaChanged)
        {
            counter = 0;
            avaChanged = true;
            teacherAva.sprite = avaSprites[1];
        }
    }

    public void showHelp(Transform targetCanvas, bool tapOnMessage, bool needToCorrectYPosition = false)
    {
        // The prefab must have child 0 with the message Text at its child 0, the tap hint at its
        // child 1, and a Button on child 0. setHelpText must have run, with index in range.
        tempGO = Instantiate(helpPanelPrefab, targetCanvas);
        tempGO.transform.localScale = Vector3.one;
        if (needToCorrectYPosition)
        {
            // Raises the panel 110 units above the canvas anchor.
            tempGO.GetComponent<RectTransform>().anchoredPosition = Vector3.up * 110;
        } else
        {
            tempGO.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        }
        
        tutorialText = tempGO.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        tapText = tempGO.transform.GetChild(0).GetChild(1).gameObject;
        tapText.GetComponent<Text>().text = Localisation.instance.localDictionary["tap_text"];
        tapText.SetActive(false);

        // Only tap-enabled messages advance on click; otherwise nextHelp has to be called by other
        // code.
        if (tapOnMessage)
        {
            tapText.SetActive(true);
            tempGO.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(nextHelp);
        }
        tutorialText.text = currentSceneHelp[index];
    }

    public void nextHelp()
    {
        index++;
        // Past the last message the panel closes and index resets to 0 for the next list.
        if (index >= currentSceneHelp.Count)
        {
            closeHelpPanel();
            index = 0;
        } else
        {
            tutorialText.text = currentSceneHelp[index];
        }
    }

    public void closeHelpPanel()
    {
        // tutorial must be assigned before the last message is passed.
        tutorial.unlockNextPhase();
        Destroy(tempGO);
    }

    public void setHelpText(List<string> source)
    {
        // The source list is copied, so later changes to it don't affect the messages shown.
        currentSceneHelp.Clear();
        currentSceneHelp.AddRange(source);
    }
}
