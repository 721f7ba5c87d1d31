/*
 * Runs the wake-up step of the story. Start points the minimap at the player and subscribes to the
 * item pickup and inventory-close events. When a collider on layer 10 enters this trigger, an
 * animated camera replaces the player camera and movement is blocked. Movement returns once the
 * "WakeUp" state has ended, health is above 30 and slot 1 or slot 2 holds an item. Then the
 * listeners are removed, the phase becomes EnemySpawn and the object is deactivated.
 */
using UnityEngine;
using System.Collections;

public class PickMedAndPipe : MyBehaviour
{

    [SerializeField]
    private GameObject animationCamera;
    [SerializeField]
    private RectTransform inventoryButtonTransform;

    private Camera playerCamera;
    private bool endWakeUpAnimation;

    /// <summary>
    /// Every ID listed here must be held before the pointer to the inventory button appears.
    /// </summary>
    public static readonly string[] NeedToPickItemsID = new string[] { "bangage", "weapon_pipe" };

    // Use this for initialization
    void Start()
    {
        playerCamera = PlayerStats.Instance.cacheTransform.parent.GetComponentInChildren<Camera>();

        GetComponent<Collider>().enabled = true;

        MinimapManager.Instance.SetNewTarget(PlayerStats.Instance.cacheTransform.parent.position);

        ItemsManager.Instance.OnPlayerPickItem.AddListener(CheckInventoryContent);
        InventoryScreen.Instance.OnCloseInventory.AddListener(CheckInventoryContent);

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 10)
        {
            playerCamera.enabled = false;
            animationCamera.SetActive(true);
            animationCamera.GetComponent<Animator>().enabled = true;

            GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help11"));
            StartCoroutine(CheckEndCameraAnimation());
            StartCoroutine(LearnUpdate());
        }
    }

    private IEnumerator LearnUpdate()
    {
        MoveControl.Instance.BlockingMove = true;

        yield return new WaitForEndOfFrame();

        CheckInventoryContent();
        // && binds tighter than ||, so the wait goes on while health is 30 or less or both slots
        // are empty. Health 40 with only slot 2 filled ends it, but health 30 with both slots
        // filled does not.
        while (PlayerStats.Instance.Health <= 30
                || ItemsManager.Instance.ItemsInInventory.ItemInSlot1 == null
                && ItemsManager.Instance.ItemsInInventory.ItemInSlot2 == null)
            yield return null;

        while (!endWakeUpAnimation)
            yield return null;

        MoveControl.Instance.BlockingMove = false;
        GraduallyTextWritten.Instance.HideAllText();

        ItemsManager.Instance.OnPlayerPickItem.RemoveListener(CheckInventoryContent);
        InventoryScreen.Instance.OnCloseInventory.RemoveListener(CheckInventoryContent);

        GameUIManager.Instance.SetHelpPointerVisible(false);



        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.EnemySpawn;
        gameObject.SetActive(false);
    }

    private IEnumerator CheckEndCameraAnimation()
    {
        yield return new WaitForEndOfFrame();
        AnimatorStateInfo info;
        info = animationCamera.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        int wakeUpClipHash = Animator.StringToHash("WakeUp");
        // If the first state read after the frame is not "WakeUp", the loop is skipped and the
        // player camera comes back at once.
        while (info.shortNameHash == wakeUpClipHash)
        {
            info = animationCamera.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            yield return null;
        }

        endWakeUpAnimation = true;
        playerCamera.enabled = true;
        animationCamera.SetActive(false);

    }

    private void CheckInventoryContent()
    {
        // A single missing ID returns early, and this path never hides a pointer that is already
        // shown.
        foreach (string nowItem in NeedToPickItemsID)
        {
            if (!ItemsManager.Instance.ContainItemAnywhere(nowItem))
            {
                return;
            }
        }
        GameUIManager.Instance.SetHelpPointerVisible(true);
        GameUIManager.Instance.SetHelpPointerScreenPosition(inventoryButtonTransform.position);
    }

}
