// The MainMenu scene: menu buttons, popups (help, load, settings, load progress) and the lock screen over them.
using UnityEngine;
using UnityEngine.UI;
using static Kit;

static class MenuScene
{
	public static void Build()
	{
		// The only camera in the menu, tagged MainCamera, made before the shared services.
		Obj("Main Camera", null, typeof(Camera)).Tag("MainCamera");
		Common.Services();
		// Inactive; it holds the help list field.
		var templates = Obj("Templates", null).Off();
		var canvas = Ui("Canvas", null);

		var menu = Ui("MainMenu", canvas, typeof(MainMenuManager));
		var manager = menu.C<MainMenuManager>();
		// Configured the same way as LevelScene.ListOn, which is private to that class.
		var buttons = Ui("Buttons", menu, typeof(GamepadUIList));
		var list = new[]
		{
			Btn("ButtonNewGame", buttons, manager.ButtonNewGame_Click, "menuNewGame"),
			Btn("ButtonLoadGame", buttons, manager.ButtonLoadGame_Click, "menuLoadGame"),
			Btn("ButtonSettings", buttons, manager.ButtonSettings_Click, "menuSettings"),
			Btn("ButtonHelp", buttons, manager.ButtonHelp_Click, "menuHelp"),
		};
		var gamepadList = buttons.C<GamepadUIList>();
		Set(gamepadList, "targetButtonsList", list);
		Set(gamepadList, "listOrGrid", true);
		Set(gamepadList, "checkedColor", new Color(1f, 0.72f, 0f, 1f));
		var vk = Btn("ButtonVkontakte", menu, manager.ButtonVkontakte_Click);
		// An Animator with no controller assigned.
		vk.gameObject.AddComponent<Animator>();
		Set(manager, "mainUiList", gamepadList);
		Set(manager, "buttonVkontakte", vk.gameObject);
		Set(manager, "buttonBonuses", Ui("ButtonBonuses", menu).transform);

		// Help popup: one tip at a time, or the list of tips.
		var help = Ui("HelpPopup", canvas, typeof(HelpPopup)).Off();
		var articles = Ui("ArticlesList", help);
		var selected = Ui("SelectedArticle", help);
		Btn("ButtonLearnMore", selected, help.C<HelpPopup>().ButtonLearnMore_Click, "menuLearnMore");
		Btn("ButtonClose", help, () => help.SetActive(false), "buttonClose");
		// transform.Find returns null if Btn makes no child named Text, and .gameObject then
		// throws.
		var field = Btn("HelpListField", templates);
		Set(field.transform.Find("Text").gameObject.AddComponent<LocalizationField>(), "key", "");
		Set(help.C<HelpPopup>(), "listParent", Ui("List", articles).transform);
		Set(help.C<HelpPopup>(), "listFieldPrefab", field.transform);
		Set(help.C<HelpPopup>(), "textSelectedArticle", Txt("ArticleText", selected));
		Set(help.C<HelpPopup>(), "parentSelectedArticle", selected);
		Set(help.C<HelpPopup>(), "parentArticlesList", articles);

		// Saves list.
		var load = Ui("LoadGamePopup", canvas, typeof(LoadGamePopup), typeof(GamepadUIList)).Off();
		Label("Title", load, "loadGameTitle");
		Set(load.C<GamepadUIList>(), "listOrGrid", true);
		Set(load.C<LoadGamePopup>(), "listParent", Ui("List", load).transform);
		// Resources.Load returns null if UI/SaveField is not found, and .transform then throws.
		Set(load.C<LoadGamePopup>(), "fieldPrefab", Resources.Load<GameObject>("UI/SaveField").transform);
		Btn("ButtonClose", load, () => load.SetActive(false), "buttonClose");

		// Settings: each button shows its current value.
		var settings = Ui("MenuSettingsPopup", canvas, typeof(MenuSettingsPopup)).Off();
		var popup = settings.C<MenuSettingsPopup>();
		// Five settings, without the sensitivity button the level's stats panel has.
		Set(popup, "graphicValue", Caption(Btn("ButtonGraphic", settings, popup.ButtonGraphic_Click)));
		Set(popup, "musicValue", Caption(Btn("ButtonMusic", settings, popup.ButtonMusic_Click)));
		Set(popup, "languageValue", Caption(Btn("ButtonLanguage", settings, popup.ButtonLanugage_Click)));
		Set(popup, "textMovementControlButton", Caption(Btn("ButtonMovement", settings, popup.ButtonMovementControll_Click)));
		Set(popup, "textRotaionControlButton", Caption(Btn("ButtonRotation", settings, popup.ButtonRotationControll_Click)));
		Btn("ButtonClose", settings, () => settings.SetActive(false), "buttonClose");

		// The reverse of the level: the progress object starts off while its LoadScreen is active.
		var progress = Ui("LoadLevelProgress", canvas, typeof(LoadLevelProgress)).Off();
		var screen = Ui("LoadScreen", progress);
		Label("Label", screen, "loading");
		Set(progress.C<LoadLevelProgress>(), "loadGame", screen);
		Set(progress.C<LoadLevelProgress>(), "pbValue", Img("ProgressBar", screen, 0f));

		// The lock screen covers the whole menu until the right word is entered.
		var lockScreen = Ui("LockScreen", canvas, typeof(Image), typeof(LockScreen));
		Label("Title", lockScreen, "lockScreenTitle");
		var input = Ui("field", lockScreen, typeof(Image), typeof(InputField));
		Set(lockScreen.C<LockScreen>(), "field", input.C<InputField>());
		Btn("ButtonEnter", lockScreen, lockScreen.C<LockScreen>().ButtonEnter_Click, "lockScreenEnter");
	}
}
