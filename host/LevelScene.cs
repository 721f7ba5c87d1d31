// The parts every level scene holds: services, managers, the player, the HUD with its screens, the story manager.
using System;
using System.Collections.Generic;
using System.Reflection;
using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// Shared by MenuScene.Build and LevelScene.Build; each calls Services once, before it builds its
/// own UI.
/// </summary>
static class Common
{
	// Localization dictionaries, sound and analytics: in the menu and in every level.
	public static void Services()
	{
		// A single root object carries all six localization components, so every dictionary lives
		// on the same GameObject.
		Obj("Localization", null, typeof(UIText), typeof(HelpText), typeof(ItemsText), typeof(NamesText), typeof(NotepadText), typeof(LocalizationSavesNames));
		var audio = Obj("AudioManager", null, typeof(AudioManager));
		// The two audio sources are children of the AudioManager object, and each is passed to its
		// own field. UI sounds and effects therefore play on separate sources.
		Set(audio.C<AudioManager>(), "sourceUI", Obj("SourceUI", audio, typeof(AudioSource)).C<AudioSource>());
		Set(audio.C<AudioManager>(), "sourceSFX", Obj("SourceSFX", audio, typeof(AudioSource)).C<AudioSource>());
		// The helper and the analytics component share one object, and the helper is handed that
		// same component by Set.
		var analytics = Obj("AnalyticsHelper", null, typeof(GoogleAnalyticsV4), typeof(AnalyticsHelper));
		Set(analytics.C<AnalyticsHelper>(), "googleAnalytics", analytics.C<GoogleAnalyticsV4>());
	}
}

// What a level builder made, for the level's own part.
class Level
{
	/// <summary>
	/// Stored by LevelScene.Build exactly as passed in.
	/// </summary>
	public string Scene;
	/// <summary>
	/// The height of the ground's top face; Build places the ground box from it.
	/// </summary>
	public float Ground;
	/// <summary>
	/// Player, Camera and AnimationCamera are set in BuildPlayer. Canvas and Hud are set in
	/// BuildHud, Blackout in BuildScreens, and Templates, World and Story in Build.
	/// </summary>
	public GameObject Player, Camera, Canvas, Hud, Templates, Story, AnimationCamera, Blackout, World;
	public GameUIManager Gui;
	public GameTimeManager Time;
	public MinimapManager Minimap;
	/// <summary>
	/// Objects found by key after building. BuildHud stores ButtonInventory, and BuildScreens
	/// stores SleepEffect, which Build reads back for the sleep manager. Reading a key before it is
	/// stored throws KeyNotFoundException.
	/// </summary>
	public readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();
}

/// <summary>
/// Build is the entry point and fixes the order: BuildPlayer, then BuildHud, which ends by calling
/// BuildScreens. The HUD and screens read l.Camera, l.Player and their components, so the player
/// must exist first.
/// </summary>
static class LevelScene
{
	// GameManager is internal to the game's assembly.
	static readonly Type GameManagerType = typeof(PlayerStats).Assembly.GetType("GameManager");

	/// <summary>
	/// Returns the Level with its references filled. start is where the player is placed, and
	/// ground is the height the ground's top face sits at.
	/// </summary>
	public static Level Build(string scene, float ground, Vector3 start)
	{
		var l = new Level { Scene = scene, Ground = ground };
		// The manager that loads the save into the scene starts first: the spawn zones' Start clears what it loaded in their excluded phases.
		Obj("LoadGameManager", null, typeof(LoadGameManager));
		Common.Services();
		// Templates is switched off, so everything made under it stays inactive in the hierarchy:
		// the hit effect, the player bullet and the notepad field.
		l.Templates = Obj("Templates", null).Off();

		// World: light, ground (tag Terrain: step sounds by zone), the collections the code finds by name.
		var light = Obj("Directional Light", null, typeof(Light)).Rot(50f, -30f, 0f);
		l.World = Obj("World", null);
		// A box 10 high centred at ground - 5 has its top face exactly at ground. For example,
		// ground 0 gives a slab from -10 to 0, 2000 by 2000 and centred on the start's x and z.
		Obj("Ground", l.World).Tag("Terrain").At(start.x, ground - 5f, start.z).Box(2000f, 10f, 2000f, false);
		Obj("ItemsCollection", null);
		Obj("NPCSpawner", null, typeof(NPCSpawner));

		// Kept in l.Time because BuildPlayer later hands the time manager the player's torch.
		var time = l.Time = Obj("GameTimeManager", null, typeof(GameTimeManager)).C<GameTimeManager>();
		Set(time, "directionLight", light.C<Light>());
		Set(time, "skyboxMat", RenderSettings.skybox = new Material());   // the scene's skybox, which the manager blends
		// One lightmap tint and one fog colour per time of day, morning to night, all fully
		// opaque.
		Set(time, "morningLightmap", new Color(0.85f, 0.7f, 0.6f, 1f));
		Set(time, "dayLightmap", new Color(1f, 1f, 1f, 1f));
		Set(time, "eveningLightmap", new Color(0.8f, 0.55f, 0.45f, 1f));
		Set(time, "nightLightmap", new Color(0.25f, 0.25f, 0.4f, 1f));
		Set(time, "morningFog", new Color(0.7f, 0.65f, 0.6f, 1f));
		Set(time, "dayFog", new Color(0.75f, 0.78f, 0.8f, 1f));
		Set(time, "eveningFog", new Color(0.55f, 0.4f, 0.35f, 1f));
		Set(time, "nightFog", new Color(0.1f, 0.1f, 0.15f, 1f));
		// The level's baked lightmap (plain white here), which the blender tints by the hour.
		var lightmap = new Texture2D(2, 2);
		// SetPixels needs width × height colours, here 2 × 2 = 4.
		lightmap.SetPixels(new[] { Color.white, Color.white, Color.white, Color.white });
		// Only lightmapFar is set, in a one-entry array, so this texture is the scene's sole
		// lightmap at index 0.
		LightmapSettings.lightmaps = new[] { new LightmapData { lightmapFar = lightmap } };
		// Made after the lightmap array is in place.
		Obj("LightmapBlender", null, typeof(LightmapBlender));

		var sound = Obj("SoundManager", null, typeof(SoundManager));
		var theme = Obj("BackTheme", sound, typeof(AudioSource)).C<AudioSource>();
		// Only the theme source loops; the background-effects source keeps its defaults.
		theme.loop = true;
		Set(sound.C<SoundManager>(), "sourceBackTheme", theme);
		Set(sound.C<SoundManager>(), "sourceBackgroundEffects", Obj("BackEffects", sound, typeof(AudioSource)).C<AudioSource>());
		// Each area theme gets a clip named after its field, 120 s long; backSFX gets one 4 s
		// clip.
		foreach (var field in new[] { "villageTheme", "forestTheme", "swampTheme", "caveTheme", "sawmillTheme" })
			Set(sound.C<SoundManager>(), field, new AudioClip { name = field, length = 120f });
		Set(sound.C<SoundManager>(), "backSFX", new[] { new AudioClip { name = "backSFX", length = 4f } });

		Obj("ScreenshotManager", null, typeof(ScreenshotManager));
		l.Minimap = Obj("MinimapManager", null, typeof(MinimapManager)).C<MinimapManager>();

		// BuildPlayer must come before BuildHud, which reads l.Camera, l.Player and the
		// MoveControl on the camera.
		BuildPlayer(l, start);
		BuildHud(l);
		l.Story = Obj("StoryManager", null, typeof(StoryManager));
		var sleep = Obj("SleepManager", null, typeof(SleepManager)).C<SleepManager>();
		// sleepEffect is the SleepEffect object BuildScreens stored in Named, so this lookup only
		// works after BuildHud.
		Set(sleep, "sleepLength", 2f);
		Set(sleep, "sleepEffect", l.Named["SleepEffect"]);
		return l;
	}

