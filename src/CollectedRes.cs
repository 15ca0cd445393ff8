/*
 * Floats a collected-resource popup upward at 100 units per second while fading its CanvasGroup,
 * then destroys it once the alpha reaches zero, about two seconds after starting at full alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectedRes : MonoBehaviour {

    public Image resImage;
    public Text resAmount;

    private CanvasGroup canvasGroup;

	void Start () {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
	}
	
	void Update () {

        transform.Translate(Vector3.up * Time.deltaTime * 100);

        canvasGroup.alpha -= Time.deltaTime / 2;
        if (canvasGroup.alpha <= 0)
        {
            Destroy(gameObject);
        }
	}
}
