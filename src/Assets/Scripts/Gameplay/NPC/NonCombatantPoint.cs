using UnityEngine;

public class NonCombatantPoint : MyBehaviour
{
    /// <summary>
    /// Тип действия на данной точке
    /// </summary>
    public enum TypeActionOnPoint
    {
        Staying,            // Стоит
        Sitting,            // Сидит,
        Sleeping            // Спит

    }

    /// <summary>
    /// Действие NPC на данной точке
    /// </summary>
    [SerializeField]
    private TypeActionOnPoint actionOnPoint;

    /// <summary>
    /// Read-only; the value comes from the serialized field.
    /// </summary>
    public TypeActionOnPoint ActionOnPoint
    {
        get
        {
            return actionOnPoint;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Marker is seen in the editor only; hidden at play start. Needs a MeshRenderer here, else
        // this throws.
        GetComponent<MeshRenderer>().enabled = false;
    }
}
