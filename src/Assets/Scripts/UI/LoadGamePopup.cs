/*
 * Rebuilds the list of save-game buttons each time the popup is enabled. It clears old entries,
 * reads the saves folder under the persistent data path, skips the "start" and "autosave" files
 * and sorts the rest newest first. It then creates one button per file, and each click passes that
 * file's full path to MainMenuManager.LoadGame. While the popup is open the main menu's gamepad
 * list is off and these buttons go to this object's GamepadUIList; OnDisable turns the main list
 * back on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LoadGamePopup : MyBehaviour {

    [SerializeField]
    Transform listParent;

    [SerializeField]
    Transform fieldPrefab;
    

    void OnEnable() {
        MainMenuManager.Instance.SetGamepadListActive(false);
        // Destroy only takes effect at the end of the frame, so childCount stays the same during
        // this loop and every old entry is reached.
        for (int i = 0; i < listParent.childCount; i++) {
            Destroy(listParent.GetChild(i).gameObject);
        }

        if(!Directory.Exists(Application.persistentDataPath + "/saves")) {
            Directory.CreateDirectory(Application.persistentDataPath + "/saves");
        }

        string[] files = Directory.GetFiles(Application.persistentDataPath + "/saves");
        List<FileInfo> fileInfos = new List<FileInfo>();

        foreach(var file in files) {
            if(Path.GetFileNameWithoutExtension(file) != "start" 
                && Path.GetFileNameWithoutExtension(file) != "autosave") {
                fileInfos.Add(new FileInfo(file));
            }
        }

        // Comparing second to first gives descending order, so the most recently written save is
        // at the top.
        fileInfos.Sort(delegate (FileInfo first, FileInfo second) {
            return second.LastWriteTime.CompareTo(first.LastWriteTime);
        });

        List<Button> listButtons = new List<Button>();

        foreach (var file in fileInfos) {
            Transform field = Instantiate(fieldPrefab);
            field.transform.SetParent(listParent, false);

            Text btnText = field.GetComponentInChildren<Text>();
            btnText.text = Path.GetFileNameWithoutExtension(file.FullName);

            // A non-empty localized name replaces the raw file name; otherwise the file name is
            // kept.
            string translateText = LocalizationSavesNames.Instance.GetTextFromDict(Path.GetFileNameWithoutExtension(file.FullName));
            if (!string.IsNullOrEmpty(translateText)) {
                btnText.text = translateText;
            }

            btnText.text += "\n<i>" + file.LastWriteTime.ToString(" dd.MM HH:mm") + "</i>";

            // Each listener captures this iteration's path, so every button loads its own file.
            string _path = file.FullName;
            field.GetComponent<Button>().onClick.AddListener(delegate {
                MainMenuManager.Instance.LoadGame(_path);
            });

            listButtons.Add(field.GetComponent<Button>());
        }

        GetComponent<GamepadUIList>().FillButtonsArray(listButtons.ToArray());
    }

    void OnDisable() {
        MainMenuManager.Instance.SetGamepadListActive(true);
    }

    void Update() {
        // Joystick button 9 closes the popup, which runs OnDisable and gives gamepad input back to
        // the main list.
        if(Input.GetKeyDown("joystick button 9")) {
            cacheGameObject.SetActive(false);
        }
    }
}
