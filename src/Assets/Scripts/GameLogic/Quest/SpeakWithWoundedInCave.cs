/*
 * Points the minimap at the quest's wounded character. In the village, forest and sawmill scenes
 * it uses a fixed world position. In the cave scene it waits for the end of the first frame, then
 * uses the position of the object named by SpawnEnemyAndSetTarget.WoundedID. Any other scene gets
 * no target.
 */
using UnityEngine;
using System.Collections;

public class SpeakWithWoundedInCave : MyBehaviour
{
    #region Числа

    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.4f);
    private readonly Vector3 targetSawmill = new Vector3(63.84f, 0f, 165.69f);
    private readonly Vector3 targetVilage = new Vector3(71.46f, 51.49f, 219.25f);

    #endregion

    #region Unity Functions

    void Start()
    {
        switch (Application.loadedLevelName)
        {
            case "l1_vilage":
                MinimapManager.Instance.SetNewTarget(targetVilage);
                break;
            case "l2_forest":
                MinimapManager.Instance.SetNewTarget(targetForest);
                break;
            case "l4_sawmill":
                MinimapManager.Instance.SetNewTarget(targetSawmill);
                break;
            case "l5_cave":
                StartCoroutine(SetTarget());
                break;
        }
    }

    #endregion

    #region Корутины

    IEnumerator SetTarget()
    {
        // Deferring the lookup means objects created during the scene's first frame exist before
        // GameObject.Find searches for the wounded by name.
        yield return new WaitForEndOfFrame();
        MinimapManager.Instance.SetNewTarget(GameObject.Find(SpawnEnemyAndSetTarget.WoundedID).transform.position);
    }

    #endregion
}
