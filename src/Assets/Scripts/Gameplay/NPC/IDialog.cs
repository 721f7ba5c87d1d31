/// <summary>
/// Contract for dialog characters: load phrases, fetch one by link, report name and trading schema.
/// </summary>
public interface IDialog
{
    void LoadDialogPhrases();

    DialogTypes.DialogPhrase GetDialogPhrase(string phraseLink);

    bool CapableDialog();

    string CharacterName();

    string TradingSchemaName();
}
