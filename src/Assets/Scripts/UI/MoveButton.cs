/*
 * Invokes pressEvent every frame for each touch inside this element's rectangle, tested against
 * the UI camera. Holding a finger on it repeats the event, and two touches inside fire it twice
 * per frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MoveButton : MyBehaviour {
    
    bool pointerDown;
    bool pointerEnter;

    [SerializeField]
    public UnityEngine.Events.UnityEvent pressEvent;
    
    private void Update() {
        if(Input.touchCount > 0) {
            foreach(Touch touch in Input.touches) {
                if(RectTransformUtility.RectangleContainsScreenPoint(cacheRectTransform, touch.position, GameUIManager.Instance.UICamera)) {
                    pressEvent.Invoke();
                }
            }
        }
    }
}
