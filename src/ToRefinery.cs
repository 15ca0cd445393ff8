/*
 * Clicking this object's collider, when no PanelManager panel is open, sets the camera animator's
 * "onRefinery" trigger and loads "Refinery" 0.9 s later through LoadManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ToRefinery : MonoBehaviour 
{
	private PanelManager panelManager;
	public Image noise;
	private RectTransform noiseRect;
	
	// Use this for initialization
	void Start () 
	{
		panelManager = FindObjectOfType<PanelManager> ();
		noiseRect = noise.GetComponent<RectTransform> ();
	}

	private void OnMouseOver()
	{
		if (Input.GetMouseButtonUp(0))
		{
			// A click is dropped while any panel is open.
			if (panelManager.openPanelsCount > 0)
			{
				return;
			}
			StartCoroutine(_transfer("onRefinery", "Refinery"));	
		}
	}

	private IEnumerator _transfer(string triggerName, string sceneName)
	{
		// Camera.main must carry an Animator.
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
