/*
 * Freezes the game while shown; joystick button 9 hides it, and hiding unfreezes the game.
 */
using UnityEngine;

public class PopupGamepadTutorial : MyBehaviour 
{
	void OnEnable()
	{
		GameManager.Instance.FreezeGame = true;
	}

	void Update()
	{
		if (Input.GetKeyDown ("joystick button 9")) 
		{
			cacheGameObject.SetActive (false);
		}
	}

	void OnDisable()
	{
		GameManager.Instance.FreezeGame = false;
	}
}
