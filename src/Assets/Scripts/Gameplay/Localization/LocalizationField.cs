/*
 * Writes the UI string for a serialized key into the cached text component. It refills the text
 * whenever UIText raises its language-update event or SetCustomKey replaces the key. An empty key
 * leaves the text as it is.
 */
using UnityEngine;

public class LocalizationField : MyBehaviour
{
	[SerializeField]
	private string key;

	private void Start()
	{
		UIText.Instance.EventUpdateByNewLanguage.AddListener(FillByKey);
		FillByKey();
	}

	private void FillByKey()
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		cacheUIText.text = UIText.Instance.GetTextFromDict(key);
	}

	// Method for some dynamic text filling
	public void SetCustomKey(string key)
	{
		this.key = key;
		FillByKey();
	}
}
