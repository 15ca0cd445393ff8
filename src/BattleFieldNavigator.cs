/*
 * Clicking this object's collider sets the camera animator's "onMission" trigger and loads
 * "LevelChoser" 0.9 s later, unless a PanelManager panel is open. On start, outside the tutorial,
 * it opens the lottery panel without an overlay when the stored lottery time falls on an earlier
 * UTC day.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BattleFieldNavigator : MonoBehaviour 
{
	[SerializeField]
	private GameObject lotteryPanel;
	private PanelManager panelManager;
	public Image noise;
	private RectTransform noiseRect;
	[HideInInspector]
	public bool isTutorial;
	
	// Use this for initialization
	void Start ()
	{
		panelManager = FindObjectOfType<PanelManager> ();
		noiseRect = noise.GetComponent<RectTransform> ();
		// Lottery.wasOpened stores the time with the invariant culture, and it is read back the
		// same way. Today's date at midnight is later than any time from a previous day, but not
		// than a time earlier today.
		if (System.DateTime.UtcNow.Date > System.DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(RegistryManager.LotteryDate, string.Empty), System.Globalization.CultureInfo.InvariantCulture) && !isTutorial)
		{
			panelManager.openPanel (lotteryPanel, false);
		}
	}

	private void OnMouseOver()
	{
		if (Input.GetMouseButtonUp(0))
		{
			// Clicks are ignored while any panel is open.
			if (panelManager.openPanelsCount > 0)
			{
				return;
			}
			StartCoroutine(_transfer("onMission", "LevelChoser"));	
		}
	}

	private IEnumerator _transfer(string triggerName, string sceneName)
	{
		Camera.main.GetComponent<Animator>().SetTrigger (triggerName);
		yield return new WaitForSeconds(0.9f);
		LoadManager.instance.loadScene (sceneName);
	}

	private IEnumerator _noise()
	{
		noiseRect.anchoredPosition = new Vector2(0, UnityEngine.Random.Range(-300, 300));
		yield return new WaitForSeconds (0f);
		StartCoroutine (_noise ());
	}
}
