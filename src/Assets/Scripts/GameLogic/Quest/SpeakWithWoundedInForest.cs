/*
 * In every scene, points the minimap at the object named by SpawnEnemyAndSetTarget.WoundedID,
 * looked up at the end of the first frame.
 */
using UnityEngine;
using System.Collections;

public class SpeakWithWoundedInForest : MyBehaviour
{
    #region Unity Functions

    void Start()
    {
        StartCoroutine(SetTarget());
    }

    #endregion

    #region Корутины

    IEnumerator SetTarget()
    {
        yield return new WaitForEndOfFrame();
        MinimapManager.Instance.SetNewTarget(GameObject.Find(SpawnEnemyAndSetTarget.WoundedID).transform.position);
    }

    #endregion
}
