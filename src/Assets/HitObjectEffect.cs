using System.Collections;
using UnityEngine;

/// <summary>
/// Эффект попадания (пулей или холодным оружием) в точку объекта
/// </summary>
public class HitObjectEffect : MyBehaviour
{
    public enum Type
    {
        Bullet,     // Попадание в NPC
        Weapon      // Попадание в остальные объекты
    }

    [SerializeField]
    private GameObject[] effects;   // Эффект для каждого типа (по индексу Type)
    [SerializeField]
    private float liveTime = 1f;

    public void SetEffectData(int type, Vector3 position, Transform hitObject)
    {
        cacheTransform.position = position;
        cacheTransform.SetParent(hitObject);
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].SetActive(i == type);
        }
        StartCoroutine(CoroutineDestroy());
    }

    private IEnumerator CoroutineDestroy()
    {
        yield return new WaitForSeconds(liveTime);
        Destroy(cacheGameObject);
    }
}
