/// <summary>
/// Plain data types for dialog trees. A phase holds NPC phrases, and each phrase carries an ID, its
/// text, a PhraseAction and the player answers offered, each pairing a title with a link string.
/// Being structs, they copy by value, but the copies share the same arrays.
/// </summary>
public class DialogTypes
{
	public enum PhraseAction
	{
		Text,
		GiveItem,
		GetItem,
		GiveMoney,
		GetMoney,
		Exit,
		CheckPhase,
		LaunchScript,
		Trading,
		Fix,
		Hill
	}

	public struct DialogPhase
	{
		public DialogPhrase[] Phrases;

		public DialogPhase(DialogPhrase[] phrases)
		{
			Phrases = phrases;
		}
	}

	public struct DialogPhrase
	{
		public string ID;
		public string NPCPhrase;
		public PhraseAction Action;
		public PlayerPhrase[] PlayerAnswers;

		public DialogPhrase(string phraseID, string NPCPhrase, PhraseAction action, PlayerPhrase[] phrases)
		{
			this.ID = phraseID;
			this.NPCPhrase = NPCPhrase;
			this.Action = action;
			this.PlayerAnswers = phrases;
		}
	}

	public struct PlayerPhrase
	{
		public string Title;
		public string Link;

		public PlayerPhrase(string title, string link)
		{
			Title = title;
			Link = link;
		}
	}
}
