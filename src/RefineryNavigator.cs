/*
 * Switches between refinery panels, each holding a RefineryOreToRes, keeping one panel active and
 * currentIndex pointing at it. nextResource steps forward with wraparound, plays the rotation and
 * swap animations, and locks the swap button until the animation coroutine opens it again.
 * showPanel jumps straight to an index and does nothing during the tutorial.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RefineryNavigator : MonoBehaviour
{
    public GameObject[] panels;
    private RefineryOreToRes[] refineries;
    public Animator[] swapResAnim;
    public Animator rotateRefinery;
    public Button swapRes;
    public int currentIndex;

    public AudioClip swapSound;
    public bool isTutorial { get; set; }

    public float _delay = 0.1f;
    void Start()
    {
        // All panels are hidden and then the first is shown, so panels must hold at least one
        // element; each panel's RefineryOreToRes is looked up once here and kept in the same
        // order.
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].SetActive(false);
        }
        panels[0].SetActive(true);
        refineries = new RefineryOreToRes[panels.Length];
        for (int i = 0; i < panels.Length; i++)
        {
            refineries[i] = panels[i].GetComponent<RefineryOreToRes>();
        }
    }

    void Update()
    {

    }
    public void showPanel(int index)
    {
        if (isTutorial)
        {
            return;
        }
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].SetActive(false);
        }
        panels[index].SetActive(true);
        currentIndex = index;
        StartCoroutine(swapAnim(0.01f));
    }
    public void toBase()
    {
        LoadManager.instance.loadScene("Base");
    }

    /// <summary>
    /// Waits delay, then fires "refine" on the new panel's swap animator only when toProcess is
    /// set, and one second later makes swapRes usable again.
    /// </summary>
    private IEnumerator swapAnim(float delay, bool toProcess = false)
    {
        yield return new WaitForSeconds(delay);
        if (toProcess)
        {
            swapResAnim[currentIndex].SetTrigger("refine");
        }
        yield return new WaitForSeconds(1f);
        swapRes.interactable = true;
    }

    private IEnumerator rotateDelay(int index)
    {
        yield return new WaitForSeconds(0.1f);
        // Leaving panel 0 plays "rotate"; leaving any other panel plays "rotateback".
        rotateRefinery.SetTrigger(index == 0 ? "rotate" : "rotateback");
    }

    public void nextResource()
    {
        SoundFXPlayer.instance.playSound(swapSound, 0.4f);
        if (refineries[currentIndex].inProcess)
        {
            StartCoroutine(rotateDelay(currentIndex));
            _delay = 0.1f;
        }
        else
        {
            StartCoroutine(rotateDelay(currentIndex));
            _delay = 0.1f;
        }

        // Wraps past the last panel: with three panels, index 2 goes back to 0.
        currentIndex++;
        if (currentIndex > panels.Length - 1)
        {
            currentIndex = 0;
        }
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].SetActive(false);
        }
        panels[currentIndex].SetActive(true);
        // The button stays disabled until swapAnim ends, about _delay plus one second later, so
        // fast taps can't start overlapping swaps.
        swapRes.interactable = false;
        if (refineries[currentIndex].inProcess)
        {
            StartCoroutine(swapAnim(_delay, true));
        } else
        {
            StartCoroutine(swapAnim(_delay));
        }
    }
}
