/*
 * Registers itself as the static Instance. On start, it makes sure a screenshots folder exists
 * next to the game's data folder. Each frame it saves a PNG there when F12 is pressed.
 */
using System;
using System.IO;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour {
	private string screenshotsPath;

	public static ScreenshotManager Instance { get; private set; }

	void Awake () {
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		this.CheckDirectory ();
	}

	private void CheckDirectory () {
		// The parent of Application.dataPath is used, so screenshots sit beside the data folder,
		// not inside it.
		DirectoryInfo gameDirectory = Directory.GetParent (Application.dataPath);
		this.screenshotsPath = gameDirectory.FullName + "/screenshots";
		if (!Directory.Exists (screenshotsPath)) {
			Directory.CreateDirectory (screenshotsPath);
		}
	}

	// Update is called once per frame
	void Update () {
		this.CreateScreenshot ();
	}

	private void CreateScreenshot () {
		if (Input.GetKeyDown (KeyCode.F12)) {
			// Slashes and colons from the date and time strings become dots, since they would act
			// as path separators or be rejected in file names.
			string fileName = "/nuclear screenshot (" + DateTime.Now.ToShortDateString ().Replace("/", ".") + " " + DateTime.Now.ToLongTimeString ().Replace (":", ".") + ").png";
			Application.CaptureScreenshot (screenshotsPath + fileName);
		}
	}
}
