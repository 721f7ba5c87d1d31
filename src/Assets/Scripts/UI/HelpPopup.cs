/*
 * Shows a help popup that either lists numbered articles or displays one article's body, switching
 * between the two panels. On Start it builds one button per article and opens the next article in
 * a rotation stored in PlayerPrefs, so each new popup starts on a different article. Article
 * titles and bodies come from localization keys built from the article number.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpPopup : MyBehaviour {
    public enum TypeContent {
        SelectedArticle,
        ArticlesList
    }

    [SerializeField]
    private Transform listParent;

    [SerializeField]
    private Transform listFieldPrefab;

    [SerializeField]
    private Text textSelectedArticle;

    [SerializeField]
    private GameObject parentSelectedArticle;

    [SerializeField]
    private GameObject parentArticlesList;

    /// <summary>
    /// Articles are numbered 1 to 7, and keys such as mainMenuHelp3Head and mainMenuHelp3Body are
    /// looked up for each.
    /// </summary>
    private const int countHelpsArticles = 7;

    private void Start() {
        FillList();
        ButtonArticle_Click(nextArticleNumber);
    }

    private void FillList() {
        for(int i = 1; i <= countHelpsArticles; i++) {
            // The loop variable is copied because a for loop shares one variable across
            // iterations; without the copy, every button would open article 8.
            int _nowArticle = i;
            Transform field = Instantiate(listFieldPrefab);
            field.Find("Text").GetComponent<LocalizationField>().SetCustomKey(string.Format("mainMenuHelp{0}Head", i));
            field.SetParent(listParent, false);
            field.GetComponent<Button>().onClick.AddListener(() => { ButtonArticle_Click(_nowArticle); });
        }
    }

    private void ButtonArticle_Click(int article) {
        ShowContent(TypeContent.SelectedArticle);
        textSelectedArticle.text = UIText.Instance.GetTextFromDict(string.Format("mainMenuHelp{0}Body", article));
    }

    public void ButtonLearnMore_Click() {
        ShowContent(TypeContent.ArticlesList);
    }

    private void ShowContent(TypeContent content) {
        parentArticlesList.SetActive(content == TypeContent.ArticlesList);
        parentSelectedArticle.SetActive(content == TypeContent.SelectedArticle);
    }

    /// <summary>
    /// Порядковый номер следующей статейки.
    /// </summary>
    private int nextArticleNumber {
        get {
            // Reading this property advances and saves the counter: no key gives 1, a stored 3
            // gives 4, and a stored 7 wraps to 1.
            int tmpArtNumb = PlayerPrefs.HasKey("helpPopupNumber") ? PlayerPrefs.GetInt("helpPopupNumber") : 0;
            tmpArtNumb++;
            if(tmpArtNumb > countHelpsArticles) {
                tmpArtNumb = 1;
            }
            PlayerPrefs.SetInt("helpPopupNumber", tmpArtNumb);
            return tmpArtNumb;
        }
    }
}
