/*
 * Runs a nine-card prize game. letsStart resets every LotteryBtn and calls startLottery, which
 * gives card i prize i and shuffles the cards' start positions. Each card then flips, gathers at
 * card 4's spot and moves to its shuffled place. A pick calls wasOpened, which stores the UTC
 * time, credits the prize and locks all cards. A rewarded ad or one diamond can unlock another
 * pick, each at most once, because the ads and diamonds flags are only ever set true.
 */
using UnityEngine;
using UnityEngine.UI;

public class Lottery : MonoBehaviour 
{
	[SerializeField]
	private Text getMore;
	[SerializeField]
	private LotteryBtn[] btns;
	[SerializeField]
	private Sprite[] prizeSprites;
	[SerializeField]
	private Button startBtn;
	[SerializeField]
	private Button adsBtn;
	[SerializeField]
	private Button diamondsBtn;
	private ResourcesPanel resourcesPanel;
	[SerializeField]
	private AdsChecker adsChecker;
	private bool ads;
	private bool diamonds;
	/// <summary>
	/// Counts cards that have reached the gathering point; cards move on to their shuffled places
	/// only when it reaches 9.
	/// </summary>
	private byte counter = 0;

	private Vector3[] positions = new Vector3[9];
	/// <summary>
	/// Amounts by card index: wasOpened credits indexes 0–2 as credits, 3–4 as iron, 5–6 as uranium
	/// and 7–8 as diamonds.
	/// </summary>
	private int[] prizeSize = new int[]
	{
		500,
		1000,
		5000,
		20,
		40,
		5,
		10,
		1,
		5
	};

	// Use this for initialization
	void Start () 
	{
		getMore.text = Localisation.instance.localDictionary ["lottery_open_more"];
		resourcesPanel = FindObjectOfType<ResourcesPanel> ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyUp (KeyCode.F))
		{
			startLottery ();
		}
	}

	void startLottery()
	{
		// btns, prizeSprites and prizeSize must each hold nine entries.
		for (byte i = 0; i < 9; i++)
		{
			positions[i] = btns[i].startPosition;
			btns [i].setPrize (prizeSize [i].ToString (), prizeSprites [i]);
		}

		// Each index swaps with any of the nine, itself included, so a card can keep its own
		// place.
		for (byte i = 0; i < 9; i++)
		{
			byte random = (byte)Random.Range (0, 9);
			Vector3 temp = positions [i];
			positions [i] = positions [random];
			positions [random] = temp;
		}

		for (byte i = 0; i < 9; i++)
		{
			// Every card gathers at card 4's start position before heading to its shuffled
			// position.
			btns [i].rotate (btns[4].startPosition, positions [i]);
		}
	}

	public void wasOpened(int id)
	{
		// BattleFieldNavigator compares this stored time with today to decide whether to reopen
		// the lottery.
		PlayerPrefsUtility.SetEncryptedString (RegistryManager.LotteryDate, System.DateTime.UtcNow.ToString (System.Globalization.CultureInfo.InvariantCulture));
		// After a pick, only extra-pick options that have not been used are enabled again.
		adsBtn.interactable = !ads;
		diamondsBtn.interactable = !diamonds;
		startBtn.gameObject.SetActive (false);
		for (byte i = 0; i < 9; i++)
		{
			btns [i].setInteractible (false);
		}

		// id is the picked card's number minus one. Example: id 4 adds 40 iron, and id 8 adds 5
		// diamonds.
		if (id < 3)
		{
			PlayerPrefsUtility.AddEncryptedInt (RegistryManager.Credits, prizeSize [id]);
		}
		else if (id >= 3 && id < 5)
		{
			PlayerPrefsUtility.AddEncryptedInt (RegistryManager.Iron, prizeSize [id]);
		}
		else if (id >= 5 && id < 7)
		{
			PlayerPrefsUtility.AddEncryptedInt (RegistryManager.Uranium, prizeSize [id]);
		}
		else
		{
			PlayerPrefsUtility.AddEncryptedInt (RegistryManager.Diamonds, prizeSize [id]);
		}
		resourcesPanel.updateAll ();
	}

	public void letsStart()
	{
		for (byte i = 0; i < 9; i++)
		{
			btns [i].setStart ();
		}
		// Reset before the cards start moving, so the gathering count begins at zero.
		counter = 0;
		startLottery ();
		startBtn.interactable = false;
	}

	public void oneYetAds()
	{
		FindObjectOfType<PanelManager> ().openPanel (adsChecker.gameObject, true);
		adsBtn.interactable = false;
		// The checker panel was opened without an overlay, so cancelling closes it with
		// closeLastPanel(false).
		adsChecker.cancelEvent = delegate 
		{
			adsBtn.interactable = true;
			FindObjectOfType<PanelManager> ().closeLastPanel (false);
		};
		adsChecker.adsEvent = delegate
		{
			showAds();
		};
	}

	private void showAds()
	{
		// On reward, the checker panel closes, the diamond option is disabled and every unopened
		// card becomes clickable for one more pick.
		ADSManager.instance.showRewardVideo (delegate 
		{
			FindObjectOfType<PanelManager> ().closeLastPanel (false);
			diamondsBtn.interactable = false;
			ads = true;
			for (byte i = 0; i < 9; i++)
			{
				if (!btns[i].wasOpened)
				{
					btns[i].setInteractible (true);
				}
			}
			adsBtn.interactable = false;
		});
	}

	public void oneYetDiamons()
	{
		// Nothing changes when subDiamonds(1) returns false.
		if (resourcesPanel.subDiamonds (1))
		{
			adsBtn.interactable = false;
			diamonds = true;
			for (byte i = 0; i < 9; i++)
			{
				if (!btns[i].wasOpened)
				{
					btns[i].setInteractible (true);
				}
			}
			diamondsBtn.interactable = false;
		}
	}

	public void incCounter()
	{
		counter++;
		// The nth arrival moves btns[n-1], not necessarily the card that arrived, to a random
		// sibling index from 0 to 7, which changes draw order.
		btns [counter - 1].transform.SetSiblingIndex (UnityEngine.Random.Range (0, 8));
	}

	public void close()
	{
		FindObjectOfType<PanelManager> ().closeLastPanel ();
	}

	public byte getCounter()
	{
		return counter;
	}
}
