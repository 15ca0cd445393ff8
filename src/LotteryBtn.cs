/*
 * Moves one lottery card through phases chosen by flags in an else-if chain, so only one phase
 * runs per frame. The card flips face up, waits 1 s, flips back, waits 0.5 s and slides to the
 * gathering point. It then waits until Lottery counts nine arrivals, slides to its shuffled
 * position and arms a click handler. That handler reports the pick and flips the card open. Each
 * phase clears its own flag and sets the next one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LotteryBtn : MonoBehaviour 
{
	[SerializeField]
	private Sprite staticImage;
	[HideInInspector]
	public Vector3 startPosition;
	private Text text;
	private Image img;
	private Button btn;
	[HideInInspector]
	public bool wasOpened;
	private string prizeText;
	private Sprite prizeImage;
	/// <summary>
	/// Gathering point and final position, both set by rotate.
	/// </summary>
	private Vector3 center;
	private Vector3 newPosition;
	private bool isRotate = false;
	private bool rotateBack =  false;
	private bool isMove = false;
	private bool moveBack = false;
	private bool isOpen = false;
	private Lottery lottery;
	
	// Use this for initialization
	void Start () 
	{
		btn = GetComponent<Button> ();
		// The prefab must have the prize Image as child 0 and the Text as child 1.
		text = transform.GetChild (1).GetComponent<Text> ();
		text.text = string.Empty;
		img = transform.GetChild (0).GetComponent<Image> ();
		img.sprite = staticImage;
		// Face down at 180 degrees about y; the prize is shown once the angle drops to 90 or
		// below.
		transform.eulerAngles = Vector3.up * 180f;
		lottery = FindObjectOfType<Lottery> ();
		// Lottery.startLottery reads this value, so this Start must run before a round begins.
		startPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isRotate)
		{
			// 400 degrees per second, so a flip from 180 to 0 takes 0.45 s.
			transform.eulerAngles = Vector3.MoveTowards (transform.eulerAngles, Vector3.zero, Time.deltaTime * 400);
			if (transform.eulerAngles.y <= 90f)
			{
				text.text = prizeText;
				img.sprite = prizeImage;
			}
			if (transform.eulerAngles.y == 0f)
			{
				// waitRotateBack clears isRotate before its first yield, so this coroutine starts
				// only once.
				StartCoroutine (waitRotateBack ());
			}
		}
		else if (rotateBack)
		{
			transform.eulerAngles = Vector3.MoveTowards (transform.eulerAngles, Vector3.up * 180f, Time.deltaTime * 400);
			if (transform.eulerAngles.y >= 90f)
			{
				text.text = string.Empty;
				img.sprite = staticImage;
			}
			if (transform.eulerAngles.y == 180)
			{
				StartCoroutine (waitMove ());
			}
		}
		else if (isMove)
		{
			// 300 units per second toward the gathering point.
			transform.position = Vector3.MoveTowards (transform.position, center, Time.deltaTime * 300);
			if (transform.position == center)
			{
				isMove = false;
				lottery.incCounter ();
				moveBack = true;
			}
		}
		else if (moveBack)
		{
			// The card waits here until all nine cards have arrived.
			if (lottery.getCounter() == 9)
			{
				transform.position = Vector3.MoveTowards (transform.position, newPosition, Time.deltaTime * 300);
				// Coming within 5 units counts as arrival; the card is not snapped onto
				// newPosition.
				if (Vector3.Distance (transform.position, newPosition)<=5f)
				{
					moveBack = false;
					// Clearing the listeners first leaves this pick handler as the only one.
					btn.onClick.RemoveAllListeners ();
					btn.onClick.AddListener (delegate
					{
						isOpen = true;
						// The GameObject name must be the card's 1-based number; for example, "3"
						// gives id 2, which is 5000 credits.
						lottery.wasOpened (int.Parse (name) - 1);
						wasOpened = true;
					});
				}
			}
		}
		else if (isOpen)
		{
			// The final open flip is slower, at 200 degrees per second, or 0.9 s from 180.
			transform.eulerAngles = Vector3.MoveTowards (transform.eulerAngles, Vector3.zero, Time.deltaTime * 200);
			if (transform.eulerAngles.y <= 90f)
			{
				text.text = prizeText;
				img.sprite = prizeImage;
			}
			if (transform.eulerAngles.y == 0f)
			{
				isOpen = false;
			}
		}
	}

	public void setPrize(string text, Sprite prizeImage)
	{
		// Only "5000" and "1000" are shortened, to "5k" and "1k".
		if (text == "5000")
		{
			text = "5k";
		}
		if (text == "1000")
		{
			text = "1k";
		}
		prizeText = text;
		this.prizeImage = prizeImage;
	}

	public void rotate(Vector3 center, Vector3 newPosition)
	{
		// Only sets flags and targets; Update does the motion.
		isRotate = true;
		this.center = center;
		this.newPosition = newPosition;
	}

	private IEnumerator waitRotateBack()
	{
		isRotate = false;
		yield return new WaitForSeconds (1f);
		rotateBack = true;
	}

	private IEnumerator waitMove()
	{
		rotateBack = false;
		yield return new WaitForSeconds (0.5f);
		isMove = true;
	}

	public void setInteractible(bool interactable)
	{
		btn.interactable = interactable;
	}

	public void setStart()
	{
		// Resets a card for a new round. The old click handler goes, so a click before the move-back
		// phase adds the new one opens nothing.
		btn.onClick.RemoveAllListeners ();
		transform.position = startPosition;
		setInteractible (true);
		transform.eulerAngles = Vector3.up * 180f;
		text.text = string.Empty;
		img.sprite = staticImage;
		wasOpened = false;
	}
}
