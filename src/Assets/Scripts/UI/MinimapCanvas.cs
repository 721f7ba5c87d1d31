/*
 * Moves the player and target markers on a minimap every frame. Positions from MinimapManager are
 * scaled by the minimap's size. The target marker moves only when its position changes and is
 * hidden while there is no target.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapCanvas : MyBehaviour {

    [SerializeField]
    Image locationMapImage;
    [SerializeField]
    RectTransform minimapTransform;
    [SerializeField]
    RectTransform playerPicTransform;
    [SerializeField]
    RectTransform targetPicTransform;

    Vector2? lastTargetPosition = null;

    void Start() {
        locationMapImage.sprite = MinimapManager.Instance.CurrentMapSprite;
    }

    void Update() {
        SetPlayerPosition();
        SetNewTargetPosition();
    }

    void SetPlayerPosition() {
        Vector2? pos = MinimapManager.Instance.GetPlayerPosition();

        if(pos != null) {
            // Scaling by sizeDelta turns a fractional position into a local offset; for example,
            // 0.5 on a map 200 wide gives 100 - 1 = 99.
            Vector2 result = new Vector2(minimapTransform.sizeDelta.x * pos.Value.x - 1f,
                                         minimapTransform.sizeDelta.y * pos.Value.y - 1f);

            playerPicTransform.anchoredPosition = result;

            // The player's rotation is offset by 90 degrees before it is applied around the z
            // axis.
            playerPicTransform.rotation = Quaternion.Euler(0, 0, MinimapManager.Instance.GetPlayerRotation() + 90);
        }
    }

    void SetNewTargetPosition() {
        Vector2? pos = MinimapManager.Instance.TargetPosition;

        if(pos != null) {
            // Comparing with the cached position avoids re-placing the marker every frame.
            if(pos != lastTargetPosition) {
                targetPicTransform.gameObject.SetActive(true);

                Vector2 result = new Vector2(minimapTransform.sizeDelta.x * pos.Value.x - 1f,
                                             minimapTransform.sizeDelta.y * pos.Value.y - 1f);              
                

                targetPicTransform.anchoredPosition = result;

                lastTargetPosition = pos;

            }
        } else {
            targetPicTransform.gameObject.SetActive(false);
            lastTargetPosition = null;
        }
    }
}
