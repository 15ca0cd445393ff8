/*
 * Scales an item's first child by its distance from the scroll offset at which that item should be
 * full size, as a scroll view moves. Start reads sizes from the item, its HorizontalLayoutGroup
 * parent and the ScrollRect three levels up, then calls scale on every scroll change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollWithZoom : MonoBehaviour
{
	private RectTransform parent;
	private RectTransform child;
	private float spacing = 20; 
	private float itemWidth = 100; 
	private float xCoordMaxScale; 
	private float cellSize;
	private float containerSize;
	private float factor; 

	private void Start()
	{
		itemWidth = this.GetComponent<RectTransform>().sizeDelta.x;
		parent = transform.parent.GetComponent<RectTransform>();

		spacing = parent.GetComponent<HorizontalLayoutGroup>().spacing;
		cellSize = spacing + itemWidth; //Ширина ячейки

		child = transform.GetChild(0).GetComponent<RectTransform>();

		xCoordMaxScale = (transform.GetSiblingIndex() + 1) * cellSize; //Координата по Х точки, где размер клетки будет максимальным
		factor = parent.parent.parent.GetComponent<RectTransform>().sizeDelta.x / itemWidth; 

		//Прикрепляем листенер действий на скролл
		parent.parent.parent.GetComponent<ScrollRect>().onValueChanged.AddListener(nenujno => scale());
		scale();
	}

	private void scale()
	{
		// Example: cell 120, sibling index 0 (full size at 120), factor 6; content at x 0 gives
		// scale 1, at x −120 gives 1 − 120/720 ≈ 0.83.
		child.localScale = Vector3.one - Vector3.one * (Mathf.Abs(-parent.localPosition.x + cellSize - xCoordMaxScale) / (cellSize * factor));
	}
}
