using UnityEngine;

/// <summary>
/// Положение игрока и цели на карте текущей локации (0..1 по ширине и высоте карты)
/// </summary>
public class MinimapManager : MyBehaviour {

    public static MinimapManager Instance { get; private set; }

    [SerializeField]
    private Sprite mapSprite;
    // Мировые координаты (x, z) левого нижнего и правого верхнего углов карты
    [SerializeField]
    private Vector2 leftBottomCorner;
    [SerializeField]
    private Vector2 rightTopCorner;

    private Vector3? target;

    void Awake() {
        Instance = this;
    }

    public Sprite CurrentMapSprite {
        get { return mapSprite; }
    }

    /// <summary>
    /// Новая цель на карте. null - убрать цель
    /// </summary>
    public void SetNewTarget(Vector3? worldPosition) {
        target = worldPosition;
    }

    public Vector2? TargetPosition {
        get {
            if (target == null)
                return null;
            return WorldToMap(target.Value);
        }
    }

    public Vector2? GetPlayerPosition() {
        if (PlayerStats.Instance == null)
            return null;
        return WorldToMap(PlayerStats.Instance.cacheTransform.parent.position);
    }

    /// <summary>
    /// Угол иконки игрока на карте (против часовой стрелки от оси x)
    /// </summary>
    public float GetPlayerRotation() {
        return -PlayerStats.Instance.cacheTransform.parent.rotation.eulerAngles.y;
    }

    private Vector2 WorldToMap(Vector3 position) {
        return new Vector2(Mathf.InverseLerp(leftBottomCorner.x, rightTopCorner.x, position.x),
            Mathf.InverseLerp(leftBottomCorner.y, rightTopCorner.y, position.z));
    }
}
