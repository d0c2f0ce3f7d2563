using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the program does, with a PlayerPrefs file of its own, and drives it through the engine stand-in's host API.
public class GameRun : IDisposable {

	/// <summary>
	/// Each run gets a prefs file of its own, so settings saved by one test never reach another;
	/// Dispose deletes it.
	/// </summary>
	public string prefsFile = Path.Combine(Path.GetTempPath(), "megacosms-test-" + Guid.NewGuid().ToString("N") + ".json");

	public string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');

	public GameRun() {
		Start("StartScreen");
	}

	// A new start of the program: the same PlayerPrefs file, everything else anew.
	public void Start(string scene) {
		Host.Reset();
		// A fixed seed, so every start draws the same random numbers and positions repeat.
		UnityEngine.Random.seed = 1;
		Host.SetPlayerPrefsFile(prefsFile);
		Host.SetDataPath(dataPath);
		GameScenes.Register();
		Host.LoadFirstScene(scene);
		Host.RunFrames(2);
	}

	public void Press(KeyCode key) {
		Host.TapKey(key);
		Host.RunFrames(2);
	}

	public void Dispose() {
		Host.Reset();
		File.Delete(prefsFile);
	}
}
