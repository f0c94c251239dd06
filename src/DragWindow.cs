/*
 * Moves a UI element with the pointer. The drag start records the pointer's offset from the
 * element's anchored position, and each drag event applies that same offset again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragWindow : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	private Vector2 startPosition;

	void Start()
	{
		
	}
	void FixedUpdate()
	{

	}
	public void OnBeginDrag(PointerEventData eventData)
	{
		startPosition = eventData.position - GetComponent<RectTransform>().anchoredPosition;
	}
	public void OnDrag(PointerEventData eventData)
	{
		GetComponent<RectTransform>().anchoredPosition = eventData.position - startPosition;
	}
	public void OnEndDrag(PointerEventData eventData)
	{

	}
}
