/*
 * Each frame, casts a ray from the centre of the player camera up to rayLength against the plant,
 * item, NPC, ragdoll and non-combatant layers. It then offers the matching action button or help
 * text. endFocus tracks focus across frames. It is null when nothing is focused and false while
 * something is. It becomes true on the frame focus is lost, after which Update hides the help and
 * returns it to null.
 */
using UnityEngine;
using UnityEngine.UI;
using NuclearSunset.Behaviour.Inventory;
using UnityEngine.Events;
using System.Collections.Generic;

public class RayCastManager : MyBehaviour
{
    [SerializeField] private float rayLength;

    private int layerMask;

    private bool? endFocus;

    private void Start()
    {
        layerMask = LayerMask.GetMask("Plant", "Items", "NPC", "EnemyRagdoll", "NonCombatant");
    }

    private void Update()
    {
        RayCast();
        // Only the change from focused to unfocused hides the help, so HideHelpFocused is not
        // called on every empty frame.
        if (endFocus != null && (bool)endFocus)
        {
            GameUIManager.Instance.HideHelpFocused();
            endFocus = null;
        }
    }

    private void RayCast()
    {
        RaycastHit hit;
        Ray ray = GameUIManager.Instance.playerCamera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
        if (Physics.Raycast(ray, out hit, rayLength, layerMask))
        {
            switch (LayerMask.LayerToName(hit.transform.gameObject.layer))
            {
                case "Plant":
                    PlantFocused(hit.transform);
                    endFocus = false;
                    break;
                case "Items":
                    ItemFocused(hit.transform.gameObject);
                    endFocus = false;
                    break;
                case "NPC":
                case "EnemyRagdoll":
                    // The ray can hit a child collider such as a ragdoll bone, so the controller
                    // is looked up through the parents.
                    NPCController npc = hit.transform.GetComponentInParent<NPCController>();
                    // A dead NPC is offered for corpse search, and a living one able to talk is
                    // offered for dialog. Any other NPC counts as lost focus.
                    if (npc.Health <= 0)
                    {
                        NpcFocusedForSearchCorpse(npc);
                        endFocus = false;
                    }
                    else if (npc is PeopleController && (npc as PeopleController).CapableDialog())
                    {
                        PeopleFocusedForDialog(npc as IDialog);
                        endFocus = false;
                    }
                    else
                    {
                        // Setting true only when endFocus is not null keeps the null state stable,
                        // so the help is hidden once per loss of focus.
                        if (endFocus != null) endFocus = true;
                    }
                    break;
                case "NonCombatant":
                    if (hit.transform.GetComponent<NonCombatantController>().CapableDialog())
                    {
                        PeopleFocusedForDialog(hit.transform.GetComponent<NonCombatantController>());
                        endFocus = false;
                    }
                    else
                    {
                        if (endFocus != null) endFocus = true;
                    }
                    break;
                default:
                    if (endFocus != null) endFocus = true;
                    break;
            }
        }
        else
        {
            if (endFocus != null) endFocus = true;
        }
    }

    private void PlantFocused(Transform focused)
    {
        LandedPlant newPlant = focused.GetComponent<LandedPlant>();
        if (newPlant.IsMatured)
        {
            // Each call builds a new event whose listener captures this plant. The button
            // therefore acts on the plant that was focused when it was shown.
            UnityEvent onClickEvent = new UnityEvent();
            onClickEvent.AddListener(delegate () { PlantingArea.Instance.CollectPlant(newPlant); });

            GameUIManager.Instance.ShowActionButton(GameUIManager.ActionType.CollectHarvest, onClickEvent);
        }
        else
        {
            // An unmatured plant shows the notMatured text with TimeToMatured filled into its
            // format placeholder.
            GameUIManager.Instance.ShowHelpFocused(string.Format(UIText.Instance.GetTextFromDict("notMatured"), newPlant.TimeToMatured));
        }
    }

    private void ItemFocused(GameObject item)
    {
        UnityEvent onClickEvent = new UnityEvent();
        onClickEvent.AddListener(delegate () { ItemsManager.Instance.PickItem(item); });

        GameUIManager.Instance.ShowActionButton(GameUIManager.ActionType.PickItem, onClickEvent);
    }

    private void PeopleFocusedForDialog(IDialog people)
    {
        UnityEvent onClickEvent = new UnityEvent();
        onClickEvent.AddListener(delegate () { DialogScreen.Instance.StartDialog(people); });

        GameUIManager.Instance.ShowActionButton(GameUIManager.ActionType.Dialog, onClickEvent);
    }

    private void NpcFocusedForSearchCorpse(NPCController npc)
    {
        UnityEvent onClickEvent = new UnityEvent();
        onClickEvent.AddListener(delegate () { CorpseItemsPanel.Instance.ShowCorpseContent(npc); });

        GameUIManager.Instance.ShowActionButton(GameUIManager.ActionType.SearchCorpse, onClickEvent);
    }
}
