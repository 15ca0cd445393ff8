/*
 * Shows the player's credits, diamonds, two selectable resources and one optional ore amount,
 * reading every number from encrypted player prefs. Setters choose which resource or ore a slot
 * shows, swap its sprite and then refresh all texts through updateAll. subResources and
 * subDiamonds charge costs and flash the badge of any balance that falls short. hide and show
 * slide the whole panel by 50 local units, and addRewardOnResPanel lets the reward popup write
 * counted-up numbers straight into the texts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ResourcesPanel : MonoBehaviour
{
	#region fields
	/// <summary>
	/// Indexed by the integer value of ResType, so its order must follow that enum; oreSprite is
	/// indexed the same way by OreType.
	/// </summary>
	public Sprite[] resourcesSprite;

	public Sprite[] oreSprite;

	[Space(10)]
	[SerializeField]
	private Text creditsText;

	[SerializeField]
	private Text diamondsText;

	[SerializeField]
	private Text res1Text;

	[SerializeField]
	private Text res2Text;

	[SerializeField]
	private Image res1Image;

	[SerializeField]
	private Image res2Image;

	[SerializeField]
	private Text oreText;

	[SerializeField]
	private Image oreImage;

	private ResType currentRes1Type;

	private ResType currentRes2Type = ResType.Uranium;

	private OreType currentOreType;

	/// <summary>
	/// Captured in Start; hide and show change its y and write the whole vector back, so any other
	/// move of the transform is overwritten.
	/// </summary>
	private Vector3 positionVector;

	/// <summary>
	/// Guards for hide/show and hideOre/showOre, so repeated calls neither shift the panel twice
	/// nor toggle the ore block again.
	/// </summary>
	private bool isHidden;

	private bool isOreHidden;
	#endregion

	#region LifeCycle
	// Use this for initialization
	private void Start()
	{
		// Taken before any hide call, so the saved position is the shown one.
		positionVector = transform.localPosition;

		setResources(ResType.Iron, ResType.Uranium);
		updateAll();
		// Runs after the refreshes, so the ore text is still filled once, from the default ore
		// type, before its block is switched off.
		hideOre();
	}

	// Update is called once per frame
	private void Update()
	{

	}
	#endregion

	public void updateAll()
	{
		creditsText.text = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits).ToString();

		diamondsText.text = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Diamonds).ToString();

		res1Text.text = PlayerPrefsUtility.GetEncryptedInt(currentRes1Type.ToString()).ToString();

		res2Text.text = PlayerPrefsUtility.GetEncryptedInt(currentRes2Type.ToString()).ToString();

		// Ore keys are the enum name plus the suffix Ore; while the ore block is hidden its text
		// is left as it was.
		if(!isOreHidden)
			oreText.text = PlayerPrefsUtility.GetEncryptedInt(currentOreType.ToString() + "Ore").ToString();
	}

	public void setResources(ResType type1, ResType type2)
	{
		currentRes1Type = type1;
		currentRes2Type = type2;

		// A type whose integer value is past the end of resourcesSprite throws here, before the
		// texts are refreshed.
		res1Image.sprite = resourcesSprite[(int)currentRes1Type];
		res2Image.sprite = resourcesSprite[(int)currentRes2Type];

		updateAll();
	}

	public void setOre(OreType type)
	{
		currentOreType = type;
		oreImage.sprite = oreSprite[(int)type];

		updateAll();
	}

	public Sprite getCurrentOreSprite()
	{
		return oreImage.sprite;
	}

	public void hide()
	{
		if(isHidden)
			return;

		// Moves up 50 local units; show subtracts the same amount, so a hide followed by a show
		// returns to the start position.
		positionVector.y += 50;
		transform.localPosition = positionVector;
		isHidden = true;
	}

	public void show()
	{
		if(!isHidden)
			return;

		positionVector.y -= 50;
		transform.localPosition = positionVector;
		isHidden = false;
	}

	public void hideOre()
	{
		if(isOreHidden)
			return;
		
		// Switches off the object holding oreText rather than only the text.
		oreText.transform.parent.gameObject.SetActive(false);
		isOreHidden = true;
	}

	public void showOre()
	{
		if(!isOreHidden)
			return;
		
		oreText.transform.parent.gameObject.SetActive(true);
		isOreHidden = false;
	}

	public Vector3 getOrePosition(OreType type)
	{
		return oreText.gameObject.transform.position;
	}

	/// <summary>
	/// All three balances are checked before any is touched, so either every cost is taken or none
	/// is, and each short balance starts its own flash. Example: 100 credits stored and a cost of
	/// 150 with enough resources flashes the credits badge, subtracts nothing and returns false.
	/// </summary>
	public bool subResources(int credits, int res1, int res2, ResType res1Type = ResType.Iron, ResType res2Type = ResType.Uranium)
	{
		var isEnough = true;

		if(PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits) < credits)
		{
			isEnough = false;
			StartCoroutine(notEnoughShow(creditsText.transform.parent.GetComponent<Image>()));
		}

		if(PlayerPrefsUtility.GetEncryptedInt(res1Type.ToString()) < res1)
		{
			isEnough = false;
			StartCoroutine(notEnoughShow(res1Text.transform.parent.GetComponent<Image>()));
		}

		if(PlayerPrefsUtility.GetEncryptedInt(res2Type.ToString()) < res2)
		{
			isEnough = false;
			StartCoroutine(notEnoughShow(res2Text.transform.parent.GetComponent<Image>()));
		}

		if(isEnough)
		{
			PlayerPrefsUtility.SubEncryptedInt(RegistryManager.Credits, credits);
			PlayerPrefsUtility.SubEncryptedInt(res1Type.ToString(), res1);
			PlayerPrefsUtility.SubEncryptedInt(res2Type.ToString(), res2);
			updateAll();
			return isEnough;
		}

		return isEnough;
	}

	public bool subDiamonds(int diamonds)
	{
		
		// Here the balance check is left to SubEncryptedInt, whose boolean result decides between
		// refreshing and flashing.
		if(PlayerPrefsUtility.SubEncryptedInt(RegistryManager.Diamonds, diamonds))
		{
			updateAll();
			return true;
		}

		StartCoroutine(notEnoughShow(diamondsText.transform.parent.GetComponent<Image>()));
		return false;
	}

	private IEnumerator notEnoughShow(Image resImage)
	{
		// Keeps the starting color to restore it; the blink is two red pulses spread over about
		// one second.
		var c = resImage.color;
		yield return new WaitForSeconds(0.25f);
		resImage.color = Color.red;
		yield return new WaitForSeconds(0.25f);
		resImage.color = c;
		yield return new WaitForSeconds(0.25f);
		resImage.color = Color.red;
		yield return new WaitForSeconds(0.25f);
		resImage.color = c;
	}

	/// <summary>
	/// Writes the given number straight into a text without touching stored prefs; RewardPopUp
	/// calls this every frame of its count-up, and the next updateAll replaces it with the stored
	/// value. Iron goes to the first slot's text and Uranium to the second.
	/// </summary>
	public void addRewardOnResPanel(RewardPopUp.RewardItemTypes type, int amount)
	{
		switch(type)
		{
			case RewardPopUp.RewardItemTypes.Credits:
				creditsText.text = amount.ToString();
				break;
			case RewardPopUp.RewardItemTypes.Diamonds:
				diamondsText.text = amount.ToString();
				break;
			case RewardPopUp.RewardItemTypes.Iron:
				res1Text.text = amount.ToString();
				break;
			case RewardPopUp.RewardItemTypes.Uranium:
				res2Text.text = amount.ToString();
				break;
			default:
				break;
		}
	}
}
