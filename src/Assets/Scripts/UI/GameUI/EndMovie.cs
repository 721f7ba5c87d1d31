/*
 * Plays the ending sequence. On enable it mutes sound and types the text entries "endMovie0" to
 * "endMovie3" one character at a time, waits 4 seconds after each entry, and then shows the
 * credits. Each coroutine starts the next one, so the entries play strictly in order. Sound is
 * unmuted again on disable or destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndMovie : MyBehaviour
{
    [SerializeField]
    private Text typewriterText;
    [SerializeField]
    private GameObject creditsParent;   // Ссылка на родителя объектов титров

    private int currentTextIndex;  // Текущий индекс сообщения для печатной машинки

    void OnEnable()
    {
        // Отключаем звук
        AudioManager.Instance.SetMutingForEnding(true);
        StartCoroutine(ShowTypewriterText(UIText.Instance.GetTextFromDict("endMovie0")));
    }

    void OnDisable()
    {
        // Включаем звук
        AudioManager.Instance.SetMutingForEnding(false);
    }

    void OnDestroy()
    {
        AudioManager.Instance.SetMutingForEnding(false);
    }

    /// <summary>
    /// Покахать текст "на печатной машинке"
    /// </summary>
    IEnumerator ShowTypewriterText(string content)
    {
        typewriterText.text = string.Empty;
        int nowSymbol = 0;
        while(nowSymbol < content.Length)
        {
            typewriterText.text += content[nowSymbol].ToString();
            // 0.025 s per character is 40 characters a second, so a 200-character entry takes
            // about 5 s to type.
            yield return new WaitForSeconds(0.025f);
            nowSymbol++;
        }
        StartCoroutine(OnEndTypewriter());
    }

    /// <summary>
    /// Когда текст "на печатной машинке" закончился
    /// </summary>
    IEnumerator OnEndTypewriter()
    {
        yield return new WaitForSeconds(4f);
        // The index runs from 0 to 3, so four entries are shown before the credits appear.
        if(currentTextIndex < 3)
        {
            currentTextIndex++;
            StartCoroutine(ShowTypewriterText(UIText.Instance.GetTextFromDict("endMovie" + currentTextIndex)));
        }
        else
        {
            creditsParent.SetActive(true);
        }
    }
}
