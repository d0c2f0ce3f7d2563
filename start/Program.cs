/*
 * Sets up the preferences file and data path, registers the scenes and loads the start screen. It
 * then runs about 60 frames a second until a quit is requested or piped input has run out. Each
 * frame applies the keys typed so far, runs one Host frame and prints the GUI text when it has
 * changed. TerminalInput reads keys on a background thread into a timestamped queue, and Apply
 * turns them into presses and releases on the main thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

// The program: does the engine's part for the game (its scenes, see GameScenes) and runs the player loop in a terminal.
public static class Program {

	public static void Main(string[] args) {
		string prefsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".megacosms");
		Directory.CreateDirectory(prefsDir);
		Host.SetPlayerPrefsFile(Path.Combine(prefsDir, "playerprefs.json"));
		Host.SetDataPath(AppContext.BaseDirectory.TrimEnd('/', '\\'));
		GameScenes.Register();
		Host.LoadFirstScene("StartScreen");

		TerminalInput input = new TerminalInput();
		// The value after --gamepad is the pad's index, and TerminalInput treats 0 as no gamepad.
		// A --gamepad with nothing after it makes args[pad + 1] throw.
		int pad = Array.IndexOf(args, "--gamepad");
		if (pad >= 0) {
			input.gamepad = int.Parse(args[pad + 1]);
			Host.PlugGamepad(input.gamepad);
		}
		input.Start();
		Stopwatch clock = Stopwatch.StartNew();
		double frameTime = 1.0 / 60.0;
		long frame = 0;
		while (!Host.QuitRequested && !input.Ended()) {
			input.Apply();
			Host.RunFrame();
			if (Host.GUIChanged) {
				Console.WriteLine("--------------------------------");
				Console.WriteLine(Host.GUIText);
			}
			frame++;
			// Each frame is due frame / 60 seconds after the start, so a slow frame is made up by
			// shorter waits later. Frame 60 is due at 1.0 s, so at 0.98 s elapsed the loop sleeps
			// 0.02 s. When the loop is behind, it does not sleep.
			double wait = frame * frameTime - clock.Elapsed.TotalSeconds;
			if (wait > 0)
				Thread.Sleep(TimeSpan.FromSeconds(wait));
		}
	}
}

// Keys typed in the terminal, fed to Input: a key is held for a while after it is typed, and the terminal's key repeat keeps it held.
// With a gamepad plugged in, the digits 0 to 6 are its buttons and L, H, K, J push its stick right, left, up, down.
public class TerminalInput {

	public int gamepad;
	static readonly KeyCode[] stickKeys = new KeyCode[] {KeyCode.L, KeyCode.H, KeyCode.K, KeyCode.J};

	struct KeyEvent {
		public KeyCode key;
		public double time;
	}

	ConcurrentQueue<KeyEvent> events = new ConcurrentQueue<KeyEvent>();
	List<KeyCode> pending = new List<KeyCode>();
	/// <summary>
	/// A key is held exactly while it has an entry here, and the value is the time at which it is
	/// released.
	/// </summary>
	Dictionary<KeyCode, double> releaseAt = new Dictionary<KeyCode, double>();
	Dictionary<KeyCode, double> lastEvent = new Dictionary<KeyCode, double>();
	Stopwatch clock = Stopwatch.StartNew();
	double endedAt = -1;

	public void Start() {
		Thread reader = new Thread(Console.IsInputRedirected ? (ThreadStart)ReadStream : ReadConsole);
		reader.IsBackground = true;
		reader.Start();
	}

	public bool Ended() {
		// Piped input ends the loop two seconds after its end is read, and only once every key
		// read has been applied.
		return endedAt >= 0 && pending.Count == 0 && events.IsEmpty && clock.Elapsed.TotalSeconds > endedAt + 2;
	}

	void Add(KeyCode key) {
		if (key == KeyCode.None)
			return;
		KeyEvent e = new KeyEvent();
		e.key = key;
		e.time = clock.Elapsed.TotalSeconds;
		events.Enqueue(e);
	}

	void ReadConsole() {
		while (true) {
			ConsoleKeyInfo info = Console.ReadKey(true);
			Add(FromConsoleKey(info));
		}
	}

	void ReadStream() {
		TextReader reader = Console.In;
		int c;
		while ((c = reader.Read()) != -1) {
			// An escape followed by [ is read as an arrow key sequence, ESC [ A to D. A lone
			// escape goes to FromChar and becomes Escape.
			if (c == 27 && reader.Peek() == '[') {
				reader.Read();
				int code = reader.Read();
				Add(code == 'A' ? KeyCode.UpArrow : code == 'B' ? KeyCode.DownArrow : code == 'C' ? KeyCode.RightArrow : code == 'D' ? KeyCode.LeftArrow : KeyCode.None);
			}
			else {
				Add(FromChar((char)c));
			}
		}
		endedAt = clock.Elapsed.TotalSeconds;
	}

	static KeyCode FromConsoleKey(ConsoleKeyInfo info) {
		switch (info.Key) {
		case ConsoleKey.UpArrow: return KeyCode.UpArrow;
		case ConsoleKey.DownArrow: return KeyCode.DownArrow;
		case ConsoleKey.LeftArrow: return KeyCode.LeftArrow;
		case ConsoleKey.RightArrow: return KeyCode.RightArrow;
		case ConsoleKey.Escape: return KeyCode.Escape;
		case ConsoleKey.Enter: return KeyCode.Return;
		case ConsoleKey.Backspace: return KeyCode.Backspace;
		}
		if (info.Key >= ConsoleKey.F1 && info.Key <= ConsoleKey.F12)
			return KeyCode.F1 + (info.Key - ConsoleKey.F1);
		return FromChar(info.KeyChar);
	}

	static KeyCode FromChar(char c) {
		c = char.ToLowerInvariant(c);
		if (c >= 'a' && c <= 'z')
			return KeyCode.A + (c - 'a');
		if (c >= '0' && c <= '9')
			return KeyCode.Alpha0 + (c - '0');
		switch (c) {
		case ' ': return KeyCode.Space;
		case '\r': return KeyCode.Return;
		case '\n': return KeyCode.Return;
		case '\t': return KeyCode.Tab;
		case (char)27: return KeyCode.Escape;
		case (char)127: return KeyCode.Backspace;
		case (char)8: return KeyCode.Backspace;
		}
		return KeyCode.None;
	}

	// Called before each frame: a new key press gets a frame of its own, a repeated key only stays held.
	public void Apply() {
		double now = clock.Elapsed.TotalSeconds;
		KeyEvent e;
		while (events.TryDequeue(out e)) {
			double last;
			// An event 5 to 100 ms after the last one for a key that is already held counts as
			// terminal key repeat, and it only keeps the key held for at least 0.1 s more. Any
			// other event queues a new press, including one read together with the previous one
			// (less than 5 ms apart).
			if (releaseAt.ContainsKey(e.key) && !pending.Contains(e.key) && lastEvent.TryGetValue(e.key, out last) && e.time - last > 0.005 && e.time - last < 0.1)
				releaseAt[e.key] = Math.Max(releaseAt[e.key], e.time + 0.1);
			else
				pending.Add(e.key);
			lastEvent[e.key] = e.time;
		}
		foreach (KeyCode key in new List<KeyCode>(releaseAt.Keys)) {
			if (now >= releaseAt[key]) {
				SetKey(key, false);
				releaseAt.Remove(key);
			}
		}
		if (pending.Count > 0) {
			KeyCode key = pending[0];
			// A new press of a key that is still held first releases the key for a frame and stays
			// queued, so the game sees a key-up between presses. With piped jj, J is pressed,
			// released the next frame and pressed again the frame after.
			if (releaseAt.ContainsKey(key)) {
				SetKey(key, false);
				releaseAt.Remove(key);
			}
			else {
				SetKey(key, true);
				releaseAt[key] = now + 0.5;
				pending.RemoveAt(0);
			}
		}
		if (gamepad > 0)
			Host.SetGamepadStick(gamepad, Held(0) - Held(1), Held(2) - Held(3));
	}

	float Held(int stickKey) {
		return releaseAt.ContainsKey(stickKeys[stickKey]) ? 1f : 0f;
	}

	void SetKey(KeyCode key, bool held) {
		// With a gamepad, the digits 0 to 6 become buttons 0 to 6, and the stick keys are not sent
		// as keys. Without a gamepad, every key goes to Host.SetKey.
		if (gamepad > 0 && key >= KeyCode.Alpha0 && key <= KeyCode.Alpha6)
			Host.SetGamepadButton(gamepad, key - KeyCode.Alpha0, held);
		else if (gamepad == 0 || Array.IndexOf(stickKeys, key) < 0)
			Host.SetKey(key, held);
	}
}
