/*
 * Keeps the open panels as a stack. Opening a panel pushes it, activates it and usually adds a new
 * copy of closePanel as its first child, drawn behind its other children. closeLastPanel pops the
 * newest panel, deactivates it and can destroy that first child. openPanelsCount mirrors the stack
 * size, and the navigators read it to ignore clicks while panels are open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelManager : MonoBehaviour 
{
	/// <summary>
	/// In opening order; the last entry is the one closeLastPanel acts on.
	/// </summary>
	private List<GameObject> panelsList = new List<GameObject>();
	public GameObject closePanel;
	public byte openPanelsCount = 0;
	private GameObject tempGO;

	public void openPanel(GameObject panel, UnityEngine.Events.UnityAction action = null, bool isTutorial = false)
	{
		// Opening a panel that is already open does nothing and leaves the count unchanged.
		if (panelsList.Contains(panel))
		{
			return;
		}
		panelsList.Add (panel);
		panel.SetActive (true);
		tempGO = Instantiate (closePanel);
		if (!isTutorial)
		{
			// In tutorial mode the overlay gets no listeners, so clicking it closes nothing.
			tempGO.GetComponent<Button> ().onClick.AddListener (delegate
			{
				closeLastPanel (true);
			});
		}
		if (action != null && !isTutorial)
		{
			// The optional action is added after the close listener.
			tempGO.GetComponent<Button> ().onClick.AddListener (action);
		}
		tempGO.transform.SetParent (panel.transform);
		tempGO.transform.localPosition = Vector3.zero;
		tempGO.transform.SetSiblingIndex (0);
		openPanelsCount++;
	}

	/// <summary>
	/// With withoutOverlay true no overlay is added. Such panels must be closed with
	/// closeLastPanel(false).
	/// </summary>
	public void openPanel(GameObject panel, bool withoutOverlay)
	{
		if (panelsList.Contains(panel))
		{
			return;
		}
		openPanelsCount++;
		panelsList.Add (panel);
		panel.SetActive (true);
		if (!withoutOverlay)
		{
			tempGO = Instantiate (this.closePanel);
			tempGO.transform.SetParent (panel.transform);
			tempGO.transform.localPosition = Vector3.zero;
			tempGO.transform.SetSiblingIndex (0);
		}
	}

	public void closeLastPanel(bool closePanel = true)
	{
		// Requires at least one open panel.
		if (closePanel)
		{
			DestroyImmediate (panelsList [panelsList.Count - 1].transform.GetChild (0).gameObject);
		}
		panelsList [panelsList.Count - 1].SetActive (false);
		panelsList.RemoveAt (panelsList.Count - 1);
		openPanelsCount--;
	}
}
