/*
 * Builds a reward popup on the canvas tagged MainCanvas, one item per reward showing its amount
 * and icon. The first tap optionally stores the rewards and starts a count-up in which Update
 * moves each item's number from the popup text onto ResourcesPanel; the second tap runs the
 * caller's close action and destroys the popup. createRewardPanel must run first, since it creates
 * the panel, the amount texts and the button that leads to getRewardAndClose, whose arrays Update
 * and decreaseNum then share.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RewardPopUp : MonoBehaviour
{
	/// <summary>
	/// Indexed by RewardItemTypes, whose member order matches this tooltip.
	/// </summary>
	[Tooltip("0 - credits, 1 - iron , 2 - uranium, 3 - diamonds")]
	[SerializeField]
	private Sprite[] rewardSprites;

	[SerializeField]
	private GameObject rewardItemPrefab;

	private RectTransform rewardPanel;

	[SerializeField]
	private GameObject panelPrefab;
    
	private GameObject tempGO;

	private GameObject panelCopy;

	private Canvas mainCanvas;

	/// <summary>
	/// Set by the first tap; while it is true and the panel exists, Update counts the popup's
	/// numbers down.
	/// </summary>
	private bool countBegan;
	#region Localisation

	[Header("Localisation")]
	[Space(10)]
	public Text YourRewardText;
	public Text TapToCollectText;
	#endregion

	#region ContcreteReward
	private List<Text> amountTexts = new List<Text>();

	/// <summary>
	/// Per item, the number currently shown on ResourcesPanel; amountAfterReward holds the stored
	/// total plus the reward, written exactly when counting ends.
	/// </summary>
	private float[] shownAmount;

	private float[] amountAfterReward;

	private RewardItemTypes[] rewardTypes;

	public enum RewardItemTypes
	{
		Credits,
		Iron,
		Uranium,
		Diamonds
	}

	private ResourcesPanel resources;
	#endregion

	// Use this for initialization
	private void Start()
	{
		// Keeps this object across scene loads.
		DontDestroyOnLoad(this);
	}
    
	// Update is called once per frame
	private void Update()
	{
		// panelCopy reads as null once the closing tap destroys the panel, which also stops the
		// count.
		if(panelCopy != null && countBegan)
		{
			for(byte i = 0; i < amountTexts.Count; i++)
			{
				decreaseNum(amountTexts[i], i);

				// Counting stops only once every item's text is at or below zero.
				if(amountTexts.TrueForAll(isTextZero))
					countBegan = false;
			}
		}
	}

	public void createRewardPanel(RewardItemTypes[] itemTypes, int[] amounts, bool needToAddInRegManager, UnityEngine.Events.UnityAction actionOnClose)
	{
		// Drops texts from an earlier popup so Update counts only this one's items.
		amountTexts.Clear();
		mainCanvas = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<Canvas>();

		panelCopy = Instantiate(panelPrefab, mainCanvas.transform);
		panelCopy.transform.localScale = Vector3.one;

		rewardPanel = panelCopy.transform.GetChild(0).GetComponent<RectTransform>();

		// First tap collects the reward; getRewardAndClose then rewires the button for closing.
		panelCopy.AddComponent<Button>().onClick.AddListener(() => getRewardAndClose(itemTypes, amounts, needToAddInRegManager, actionOnClose));

		for(byte p = 0; p < itemTypes.Length; p++)
		{
			tempGO = Instantiate(rewardItemPrefab, rewardPanel);
			tempGO.transform.localScale = Vector3.one;
			// The item prefab's first child is the amount text and its second the icon.
			tempGO.transform.GetChild(0).GetComponent<Text>().text = amounts[p].ToString();
			amountTexts.Add(tempGO.transform.GetChild(0).GetComponent<Text>());
			tempGO.transform.GetChild(1).GetComponent<Image>().sprite = rewardSprites[(int)itemTypes[p]];
		}
        
		YourRewardText = panelCopy.transform.GetChild(1).GetComponent<Text>();
		TapToCollectText = panelCopy.transform.GetChild(2).GetComponent<Text>();
		TapToCollectText.text = Localisation.instance.localDictionary["reward_panel_message"];
		YourRewardText.text = Localisation.instance.localDictionary["reward_panel"];
        
		resources = FindObjectOfType<ResourcesPanel>();
		// Slides the resources panel into view so the count-up is visible.
		resources.show();
	}

	public void getRewardAndClose(RewardItemTypes[] itemTypes, int[] amounts, bool needToAddInRegManager, UnityEngine.Events.UnityAction actionOnClose)
	{
		countBegan = true;
        
		shownAmount = new float[amounts.Length];
		amountAfterReward = new float[shownAmount.Length];

		rewardTypes = itemTypes;

		for(byte p = 0; p < shownAmount.Length; p++)
		{
			// Read before getRewardItem adds the reward, so this is the pre-reward balance: 200
			// stored and a reward of 50 give 200 here and 250 as the final total.
			shownAmount[p] = PlayerPrefsUtility.GetEncryptedInt(itemTypes[p].ToString());

			amountAfterReward[p] = shownAmount[p] + amounts[p];
		}

		// When false nothing is stored, but the count-up still runs.
		if(needToAddInRegManager)
		{
			for(byte t = 0; t < itemTypes.Length; t++)
			{
				getRewardItem(itemTypes[t], amounts[t]);

			}
		}

		// Removes the collect listener so another tap cannot grant the reward again; the next tap
		// runs actionOnClose and then destroys the panel.
		panelCopy.GetComponent<Button>().onClick.RemoveAllListeners();

		panelCopy.GetComponent<Button>().onClick.AddListener(() => actionOnClose());
		panelCopy.GetComponent<Button>().onClick.AddListener(() => Destroy(panelCopy));
	}

	private void getRewardItem(RewardItemTypes itemType, int amount)
	{
		switch(itemType)
		{
			case RewardItemTypes.Credits:
				PlayerPrefsUtility.AddEncryptedInt(RegistryManager.Credits, amount);
				break;
			case RewardItemTypes.Iron:
				PlayerPrefsUtility.AddEncryptedInt(RegistryManager.Iron, amount);
				break;
			case RewardItemTypes.Uranium:
				PlayerPrefsUtility.AddEncryptedInt(RegistryManager.Uranium, amount);
				break;
			case RewardItemTypes.Diamonds:
				PlayerPrefsUtility.AddEncryptedInt(RegistryManager.Diamonds, amount);
				break;
			default:
				break;
		}
	}

	private void decreaseNum(Text t, int index)
	{
		// Step grows with what is left: from 30 upward it is about 10 × remaining ×
		// fixedDeltaTime, below that 100 × fixedDeltaTime. With fixedDeltaTime 0.02, a text of 500
		// loses 100 this frame and a text of 20 loses 2.
		var step = int.Parse(t.text) / 10 > 2 ? 100 * (int.Parse(t.text) / 10) * Time.fixedDeltaTime : 100 * Time.fixedDeltaTime;
		shownAmount[index] += step;

		if((int)(int.Parse(t.text) - step) <= 0)
		{
			// When this step reaches zero, shows the exact final total so truncation along the way
			// doesn't leave it off.
			resources.addRewardOnResPanel(rewardTypes[index], (int)amountAfterReward[index]);
			t.text = 0.ToString();
		}
		else
		{
			resources.addRewardOnResPanel(rewardTypes[index], (int)shownAmount[index]);
			// Truncation makes the text fall by at least step each frame, while shownAmount rises
			// by exactly step.
			t.text = ((int)(int.Parse(t.text) - step)).ToString();
		}
	}

	private bool isTextZero(Text t)
	{
		// Also puts a negative leftover back on screen as 0.
		if(int.Parse(t.text) <= 0)
		{
			t.text = 0.ToString();
			return true;
		}
		else
			return false;
	}
}
