using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Для постепенного появления текста.
/// </summary>
public class GraduallyTextWritten : MyBehaviour {
    public static GraduallyTextWritten Instance { get; private set; } 

    [SerializeField]private Text textField;

    void Awake() {
        Instance = this;
        // Starts fully transparent and empty until ShowText is called.
        GetComponent<CanvasGroup>().alpha = 0;
        textField.text = string.Empty;
    }

    /// <summary>
    /// Параметры текста:
    /// Alignment: top-left
    /// Horizontal: wrap (auto) 
    /// Vertical: Overflow
    /// </summary>
    /// <param name="text">Текст</param>
    public void ShowText(string text) {
        // A fade still running would otherwise keep raising alpha. The new text always fades in
        // again from 0.
        StopAllCoroutines();
        textField.text = text;

        //выставляем позицию панеле под длинну текста
        Vector2 tmpSize = cacheRectTransform.sizeDelta;
        // Panel height is the text's preferred height at the current width plus 5 px, e.g. 120
        // becomes 125.
        tmpSize.y = textField.preferredHeight + 5;
        cacheRectTransform.sizeDelta = tmpSize;

        StartCoroutine(CoroutineShowText());
    }

    /// <summary>
    /// Очистить текстовое поле.
    /// </summary>
    public void HideAllText() {
        textField.text = string.Empty;
        StopAllCoroutines();
        GetComponent<CanvasGroup>().alpha = 0f;
    }

    /// <summary>
    /// Вывод текста.
    /// </summary>
    IEnumerator CoroutineShowText() {
        CanvasGroup myCanvasGroup = GetComponent<CanvasGroup>();
        myCanvasGroup.alpha = 0;
        while(myCanvasGroup.alpha < 1f) {
            // Alpha rises by deltaTime, so the fade takes about one second of scaled time.
            myCanvasGroup.alpha += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        myCanvasGroup.alpha = 1f;
    }
}
