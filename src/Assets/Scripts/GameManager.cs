/*
 * Scene singleton that caps the frame rate, reloads the current level, pauses through the time
 * scale and applies quality presets. UpdateQualityLevel scales the first screen size it recorded
 * for each preset. SetRendererValueByCameraFarClip then ties LOD bias, fog distances, the camera
 * far clip and the fog plane to one distance.
 */
using UnityEngine;
using UnityEngine.Advertisements;

internal class GameManager : MyBehaviour
{
	public static string CurrentVersion { get { return "0.1.02"; } }
	public static GameManager Instance { get; private set; }
	public static string LanguagePostfix { get { return "ru"; } }

	[SerializeField] private Camera mainCamera;
	[SerializeField] private Transform fogPlane;

	/// <summary>
	/// These are static, so the first captured size survives level reloads. Later presets scale
	/// from that size, not from an already reduced resolution.
	/// </summary>
	private static int? startWidth;
	private static int? startHeight;

	private float sfxVolume;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		Application.targetFrameRate = 60;
		UpdateQualityLevel();
	}

	public void BtnDeadScreen()
	{
		Application.LoadLevel(Application.loadedLevel);
	}

	public bool FreezeGame
	{
		get { return Time.timeScale == 0f; }
		set
		{
			// While the load-game screen is shown, any assignment is ignored and the time scale
			// stays as it was.
			if(!GameUIManager.Instance.IsLoadGameScreen)
			{
				Time.timeScale = value ? 0f : 1f;
				SoundManager.Instance.BackroundPlayed(!value);
			}
		}
	}

	public void CloseGame()
	{
		Application.Quit();
	}

	public void UpdateQualityLevel()
	{
		startWidth = startWidth ?? Screen.width;
		startHeight = startHeight?? Screen.height;

		switch(GameSettings.QualityLevel)
		{
			case GameSettings.TypeQualityLevel.High:
				{
					Screen.SetResolution(startWidth.Value, startHeight.Value, true);
					SetRendererValueByCameraFarClip(80);
					break;
				}
			case GameSettings.TypeQualityLevel.Middle:
				{
					// Middle divides by 1.5 and rounds up, so 1920x1080 becomes 1280x720. Low
					// halves each side with integer division.
					Screen.SetResolution(Mathf.CeilToInt(startWidth.Value / 1.5f), Mathf.CeilToInt(startHeight.Value / 1.5f), true);
					SetRendererValueByCameraFarClip(55);
					break;
				}
			case GameSettings.TypeQualityLevel.Low:
				{
					Screen.SetResolution(startWidth.Value / 2, startHeight.Value / 2, true);
					SetRendererValueByCameraFarClip(45);
					break;
				}
		}
	}

	private void SetRendererValueByCameraFarClip(float farClip)
	{
		// LOD bias grows linearly with the far clip over 0 to 80: 80 gives 1.2, 55 gives about
		// 1.01 and 45 gives about 0.94.
		QualitySettings.lodBias = Mathf.Lerp (0.6f, 1.2f, Mathf.Clamp01(farClip / 80f));
		// Fog starts 10 units and ends 5 units before the far clip, and the fog plane is placed at
		// that end distance.
		RenderSettings.fogStartDistance = farClip - 10;
		RenderSettings.fogEndDistance = farClip - 5;
		mainCamera.farClipPlane = farClip;
		var newPosition = fogPlane.localPosition;
		newPosition.z = farClip - 5f;
		fogPlane.localPosition = newPosition;
	}
}
