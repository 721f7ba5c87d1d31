/*
 * Hides the lock screen once the input field's text equals a fixed string.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockScreen : MyBehaviour {
    [SerializeField]
    InputField field;

    public void ButtonEnter_Click() {
        if(field.text == "tobealone") {
            cacheGameObject.SetActive(false);
        }
    }
}
