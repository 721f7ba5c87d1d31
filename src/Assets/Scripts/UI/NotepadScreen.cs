/*
 * Shows a notepad of story texts, one entry per story phase up to the current one, and freezes the
 * game while it is open. Entries are built when the notepad opens. Only phases newer than the last
 * loaded one are added, then all entries are reordered newest first by the phase number stored in
 * each entry's name. A language change clears the entries so they are rebuilt in the new language.
 * CheckMarkNotepadButton flags the HUD button when phases after the last viewed one have text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NotepadScreen : MyBehaviour {
    
    [Header("UI Elements")]
    [SerializeField]
    GameObject notepadScreen;
    [SerializeField]
    Transform parentOfFields;
    [SerializeField]
    Transform fieldOfNotepad;
    [SerializeField]
    ScrollRect notepadScrollRect;
    [SerializeField]
    RectTransform notepadScrollRectTransform;

    int lastPhaseIndexForLoading = -1;
    int lastViewPhaseForMark = -1;

    public static NotepadScreen Instance { get; private set; }

    void Awake() {
        Instance = this;
    }

    void Start() {
        ClearAllFields();
        NotepadText.Instance.EventChangedLanguage.AddListener(ClearAllFields);

        Visible = false;
    }

    void Update() {
        // N opens the notepad only when no inventory, corpse panel, dialog or game freeze is
        // active.
        if (Input.GetKeyDown(KeyCode.N) && !InventoryScreen.Instance.Visbily && !CorpseItemsPanel.Instance.Visible
          && !DialogScreen.Instance.IsDialogVisible && !GameManager.Instance.FreezeGame)
        {
            BtnOpenNotepad_Click();
        }
    }

    public bool Visible {
        get {
            return notepadScreen.activeInHierarchy;
        }
        set {

            // Setting the current value does nothing, so FreezeGame is not toggled again.
            if (Visible != value) {
                if(value) {
                    // Records the phase being viewed, so CheckMarkNotepadButton marks only later
                    // phases.
                    lastViewPhaseForMark = (int)StoryManager.Instance.CurrentPhase;
                    FillingNotepad();
                    GameUIManager.Instance.MarkNotepadButton = false;
                }

                notepadScreen.SetActive(value);

                GameManager.Instance.FreezeGame = value;
            }
        }
    }

    void FillingNotepad() {
        bool needSorted = false;
        // Example: with phase 2 last loaded and current phase 5, phases 5, 4 and 3 are added and
        // lower ones are skipped.
        for (int i = (int)StoryManager.Instance.CurrentPhase; i >= 0; i--) {
            if(i > lastPhaseIndexForLoading) {
                AddOnceFiled(i);
                needSorted = true;
            }
        }

        if(needSorted)
            SortByPhases();

        lastPhaseIndexForLoading = (int)StoryManager.Instance.CurrentPhase;
    }

    void AddOnceFiled(int phaseIndex) {
        // Phases with empty text get no entry.
        if (!string.IsNullOrEmpty(NotepadText.Instance.GetTextForPhase(phaseIndex))) {
            Transform newField = Instantiate(fieldOfNotepad);
            newField.GetComponent<Text>().text = NotepadText.Instance.GetTextForPhase(phaseIndex);
            newField.SetParent(parentOfFields, false);
            newField.name = phaseIndex.ToString();
        }
    }

    void SortByPhases() {
        var query = from Transform child in parentOfFields
                    orderby int.Parse(child.name) descending
                    select child;

        var sorted = query.ToList();
        for(var i = 0; i < sorted.Count; ++i) {
            sorted[i].SetSiblingIndex(i);
        }
    }

    void ClearAllFields() {
        // Resetting to -1 makes the next FillingNotepad add every phase from 0 upward.
        lastPhaseIndexForLoading = -1;

        for (int i = 0; i < parentOfFields.childCount; i++)
            Destroy(parentOfFields.GetChild(i).gameObject);
    }

    public void CheckMarkNotepadButton() {
        for (int i = lastViewPhaseForMark + 1; i <= (int)StoryManager.Instance.CurrentPhase; i++) {
            if (!string.IsNullOrEmpty(NotepadText.Instance.GetTextForPhase(i))) {
                GameUIManager.Instance.MarkNotepadButton = true;
                return;
            }
        }

        GameUIManager.Instance.MarkNotepadButton = false;
    }

    public void BtnOpenNotepad_Click() {
        Visible = true;
    }

    public void BtnCloseNotepad_Click() {
        Visible = false;
    }

}
