/*
 * Turns drags over this UI element into a virtual stick. Drag events move the knob to the touch
 * point, limited to a circle of radius maxDistanceFromCenter around the element's origin, and
 * releasing recenters the knob. GetNormalizedPosition and IsUsingNow expose the knob offset and
 * the drag state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Контрол отвечающий за движение.
/// </summary>
public class Joystick : MyBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IMovementController {

    /// <summary>
    /// Синглтон.
    /// </summary>
    public static Joystick Instance { get; private set; }

    //Максимальное отклонение джостика (в пикселях).
    [SerializeField]
    private float maxDistanceFromCenter;

    //Используется ли джойстик сейчас.
    private bool nowUsing;

    void Awake() {
        Instance = this;
    }

    [SerializeField]
    private RectTransform joystick;
    public void OnBeginDrag(PointerEventData eventData) {
        joystick.anchoredPosition = GetAnchoredPositionByTouch(eventData.position);
        nowUsing = true;
    }

    public void OnDrag(PointerEventData eventData) {
        joystick.anchoredPosition = GetAnchoredPositionByTouch(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData) {
        // The knob returns to the center, so the normalized position reads zero afterwards.
        nowUsing = false;
        joystick.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Получить нормализованную позицию.
    /// </summary>
    public Vector2 GetNormalizedPosition() {
        Vector2 factJoystickPos = joystick.anchoredPosition;
        // Dividing by the radius scales each axis into -1..1. For example, with radius 100 a knob
        // at (50, -100) gives (0.5, -1).
        factJoystickPos.x = factJoystickPos.x / maxDistanceFromCenter;
        factJoystickPos.y = factJoystickPos.y / maxDistanceFromCenter;
        return factJoystickPos;
    }

    public bool IsUsingNow() {
        return nowUsing;
    }

    /// <summary>
    /// Получить координаты жойстика из координат тача.
    /// </summary>
    /// <param name="touchPosition">Абсолютная позиция пальца на экране.</param>
    private Vector2 GetAnchoredPositionByTouch(Vector2 touchPosition) {
        Vector2 screenPos;
        // The touch point is converted into this element's local space through the UI camera held
        // by GameUIManager.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(cacheRectTransform, touchPosition, GameUIManager.Instance.UICamera, out screenPos);
        float currentDistance = Vector2.Distance(Vector2.zero, screenPos);
        if(currentDistance <= maxDistanceFromCenter) {
            return screenPos;
        } else {
            // Points outside the radius are pulled back along the same direction. With radius 100,
            // a point at (200, 0) is at distance 200, so t is 0.5 and the result is (100, 0).
            return Vector2.Lerp(Vector2.zero, screenPos, maxDistanceFromCenter / currentDistance);
        }
    }
}