	/// <summary>
	/// Builds the player root, its camera with all player-side managers, the weapon models, the
	/// wake-up camera and the step sounds. It expects l.Time to be set already.
	/// </summary>
	static void BuildPlayer(Level l, Vector3 start)
	{
		// The player root holds the character controller; the managers sit on its camera (code uses their parent as the player).
		var player = l.Player = Obj("Player", null, typeof(CharacterController), typeof(RotateToEnemy)).Tag("Player").Layer(10).At(start.x, start.y + 1f, start.z);
		var controller = player.C<CharacterController>();
		// The controller's centre is at the root, so its bottom is 1 - 0.9 = 0.1 above start.y.
		controller.height = 1.8f;
		controller.radius = 0.4f;
		// Every player-side manager shares the camera object. GameManager is added through the
		// reflected type because it cannot be named here.
		var cam = l.Camera = Obj("Main Camera", player, typeof(Camera), GameManagerType, typeof(PlayerStats), typeof(SaveGameManager),
			typeof(ItemsManager), typeof(WeaponController), typeof(RayCastManager), typeof(GamepadController), typeof(MoveControl)).Tag("MainCamera");
		// Eye height 0.7 above the root, which is 1.7 above start.y.
		cam.transform.localPosition = new Vector3(0f, 0.7f, 0f);
		cam.Anim("Walk", "Walk:0.6>Walk");
		// Components of the reflected type are fetched with GetComponent(Type), since the generic
		// C<T> needs a type named at compile time.
		Set(cam.GetComponent(GameManagerType), "mainCamera", cam.C<Camera>());
		Set(cam.GetComponent(GameManagerType), "fogPlane", Obj("FogPlane", cam).transform);
		Set(cam.C<PlayerStats>(), "agilityForGameMinute", 0.1f);
		Set(cam.C<PlayerStats>(), "minGameHoursForSleep", 8);
		Set(cam.C<PlayerStats>(), "clipsBlow", new[] { new AudioClip { name = "blow" } });
		// The items manager starts with a fresh InventoryContent.
		Set(cam.C<ItemsManager>(), "ItemsInInventory", new InventoryContent());
		Set(cam.C<RayCastManager>(), "rayLength", 3f);
		// RotateToEnemy sits on the root but is given the camera's transform, with 4 as its
		// distance.
		Set(player.C<RotateToEnemy>(), "distanceToRotate", 4f);
		Set(player.C<RotateToEnemy>(), "camera", cam.transform);
		// The torch is a child of the camera and starts off. It goes to the time manager, which is
		// why Build creates l.Time before calling here.
		Set(l.Time, "playerTorch", Obj("Torch", cam, typeof(Light)).Off());

		// Weapon models in front of the camera, one per weapon item, named by its ID.
		var weapons = Obj("WeaponCamera", cam, typeof(Camera));
		var weapon = cam.C<WeaponController>();
		Set(weapon, "WeaponCamera", weapons.transform);
		Set(weapon, "clipsSwing", new[] { new AudioClip { name = "swing", length = 0.5f } });
		Set(weapon, "audioClipsHit", new[] { new AudioClip { name = "hit" } });
		// Under the inactive Templates, with two child effects in the order Bullet, Weapon.
		var hit = Obj("HitObjectEffect", l.Templates, typeof(HitObjectEffect));
		Set(hit.C<HitObjectEffect>(), "effects", new[] { Obj("Bullet", hit), Obj("Weapon", hit) });
		Set(weapon, "hitEffectPrefab", hit.C<HitObjectEffect>());
		// Also a template: a 0.05-radius sphere collider on a rigidbody.
		var bullet = Obj("PlayerBullet", l.Templates, typeof(Rigidbody), typeof(SphereCollider), typeof(PlayerBullet));
		bullet.C<SphereCollider>().radius = 0.05f;
		bullet.C<Rigidbody>().useGravity = false;   // it flies straight by its script
		// Scans every GameObject in a Resources Items folder. Only those with a Weapon component
		// get a model, named by its ID under the weapon camera.
		foreach (var item in Resources.LoadAll<GameObject>("Items"))
		{
			var w = item.GetComponent<Weapon>();
			if (w == null)
				continue;
			var model = Obj(w.ID, weapons, typeof(MeshRenderer));
			model.Anim("Idle", "Attack:0.4>Idle", "Fix:1.5>Idle");
			// Ranged weapons also get a controller wired to a muzzle pivot, the shared bullet
			// template and two animators; other weapons get only the model.
			if (w is Ranged)
			{
				var ranged = model.AddComponent<RangedWeaponController>();
				var pivot = Obj("Pivot", model).transform;
				pivot.localPosition = new Vector3(0f, 0f, 0.6f);   // the muzzle, in front of the body
				Set(ranged, "startPivot", pivot);
				Set(ranged, "bulletPrefab", bullet.transform);
				Set(ranged, "normalizedTimeToStartBullet", 0.3f);
				// The Animator read back here is the one Anim added to the model above.
				Set(ranged, "animatorIdle", model.C<Animator>());
				// the shot plays on the weapon's moving part while the idle animator is off
				Set(ranged, "animatorsAttack", new[] { Obj("String", model).Anim("Idle", "Attack:0.6>Idle") });
			}
		}

		// The wake-up view the first quest step plays.
		l.AnimationCamera = Obj("AnimationCamera", player, typeof(Camera)).Off();
		l.AnimationCamera.Anim("WakeUp", "WakeUp:3>Idle");

		// Step sounds: a ray down from the body's centre finds the surface.
		var steps = Obj("Steps", player, typeof(AudioSource), typeof(SoundStepsManager));
		// SoundBySurface is non-public, so a List of it is made by reflection with MakeGenericType
		// and filled through the non-generic IList.
		var bySurface = typeof(SoundStepsManager).GetNestedType("SoundBySurface", BindingFlags.NonPublic);
		var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(bySurface));
		// Adds one entry per TypeTerrainZone value, each with a single 0.5 s clip named "step"
		// plus the value's name. A new enum value gets an entry without other changes.
		foreach (SoundStepsManager.TypeTerrainZone zone in Enum.GetValues(typeof(SoundStepsManager.TypeTerrainZone)))
			list.Add(New(bySurface, "surfaceType", zone, "audioClipsForSteps", new[] { new AudioClip { name = "step" + zone, length = 0.5f } }));
		Set(steps.C<SoundStepsManager>(), "soundsForDifferentSurfaces", list);
	}

	/// <summary>
	/// An Image-plus-Button slot with a fully transparent Icon child, and a Count text only when
	/// count is true. It returns the Transform, so callers needing the Button call GetComponent.
	/// </summary>
	static Transform Slot(string name, GameObject parent, bool count)
	{
		var slot = Ui(name, parent, typeof(Image), typeof(Button));
		Img("Icon", slot).color = new Color(1f, 1f, 1f, 0f);
		if (count)
			Txt("Count", slot);
		return slot.transform;
	}

	/// <summary>
	/// Names the slots Slot1 to Slotn, 1-based; the corpse grid relies on these names. n = 0 gives
	/// an empty array.
	/// </summary>
	static Button[] Slots(GameObject parent, int n, bool count)
	{
		var buttons = new Button[n];
		for (int i = 0; i < n; i++)
			buttons[i] = Slot("Slot" + (i + 1), parent, count).GetComponent<Button>();
		return buttons;
	}

	// A gamepad list over the buttons of a container, on an object of its own beside it (the code walks the container's children).
	static GamepadUIList List(GameObject container, Button[] buttons)
	{
		// The new object is named after the container plus "List" and is parented to the
		// container's parent; for example, Bag gives BagList beside Bag. A container at the scene
		// root has no parent, and this then throws.
		return ListOn(Ui(container.name + "List", container.transform.parent.gameObject), buttons);
	}

	/// <summary>
	/// Every list made here uses listOrGrid true and the same amber highlight (1, 0.72, 0).
	/// </summary>
	static GamepadUIList ListOn(GameObject go, Button[] buttons)
	{
		var list = go.AddComponent<GamepadUIList>();
		Set(list, "targetButtonsList", buttons);
		Set(list, "listOrGrid", true);
		Set(list, "checkedColor", new Color(1f, 0.72f, 0f, 1f));
		return list;
	}

	/// <summary>
	/// Builds the HUD under the canvas, wires it into the GUI manager and MoveControl, then hands
	/// the three screen buttons to BuildScreens.
	/// </summary>
	static void BuildHud(Level l)
	{
		// The canvas is seen by the UI camera at the distance where a unit is a pixel of a 720-high screen (its centre at the origin).
		var uiCamera = Obj("UICamera", null, typeof(Camera)).At(0f, 0f, -360f / Mathf.Tan(30f * Mathf.Deg2Rad));
		var canvas = l.Canvas = Ui("Canvas", null, typeof(GameUIManager));
		var gui = l.Gui = canvas.C<GameUIManager>();
		var hud = l.Hud = Ui("HUD", canvas);
		var cam = l.Camera;
		Set(gui, "uiCamera", uiCamera.C<Camera>());
		// playerCamera is assigned directly rather than through Set.
		gui.playerCamera = cam.C<Camera>();

		// Clock, health, weapon state, ammo, messages.
		Set(gui, "textTime", Txt("TextTime", hud));
		Set(gui, "textDate", Txt("TextDate", hud));
		Set(gui, "healthLine", Img("HealthLine", Ui("Health", hud)));
		Set(gui, "stateLine", Img("StateLine", Ui("WeaponState", hud)));
		Set(gui, "countAmmo", Txt("CountAmmo", hud));
		Set(gui, "helpFocusedAction", Txt("HelpFocused", hud));
		var free = Txt("FreeExperience", hud);
		// The GUI manager gets this text's GameObject, while AddedScores below is passed as the
		// Text itself.
		Set(gui, "freeExperiencePoints", free.gameObject);
		Set(gui, "hungerIcon", Img("HungerIcon", hud).gameObject.Off());
		Set(gui, "landedZone", Img("LandedZone", hud).gameObject.Off());
		Set(gui, "breakMessage", Label("BreakMessage", hud, "weaponBroken").gameObject.Off());
		var added = Txt("AddedScores", hud);
		added.gameObject.SetActive(false);
		Set(gui, "addedScoresText", added);
		Set(gui, "newLevelMessage", Label("NewLevelMessage", hud, "newLevel").gameObject.Off());
		Set(gui, "helpPointer", Img("HelpPointer", hud).gameObject.Off().transform);
		Set(gui, "bloodHit", Img("BloodHit", hud).gameObject.Off());
		var damage = Img("HitDamage", hud);
		damage.gameObject.Anim("Idle", "Damage:0.5>Idle");
		Set(gui, "hitDamageAnim", damage.GetComponent<Animator>());
		// The same HitDamage image supplies both the animator and the image fields.
		Set(gui, "hitDamageImage", damage);
		Set(gui, "bloodMarks", new[] { new Sprite { name = "blood" } });

		// Buttons of the HUD.
		var action = Btn("ActionButton", hud);
		// No listener is added here; the action button is handed over as a GameObject.
		Set(gui, "actionButton", action.gameObject);
		var sleepButton = Btn("SleepButton", hud, null, "sleepButton").gameObject.Off();
		Set(gui, "sleepButton", sleepButton);
		var sleepText = Label("SleepText", hud, "sleepUnavailable");
		sleepText.gameObject.SetActive(false);
		Set(gui, "sleepText", sleepText);
		// ButtonAttack and ButtonChangeSlot call the GUI manager's handlers directly. The slot
		// switch starts hidden, with captions "1" and "2".
		Btn("ButtonAttack", hud, gui.ButtonAttack_Click);
		var change = Btn("ButtonChangeSlot", hud, gui.ButtonChangeSlot_Click).gameObject.Off();
		Set(gui, "buttonChangeSlot", change);
		Set(gui, "textChangeSlotFirst", Txt("Slot1Text", change, "1"));
		Set(gui, "textChangeSlotSecond", Txt("Slot2Text", change, "2"));
		// The inventory, map and notepad buttons get their listeners in BuildScreens, which
		// receives them as arguments.
		var inventoryButton = Btn("ButtonInventory", hud);
		var mapButton = Btn("ButtonMap", hud);
		var notepadButton = Btn("ButtonNotepad", hud);
		Set(gui, "notepadMarkAnimator", notepadButton.gameObject.Anim("Idle", "Mark:1>Mark"));
		// Only sets VisiblePlayerStatsScreen; the stats panel's close button sets it back to
		// false.
		Btn("ButtonStats", hud, () => gui.VisiblePlayerStatsScreen = true);
		var tutorialButton = Btn("ButtonTutorial", hud, gui.ShowTutorialUIGamepad);
		Set(gui, "animatorTutorialButton", tutorialButton.gameObject.Anim("Pulse", "Pulse:1>Pulse"));
		l.Named["ButtonInventory"] = inventoryButton.gameObject;

		// Movement and rotation controls (the scheme chosen in the settings is shown).
		var arrows = Ui("MovementArrows", hud).At(-500f, -220f, 0f);
		var move = cam.C<MoveControl>();
		foreach (var arrow in new[] { "Front", "Back", "Left", "Right" })
		{
			var button = Ui("Arrow" + arrow, arrows, typeof(Image), typeof(MoveButton)).C<MoveButton>();
			// Each arrow is a 60-unit square offset 70 from the block's centre: up, down, left or
			// right.
			button.transform.localPosition = arrow == "Front" ? new Vector3(0f, 70f, 0f) : arrow == "Back" ? new Vector3(0f, -70f, 0f)
				: arrow == "Left" ? new Vector3(-70f, 0f, 0f) : new Vector3(70f, 0f, 0f);
			((RectTransform)button.transform).sizeDelta = new Vector2(60f, 60f);
			// A new UnityEvent is created so the listener can be added. Each press sets the
			// matching MoveControl flag to true, and nothing here clears it.
			button.pressEvent = new UnityEvent();
			var dir = arrow;
			button.pressEvent.AddListener(() =>
			{
				if (dir == "Front") move.MovedFront = true;
				if (dir == "Back") move.MovedBack = true;
				if (dir == "Left") move.MovedLeft = true;
				if (dir == "Right") move.MovedRight = true;
			});
		}
		// Both joysticks sit at y -220, movement at x -500 and rotation at x 500.
		var moveJoystick = Stick("MovementJoystick", hud, -500f);
		var rotateJoystick = Stick("RotationJoystick", hud, 500f);
		// The touch area spans x 0 to 640 and the full 720 height.
		var area = Ui("RotationArea", hud, typeof(Image), typeof(RotationArea)).At(320f, 0f, 0f);
		((RectTransform)area.transform).sizeDelta = new Vector2(640f, 720f);
		// All three schemes are built and handed over, and MoveControl gets the same joysticks and
		// area.
		Set(gui, "controllMovementArrows", arrows);
		Set(gui, "controllMovementJoystick", moveJoystick.gameObject);
		Set(gui, "controllRotationJoystick", rotateJoystick.gameObject);
		Set(gui, "controllRotationArea", area);
		// MoveControl moves the player's CharacterController and turns the camera.
		Set(move, "movedCharacterController", l.Player.C<CharacterController>());
		Set(move, "rotatedCamera", cam.transform);
		Set(move, "movementJoystick", moveJoystick);
		Set(move, "rotationJoystick", rotateJoystick);
		Set(move, "rotationArea", area.C<RotationArea>());

		var fps = Ui("FPS", hud, typeof(Text), typeof(FPSCount));
		// One FPS text is shared by FPSCount and the GUI manager.
		Set(fps.C<FPSCount>(), "TextBox", fps.C<Text>());
		Set(gui, "fpsCount", fps.C<Text>());

		var minimap = Ui("Minimap", hud, typeof(MinimapCanvas)).C<MinimapCanvas>();
		MapImage(minimap, 200f);

		var hints = Ui("Hint", hud, typeof(CanvasGroup), typeof(GraduallyTextWritten));
		((RectTransform)hints.transform).sizeDelta = new Vector2(600f, 60f);
		var hintText = Txt("HintText", hints);
		((RectTransform)hintText.transform).sizeDelta = new Vector2(600f, 60f);
		Set(hints.C<GraduallyTextWritten>(), "textField", hintText);

		BuildScreens(l, inventoryButton, mapButton, notepadButton);
	}

	/// <summary>
	/// A 200-unit square joystick at y -220. The stick image is its child, limited to 60 from the
	/// centre.
	/// </summary>
	static Joystick Stick(string name, GameObject parent, float x)
	{
		var go = Ui(name, parent, typeof(Image), typeof(Joystick)).At(x, -220f, 0f);
		((RectTransform)go.transform).sizeDelta = new Vector2(200f, 200f);
		Set(go.C<Joystick>(), "maxDistanceFromCenter", 60f);
		Set(go.C<Joystick>(), "joystick", Img("Stick", go).transform);
		return go.C<Joystick>();
	}

	/// <summary>
	/// Each screen pairs a component object with a panel or popup that starts off. GUI fields, list
	/// wiring and button listeners are set as each screen is built, and the gamepad controller is
	/// wired last.
	/// </summary>
	static void BuildScreens(Level l, Button inventoryButton, Button mapButton, Button notepadButton)
	{
		var canvas = l.Canvas;
		var gui = l.Gui;

		// Inventory: bag (20), slots, belt (10), the selected item and its actions.
		var inv = Ui("InventoryScreen", canvas, typeof(InventoryScreen)).C<InventoryScreen>();
		// The InventoryScreen object stays active, so its component runs, while its panel starts
		// hidden.
		var panel = Ui("InventoryPanel", inv.gameObject).Off();
		Label("Title", panel, "inventoryTitle");
		var bag = Ui("Bag", panel);
		// The bag has 20 slots with count texts, the belt 10 without.
		var bagButtons = Slots(bag, 20, true);
		var slots = Ui("Slots", panel);
		var slotButtons = new[] { Slot("Outfit", slots, false), Slot("Weapon1", slots, false), Slot("Weapon2", slots, false) };
		var belt = Ui("Belt", panel);
		var beltButtons = Slots(belt, 10, false);
		var selected = Ui("Selected", panel);
		Txt("Name", selected);
		Txt("Description", selected);
		Txt("Cost", selected);
		Img("State", Ui("StateProgressBar", selected), 0f);
		var desc = Ui("DescButtons", panel);
		var d1 = Btn("DescButton1", desc);
		var d2 = Btn("DescButton2", desc);
		var d3 = Btn("DescButton3", desc);
		Set(inv, "inventoryPanel", panel);
		Set(inv, "clipOpenInv", new AudioClip { name = "clipOpenInv", length = 0.5f });
		Set(inv, "inventoryMessage", Txt("InventoryMessage", inv.gameObject).gameObject.Off());
		Set(inv, "bagContent", bag.transform);
		Set(inv, "slotsContent", slots.transform);
		Set(inv, "beltContent", belt.transform);
		Set(inv, "selectedContent", selected.transform);
		Set(inv, "gamepadHelp", Ui("GamepadHelp", panel).Off());
		Set(inv, "descButton1", d1);
		Set(inv, "descButton2", d2);
		Set(inv, "descButton3", d3);
		// The four lists, in the order bag, slots, description buttons, belt, each sit beside
		// their container inside the panel. The slot Transforms are converted to their Buttons.
		Set(inv, "gamepadUILists", new[] { List(bag, bagButtons), List(slots, System.Array.ConvertAll(slotButtons, t => t.GetComponent<Button>())), List(desc, new[] { d1, d2, d3 }), List(belt, beltButtons) });
		// Close sets Visbily to false; the HUD inventory button sets it to true.
		Btn("ButtonClose", panel, () => inv.Visbily = false, "buttonClose");
		inventoryButton.onClick.AddListener(() => inv.Visbily = true);

		// Dialog: the NPC's name, the history, numbered answers.
		var dialog = Ui("DialogScreen", canvas, typeof(DialogScreen)).C<DialogScreen>();
		var dialogPanel = Ui("DialogPanel", dialog.gameObject).Off();
		Set(dialog, "dialogScreen", dialogPanel);
		Set(dialog, "npcName", Txt("NpcName", dialogPanel));
		Set(dialog, "dialogHisory", Txt("History", dialogPanel));
		var answers = Ui("Answers", dialogPanel);
		// Six answer buttons, named Answer1 to Answer6; their list sits beside Answers inside the
		// dialog panel.
		var answerButtons = new Button[6];
		for (int i = 0; i < answerButtons.Length; i++)
			answerButtons[i] = Btn("Answer" + (i + 1), answers);
		Set(dialog, "playerAnswers", answers.transform);
		Set(dialog, "gamepadUIList", List(answers, answerButtons));

		// Trading: the trader's range, the player's bag, the selected item, the rewarded-ad offer.
		var trading = Ui("TradingScreen", canvas, typeof(TradingScreen)).C<TradingScreen>();
		var tradingPanel = Ui("TradingPanel", trading.gameObject).Off();
		Label("Title", tradingPanel, "tradingTitle");
		Set(trading, "tradingScreen", tradingPanel);
		Set(trading, "traderName", Txt("TraderName", tradingPanel));
		Set(trading, "traderMoney", Txt("TraderMoney", tradingPanel));
		Set(trading, "playerMoney", Txt("PlayerMoney", tradingPanel));
		Set(trading, "alert", Txt("Alert", tradingPanel));
		var traderItems = Ui("TraderItems", tradingPanel);
		// The trader's 20 slots have no counts and the player's 20 have counts. The screen gets
		// only the two containers, not the buttons.
		Slots(traderItems, 20, false);
		var playerItems = Ui("PlayerItems", tradingPanel);
		Slots(playerItems, 20, true);
		Set(trading, "traderItems", traderItems.transform);
		Set(trading, "playerItems", playerItems.transform);
		Set(trading, "itemName", Txt("ItemName", tradingPanel));
		Set(trading, "itemDescription", Txt("ItemDescription", tradingPanel));
		Set(trading, "itemCost", Txt("ItemCost", tradingPanel));
		Set(trading, "itemIcon", Img("ItemIcon", tradingPanel));
		Set(trading, "actionSelected", Btn("ActionSelected", tradingPanel));
		Set(trading, "countItems", Txt("CountItems", tradingPanel));
		// The count buttons call the trading screen's own methods and are handed over as
		// GameObjects.
		Set(trading, "minCount", Btn("MinCount", tradingPanel, trading.MinItemsCount).gameObject);
		Set(trading, "plusCount", Btn("PlusCount", tradingPanel, trading.PlusItemsCount).gameObject);
		var ads = Ui("AdsProposition", tradingPanel);
		Set(trading, "adsPropositionContent", ads);
		Set(trading, "adsRemaningCaption", Txt("AdsRemaining", ads).gameObject);
		Set(trading, "adsButtonShow", Btn("AdsButton", ads, trading.ButtonAdsForMoney_Click).gameObject);
		var adsResult = Ui("AdsResult", tradingPanel).Off();
		Txt("Description", adsResult);
		Set(trading, "adsResultContent", adsResult);
		// White while the ad button is usable, gray when it is not.
		Set(trading, "adsButtonColorAvailable", Color.white);
		Set(trading, "adsButtonColorUnavailable", Color.gray);
		Btn("ButtonClose", tradingPanel, trading.Close, "buttonClose");

		// Looting a corpse.
		var corpse = Ui("CorpseItemsPanel", canvas, typeof(CorpseItemsPanel)).C<CorpseItemsPanel>();
		var corpsePopup = Ui("CorpsePopup", corpse.gameObject).Off();
		Label("Title", corpsePopup, "corpseTitle");
		var corpsePanel = Ui("CorpsePanel", corpsePopup);
		Img("Value", Ui("Icon", corpsePanel));
		Txt("SelectedInfo", corpsePanel);
		var corpseBag = Ui("Bag", corpsePanel);
		Slots(corpseBag, 10, false);
		// The grid is not made through ListOn. It names its rows by slot name, two rows of five,
		// so it depends on Slots naming Slot1 to Slot10 under corpseBag.
		var grid = Ui("BagGrid", corpsePanel).AddComponent<GamepadUIList>();
		Set(grid, "targetButtonsGridParrent", corpseBag.transform);
		Set(grid, "targetButtonsGridNamesRows", new[] { "Slot1,Slot2,Slot3,Slot4,Slot5", "Slot6,Slot7,Slot8,Slot9,Slot10" });
		Set(grid, "checkedColor", new Color(1f, 0.72f, 0f, 1f));
		Set(corpse, "corpsesPanel", corpsePanel.transform);
		Set(corpse, "buttonPickItem", Btn("ButtonTake", corpsePopup, corpse.PickItem, "corpseTake"));
		Set(corpse, "buttonClosePopup", Btn("ButtonClose", corpsePopup, corpse.Hide, "buttonClose"));
		Set(corpse, "gamepadHelp", Ui("GamepadHelp", corpsePopup).Off());
		Set(corpse, "gamepadListGrid", grid);

		// Repair of the equipped items.
		var fix = Ui("FixPopup", canvas, typeof(FixPopup)).Off();
		Label("Title", fix, "fixPopupTitle");
		// Three slots as Transforms, in the order first weapon, second weapon, outfit.
		Set(fix.C<FixPopup>(), "itemsForFix", new[] { Slot("FixSlot1", fix, false), Slot("FixSlot2", fix, false), Slot("FixOutfit", fix, false) });
		var fixSelected = Ui("SelectedDescription", fix);
		Set(fix.C<FixPopup>(), "selctedDescription", fixSelected);
		Set(fix.C<FixPopup>(), "iconSelected", Img("IconSelected", fixSelected));
		Set(fix.C<FixPopup>(), "nameSelected", Txt("NameSelected", fixSelected));
		Set(fix.C<FixPopup>(), "costSelected", Txt("CostSelected", fixSelected));
		Set(fix.C<FixPopup>(), "stateProgresBar", Img("StateBar", fixSelected));
		var fixButton = Btn("ButtonFix", fixSelected, fix.C<FixPopup>().ButtonFix_Click, "fixButton");
		Set(fix.C<FixPopup>(), "fixButton", fixButton.gameObject);
		Set(fix.C<FixPopup>(), "unselectedMessage", Ui("UnselectedMessage", fix));
		Btn("ButtonClose", fix, () => gui.FixPopupVisible = false, "buttonClose");
		Set(gui, "fixPopup", fix);

		// Notepad: one field per story phase reached.
		var notepad = Ui("NotepadScreen", canvas, typeof(NotepadScreen)).C<NotepadScreen>();
		var notepadPanel = Ui("NotepadPanel", notepad.gameObject).Off();
		Label("Title", notepadPanel, "notepadTitle");
		var scroll = Ui("ScrollView", notepadPanel, typeof(ScrollRect));
		Set(notepad, "notepadScreen", notepadPanel);
		Set(notepad, "parentOfFields", Ui("Content", scroll).transform);
		// The field template sits under the inactive Templates; the notepad gets its Transform.
		Set(notepad, "fieldOfNotepad", Txt("NotepadField", l.Templates).transform);
		Set(notepad, "notepadScrollRect", scroll.C<ScrollRect>());
		Set(notepad, "notepadScrollRectTransform", scroll.transform);
		Btn("ButtonClose", notepadPanel, notepad.BtnCloseNotepad_Click, "buttonClose");
		notepadButton.onClick.AddListener(notepad.BtnOpenNotepad_Click);

		// The big map.
		var bigMap = Ui("BigMapPopup", canvas, typeof(BigMapPopup)).Off().C<BigMapPopup>();
		Set(bigMap, "locationName", Txt("LocationName", bigMap.gameObject));
		MapImage(bigMap, 512f);
		Btn("ButtonClose", bigMap.gameObject, bigMap.ClosePopup, "buttonClose");
		mapButton.onClick.AddListener(bigMap.OpenPopup);

		// Player stats and in-level settings.
		var stats = Ui("PlayerStatsPanel", canvas, typeof(PlayerStatsPanel), typeof(GamepadUIList)).Off();
		var psp = stats.C<PlayerStatsPanel>();
		// This GamepadUIList is on the panel itself and gets no targetButtonsList here.
		Set(stats.C<GamepadUIList>(), "listOrGrid", true);
		Set(stats.C<GamepadUIList>(), "checkedColor", new Color(1f, 0.72f, 0f, 1f));
		// SetTab(true) shows the stats tab and SetTab(false) the settings tab; each tab button's
		// caption goes to the panel.
		var tabStatsButton = Btn("ButtonTabStats", stats, () => psp.SetTab(true), "statsTitle");
		var tabSettingsButton = Btn("ButtonTabSettings", stats, () => psp.SetTab(false), "menuSettings");
		Set(psp, "textButtonTabStats", Caption(tabStatsButton));
		Set(psp, "textButtonTabSettings", Caption(tabSettingsButton));
		var tabStats = Ui("TabStats", stats);
		Set(psp, "tabStats", tabStats);
		Set(psp, "levelInfo", Txt("LevelInfo", tabStats));
		Set(psp, "scoresCount", Txt("ScoresCount", tabStats));
		Set(psp, "moneyText", Txt("Money", tabStats));
		Set(psp, "healthLineImage", Img("HealthLine", tabStats));
		Set(psp, "agilityLineImage", Img("AgilityLine", tabStats));
		Set(psp, "satietyLineImage", Img("SatietyLine", tabStats));
		Set(psp, "accuracyLineImage", Img("AccuracyLine", tabStats));
		Set(psp, "intervalLineImage", Img("IntervalLine", tabStats));
		var addAccuracy = Btn("ButtonAddAccuracy", tabStats, psp.ButtonAddAccuracy_Click);
		var addInterval = Btn("ButtonAddInterval", tabStats, psp.ButtonAddInterval_Click);
		Set(psp, "accuracyAddButton", addAccuracy.gameObject);
		Set(psp, "intervalAddButton", addInterval.gameObject);
		var adsPopup = Ui("AdsPopup", tabStats);
		var showAds = Btn("ButtonShowAds", adsPopup, psp.ButtonShowAds_Click);
		Set(psp, "adsPopup", adsPopup);
		Set(psp, "showAdsButton", showAds);
		Set(psp, "showAdsButtonText", Caption(showAds));
		Set(psp, "showAdsButtonTextColorAviable", Color.white);
		Set(psp, "showAdsButtonTextColorDisable", Color.gray);
		var tabSettings = Ui("TabSettings", stats);
		Set(psp, "tabSettings", tabSettings);
		var settingButtons = new[]
		{
			Btn("ButtonMusic", tabSettings, psp.ButtonMusic_Click),
			Btn("ButtonGraphic", tabSettings, psp.ButtonGraphic_Click),
			Btn("ButtonLanguage", tabSettings, psp.ButtonLanguage_Click),
			Btn("ButtonMovement", tabSettings, psp.ButtonMovementControll_Click),
			Btn("ButtonRotation", tabSettings, psp.ButtonRotationControll_Click),
			Btn("ButtonSensitivity", tabSettings, psp.ButtonSensetivityMode_Click),
		};
		// values[i] names the field that receives settingButtons[i]'s caption, so both arrays must
		// keep the same order and length.
		string[] values = { "musicValue", "graphicValue", "languageValue", "textMovementControlButton", "textRotaionControlButton", "textSensitivityMode" };
		for (int i = 0; i < values.Length; i++)
			Set(psp, values[i], Caption(settingButtons[i]));
		var save = Btn("ButtonSave", stats, psp.ButtonSaveGame_Click, "saveGame");
		var exit = Btn("ButtonExitToMenu", stats, gui.ExitToMenu, "exitToMenu");
		var close = Btn("ButtonClose", stats, () => gui.VisiblePlayerStatsScreen = false, "buttonClose");
		// CloseGame on the reflected GameManager is bound as a UnityAction. CreateDelegate throws
		// ArgumentException if no matching method exists.
		Btn("ButtonQuit", stats, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), l.Camera.GetComponent(GameManagerType), "CloseGame"), "menuExit");
		// The four button groups, in the order top tabs, stats buttons, settings buttons, bottom
		// buttons.
		Set(psp, "mainTopButtons", new[] { tabStatsButton, tabSettingsButton });
		Set(psp, "playerStatsButtons", new[] { addAccuracy, addInterval, showAds });
		Set(psp, "settingsButtons", settingButtons);
		Set(psp, "mainBottomButtons", new[] { save, exit, close });
		Set(gui, "PlayerStatsPanel", stats);

		// Tutorials.
		var tutorial = Ui("TutorialUI", canvas, typeof(TutorialUI)).Off();
		var focus = Img("FocusImage", tutorial);
		var tutorialText = Txt("HelpText", tutorial);
		Set(tutorial.C<TutorialUI>(), "imageFocus", focus.transform);
		Set(tutorial.C<TutorialUI>(), "helpText", tutorialText.transform);
		// The phase type is non-public, so each phase is made by reflection through New.
		var phaseType = typeof(TutorialUI).GetNestedType("UiTutorialInterfacePhase", BindingFlags.NonPublic);
		// Every phase is the same except its key: anchors centred, a 200 by 200 focus image at
		// scale one, and a time of 7.5.
		Func<string, object> phase = key => New(phaseType, "keyInUiText", key, "scaleFocusImage", Vector3.one, "time", 7.5f,
			"anchorMinFocusImage", new Vector2(0.5f, 0.5f), "anchorMaxFocusImage", new Vector2(0.5f, 0.5f), "anchoredSizeFocusImage", new Vector2(200f, 200f),
			"anchorMinInfoText", new Vector2(0.5f, 0.5f), "anchorMaxInfoText", new Vector2(0.5f, 0.5f));
		Set(tutorial.C<TutorialUI>(), "phaseForMovementJoystick", phase("tutorialMovementJoystick"));
		Set(tutorial.C<TutorialUI>(), "phaseForMovementArrows", phase("tutorialMovementArrows"));
		Set(tutorial.C<TutorialUI>(), "phaseForRotationJoystick", phase("tutorialRotationJoystick"));
		Set(tutorial.C<TutorialUI>(), "phaseForRotationTouchpad", phase("tutorialRotationTouchpad"));
		// Six phases in the order action, attack, inventory, minimap, notepad, stats.
		Set(tutorial.C<TutorialUI>(), "otherPhases", Arr(phaseType, phase("tutorialAction"), phase("tutorialAttack"), phase("tutorialInventory"),
			phase("tutorialMinimap"), phase("tutorialNotepad"), phase("tutorialStats")));
		Btn("ButtonClose", tutorial, tutorial.C<TutorialUI>().CheckDoubleTouchAndClose, "buttonClose");
		Set(gui, "tutorialUI", tutorial);
		Set(gui, "gamepadTutorial", Ui("GamepadTutorial", canvas, typeof(PopupGamepadTutorial)).Off());

		// Popups: level exit, location not open, end of the game, death.
		var accept = Ui("AcceptJumpToLevel", canvas).Off();
		Txt("Caption", accept);
		// BtnOk is given no callback here.
		Btn("BtnOk", accept, null, "buttonOk");
		Btn("BtnCancel", accept, gui.HideAcceptJumpToLevel, "buttonCancel");
		Set(gui, "acceptJumpToLevel", accept.transform);
		var notAviable = Ui("NotAviableLocationPopup", canvas).Off();
		Label("Caption", notAviable, "notAviableLocation");
		Btn("BtnClose", notAviable, gui.CloseNotAviableLocationPopup, "buttonClose");
		Set(gui, "notAviableLocationPopup", notAviable);
		var end = Ui("EndGamePopup", canvas, typeof(EndMovie)).Off();
		Set(end.C<EndMovie>(), "typewriterText", Txt("Typewriter", end));
		var credits = Ui("Credits", end).Off();
		Label("Title", credits, "endGameTitle");
		Set(end.C<EndMovie>(), "creditsParent", credits);
		Btn("ButtonExitToMenu", end, gui.ExitToMenu, "exitToMenu");
		Set(gui, "endGamePopup", end);
		var dead = Ui("DeadScreen", canvas).Off();
		Label("Title", dead, "deadTitle");
		Set(gui, "deadReason", Txt("DeadReason", dead));
		// BtnDeadScreen on the reflected GameManager is bound the same way as CloseGame.
		Btn("BtnDeadScreen", dead, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), l.Camera.GetComponent(GameManagerType), "BtnDeadScreen"), "deadRetry");
		Btn("BtnExitToMenu", dead, gui.ExitToMenu, "exitToMenu");
		Set(gui, "deadScreen", dead);

		var sleepEffect = Ui("SleepEffect", canvas).Off();
		Img("ProgressBar", sleepEffect, 0f);
		// Stored under this key for Build's sleep manager.
		l.Named["SleepEffect"] = sleepEffect;
		// Blackout runs for 2, then stays in End.
		l.Blackout = Img("BlackoutEffect", canvas).gameObject.Off();
		l.Blackout.Anim("Blackout", "Blackout:2>End", "End:1>End");

		// The saves list a level shows when it is opened without a save.
		var loadScreen = Ui("LoadGameScreen", canvas).Off();
		Label("Title", loadScreen, "loadGameTitle");
		// The load screen gets a list with no buttons; saves go under SavesList.
		ListOn(loadScreen, new Button[0]);
		Set(gui, "parentSavesButton", Ui("SavesList", loadScreen).transform);
		Set(gui, "savesListPopupGamepadExit", Ui("GamepadExit", loadScreen).Off());
		Btn("ButtonStartGame", loadScreen, gui.StartGameClick, "menuNewGame");
		Btn("ButtonClearOldSaves", loadScreen, gui.ButtonClearOldSaves_Click, "loadGameClearSaves");
		Btn("ButtonExitToMenu", loadScreen, gui.ExitToMenu, "exitToMenu");
		Set(gui, "loadGameScreen", loadScreen);

		var progress = Ui("LoadLevelProgress", canvas, typeof(LoadLevelProgress));
		// Here the progress object stays active while its LoadScreen starts off.
		var progressScreen = Ui("LoadScreen", progress).Off();
		Label("Label", progressScreen, "loading");
		Set(progress.C<LoadLevelProgress>(), "loadGame", progressScreen);
		Set(progress.C<LoadLevelProgress>(), "pbValue", Img("ProgressBar", progressScreen, 0f));
		Set(gui, "screenLoadLevelProgress", progressScreen);

		// Gets two references back through Get, so it holds the exact objects the GUI manager
		// holds. It must run after those fields are set.
		var gamepad = l.Camera.C<GamepadController>();
		Set(gamepad, "actionButton", Get(gui, "actionButton"));
		Set(gamepad, "sleepButton", Get(gui, "sleepButton"));
		Set(gamepad, "bigMapPopup", bigMap);
		Set(gamepad, "notepadScreen", notepad);
		Set(gamepad, "inventoryScreen", inv);
	}

	// The map image with the player's and the target's markers, for MinimapCanvas and BigMapPopup (the same fields).
	static void MapImage(Component owner, float size)
	{
		var map = Img("Map", owner.gameObject);
		((RectTransform)map.transform).sizeDelta = new Vector2(size, size);
		Set(owner, "locationMapImage", map);
		Set(owner, "minimapTransform", map.transform);
		Set(owner, "playerPicTransform", Img("PlayerPic", map.gameObject).transform);
		Set(owner, "targetPicTransform", Img("TargetPic", map.gameObject).transform);
	}
}
