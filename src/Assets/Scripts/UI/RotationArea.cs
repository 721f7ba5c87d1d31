/*
 * Turns a drag on a UI area into joystick-like input: the offset from the drag's start point,
 * scaled so that 200 pixels is full deflection on each axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotationArea : MyBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IMovementController
{
	private const float maxDistanceFromTouch = 200f;
	/// <summary>
	/// Null when no drag is active, which also serves as the in-use flag.
	/// </summary>
	private Vector2? startPosition;
	private Vector2 touchPosition;


    public void OnBeginDrag(PointerEventData eventData)
	{
		startPosition = eventData.position;
		touchPosition = startPosition.Value;
	}

	public void OnDrag(PointerEventData eventData)
	{
		touchPosition = eventData.position;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		startPosition = null;
	}

	public Vector2 GetNormalizedPosition()
	{
		Vector2 result = Vector2.zero;
		if (startPosition != null) 
		{
			Vector2 diff = touchPosition - startPosition.Value;
			// E.g. a drag of 100 px right and 300 px up gives (0.5, 1).
			result.x = Mathf.Clamp (diff.x / maxDistanceFromTouch, -1, 1);
			result.y = Mathf.Clamp (diff.y / maxDistanceFromTouch, -1, 1);
		}
		return result;
	}

	public bool IsUsingNow()
	{
		return startPosition != null;
	}
}
