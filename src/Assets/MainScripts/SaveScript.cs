/*
 * Stores game state in PlayerPrefs. Builds and the part collection are XML-serialized into string
 * keys, while progress, bits, versus rules, hub position, input bindings and display and audio
 * settings use plain int, float and string keys. Most load methods check HasKey first and return a
 * fixed default when the key is absent, so callers get a value before anything has been saved.
 * AddPartToCollection keeps the collection's two arrays index-aligned and caps counts at 8.
 * DeleteAllProgress clears the progress keys and resets the matching live GameHandler state
 * together.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

/// <summary>
/// Nine part names, one palette per part and four special-ability slots; the constructor fills
/// default parts and empty ability slots but leaves every palette entry null.
/// </summary>
[Serializable]
public class Build {
	public string[] parts = new string[9];
	public string[] partPalets = new string[9];
	public string[] slotSpecialAbility = new string[4];

	public Build() {
		// Slot order: 0 chest, 1 head, 2 hip, 3 and 4 arms, 5 and 6 legs, 7 and 8 shld parts.
		parts[0] = "defaultChest";
		parts[1] = "defaultHead";
		parts[2] = "defaultHip";
		parts[3] = "defaultArm";
		parts[4] = "defaultArm";
		parts[5] = "defaultLeg";
		parts[6] = "defaultLeg";
		parts[7] = "defaultShld";
		parts[8] = "defaultShld";
		for (int i = 0; i < slotSpecialAbility.Length; i++) {
			slotSpecialAbility[i] = string.Empty;
		}
	}

	/// <summary>
	/// Copies b's array contents into this build's existing arrays, so the two builds do not share
	/// arrays afterwards; b's arrays must not be longer than these.
	/// </summary>
	public void Copy(Build b) {
		b.parts.CopyTo(parts, 0);
		b.partPalets.CopyTo(partPalets, 0);
		b.slotSpecialAbility.CopyTo(slotSpecialAbility, 0);
	}
}

/// <summary>
/// Parallel arrays: amount[i] is the count held of parts[i].
/// </summary>
[Serializable]
public class PartCollection {
	public string[] parts;
	public byte[] amount;

	public PartCollection() {
		parts = new string[0];
		amount = new byte[0];
	}
}

public class SaveScript : MonoBehaviour {

	/// <summary>
	/// Serializes the build to XML text under "PlayBuild" plus the player index, e.g. "PlayBuild2"
	/// for player 2.
	/// </summary>
	public static void SavePlayBuild(int player, Build build) {
		XmlSerializer serializer = new XmlSerializer(typeof(Build));
		StringWriter writer = new StringWriter();
		serializer.Serialize(writer, build);
		PlayerPrefs.SetString("PlayBuild" + player, writer.ToString());
	}

	/// <summary>
	/// In the editor with useInspectorBuild set, returns null. With nothing saved, returns a
	/// default Build whose every palette is that player's entry in playerMats; otherwise
	/// deserializes the stored XML.
	/// </summary>
	public static Build LoadPlayBuild(int player) {
		if (Application.isEditor && GameHandler.Instance.useInspectorBuild) {
			return null;
		}
		else if (!PlayerPrefs.HasKey("PlayBuild" + player)) {
			Build b = new Build();
			string mat = GameHandler.Instance.playerMats[player];
			for (int i = 0; i < b.partPalets.Length; i++) {
				b.partPalets[i] = mat;
			}
			return b;
		}
		else {
			XmlSerializer serializer = new XmlSerializer(typeof(Build));
			return serializer.Deserialize(new StringReader(PlayerPrefs.GetString("PlayBuild" + player))) as Build;
		}
	}

	/// <summary>
	/// Same XML scheme as the play build, keyed "Build" plus a slot number; DeleteAllProgress
	/// clears slots 0 to 19.
	/// </summary>
	public static void SaveBuild(int num, Build build) {
		XmlSerializer serializer = new XmlSerializer(typeof(Build));
		StringWriter writer = new StringWriter();
		serializer.Serialize(writer, build);
		PlayerPrefs.SetString("Build" + num, writer.ToString());
	}

	/// <summary>
	/// Unlike LoadPlayBuild, an empty slot yields null rather than a default build.
	/// </summary>
	public static Build LoadBuild(int num) {
		if (!PlayerPrefs.HasKey("Build" + num)) {
			return null;
		}
		else {
			XmlSerializer serializer = new XmlSerializer(typeof(Build));
			return serializer.Deserialize(new StringReader(PlayerPrefs.GetString("Build" + num))) as Build;
		}
	}

	public static void SaveGameProgress(int gameProgress) {
		PlayerPrefs.SetInt("GameProgress", gameProgress);
	}

	/// <summary>
	/// -2 stands for no saved progress; DeleteAllProgress sets the live progress to the same -2.
	/// </summary>
	public static int LoadGameProgress() {
		if (!PlayerPrefs.HasKey("GameProgress")) {
			return -2;
		}
		else {
			return PlayerPrefs.GetInt("GameProgress");
		}
	}

	public static void SaveTotalBits(int totalBits) {
		PlayerPrefs.SetInt("TotalBits", totalBits);
	}

	public static int LoadTotalBits() {
		if (!PlayerPrefs.HasKey("TotalBits")) {
			return 0;
		}
		else {
			return PlayerPrefs.GetInt("TotalBits");
		}
	}

	public static void SaveVersusLives(int versusLives) {
		PlayerPrefs.SetInt("VersusLives", versusLives);
	}

	public static int LoadVersusLives() {
		if (!PlayerPrefs.HasKey("VersusLives")) {
			return 4;
		}
		else {
			return PlayerPrefs.GetInt("VersusLives");
		}
	}

	public static void SaveVersusTimeLimit(float versusTimeLimit) {
		PlayerPrefs.SetFloat("VersusTimeLimit", versusTimeLimit);
	}

	public static float LoadVersusTimeLimit() {
		if (!PlayerPrefs.HasKey("VersusTimeLimit")) {
			return 0.0f;
		}
		else {
			return PlayerPrefs.GetFloat("VersusTimeLimit");
		}
	}

	/// <summary>
	/// Uses the colour name itself as an int key set to 1; DeleteAllProgress removes only the keys
	/// "Color0" to "Color29".
	/// </summary>
	public static void SaveColorCollected(string colorName) {
		PlayerPrefs.SetInt(colorName, 1);
	}

	public static void SaveCollection(PartCollection collection) {
		XmlSerializer serializer = new XmlSerializer(typeof(PartCollection));
		StringWriter writer = new StringWriter();
		serializer.Serialize(writer, collection);
		PlayerPrefs.SetString("PartCollection", writer.ToString());
	}

	/// <summary>
	/// With nothing saved, builds the starter set of one of each default part; the second
	/// "defaultChest" call finds the existing entry and raises its count from 1 to 2. The starter
	/// set is not written back here.
	/// </summary>
	public static PartCollection LoadCollection() {
		if (!PlayerPrefs.HasKey("PartCollection")) {
			PartCollection collection = new PartCollection();
			AddPartToCollection("defaultChest", 1, ref collection);
			AddPartToCollection("defaultHead", 1, ref collection);
			AddPartToCollection("defaultHip", 1, ref collection);
			AddPartToCollection("defaultArm", 1, ref collection);
			AddPartToCollection("defaultLeg", 1, ref collection);
			AddPartToCollection("defaultShld", 1, ref collection);
			AddPartToCollection("defaultChest", 1, ref collection);
			return collection;
		}
		else {
			XmlSerializer serializer = new XmlSerializer(typeof(PartCollection));
			return serializer.Deserialize(new StringReader(PlayerPrefs.GetString("PartCollection"))) as PartCollection;
		}
	}

	/// <summary>
	/// Returns only the part names; with nothing saved this is an empty array, unlike
	/// LoadCollection's starter set.
	/// </summary>
	public static string[] LoadCollectionString() {
		if (!PlayerPrefs.HasKey("PartCollection")) {
			return new string[0];
		}
		else {
			XmlSerializer serializer = new XmlSerializer(typeof(PartCollection));
			PartCollection collection = serializer.Deserialize(new StringReader(PlayerPrefs.GetString("PartCollection"))) as PartCollection;
			return collection.parts;
		}
	}

	/// <summary>
	/// Clamps the added amount to 8, then either adds it to the existing count and clamps again, or
	/// appends the name and amount to both arrays so their indices stay aligned. With both values
	/// at most 8, the byte sum peaks at 16 before the clamp: 5 + 6 = 11 becomes 8.
	/// </summary>
	public static void AddPartToCollection(string partName, byte amount, ref PartCollection collection) {
		if (amount > 8) {
			amount = 8;
		}

		int partPos = ArrayUtilities.StringArrayContainsAt(partName, collection.parts);
		if (partPos != -1) {
			collection.amount[partPos] += amount;
			if (collection.amount[partPos] > 8) {
				collection.amount[partPos] = 8;
			}
		}
		else {
			ArrayUtilities.AddToStringArray(partName, ref collection.parts);
			ArrayUtilities.AddToByteArray(amount, ref collection.amount);
		}
	}

	/// <summary>
	/// True whenever the name is present, whatever its count.
	/// </summary>
	public static bool HasPart(string partName, ref PartCollection collection) {
		return ArrayUtilities.StringArrayContainsAt(partName, collection.parts) != -1;
	}

	/// <summary>
	/// Only reports whether the name is in the array, printing a message when it is not; the array
	/// is left unchanged.
	/// </summary>
	public static bool RetractPartFromCollection(string partName, ref string[] collection) {
		int partPos = ArrayUtilities.StringArrayContainsAt(partName, collection);
		if (partPos != -1) {
			return true;
		}
		else {
			print(partName + " was not there..?");
			return false;
		}
	}

	public static void SaveInHubLocation(Vector2 location) {
		PlayerPrefs.SetFloat("locationX", location.x);
		PlayerPrefs.SetFloat("locationY", location.y);
	}

	/// <summary>
	/// Only the presence of locationX decides; without it the result is the fixed point (-10, -10).
	/// </summary>
	public static Vector2 LoadInHubLocation() {
		Vector2 output;
		output = new Vector2();
		if (PlayerPrefs.HasKey("locationX")) {
			output.x = PlayerPrefs.GetFloat("locationX");
			output.y = PlayerPrefs.GetFloat("locationY");
		}
		else {
			return new Vector2(-10, -10);
		}
		return output;
	}

	public static void SaveResetInHubLocation() {
		PlayerPrefs.DeleteKey("locationX");
		PlayerPrefs.DeleteKey("locationY");
	}

	/// <summary>
	/// Stored as int 1 or 0; loading counts only exactly 1 as true.
	/// </summary>
	public static void SaveBossEncountered(bool set) {
		int i = 0;
		if (set) {
			i = 1;
		}
		PlayerPrefs.SetInt("BossEncountered", i);
	}

	public static bool LoadBossEncountered() {
		if (!PlayerPrefs.HasKey("BossEncountered")) {
			return false;
		}
		else {
			return PlayerPrefs.GetInt("BossEncountered") == 1;
		}
	}

	/// <summary>
	/// Removes play builds for players 0 to 3, build slots 0 to 19, boss flag, hub position,
	/// collection and colours "Color0" to "Color29"; input, display and volume keys are kept.
	/// </summary>
	public static void DeleteAllProgress() {
		PlayerPrefs.DeleteKey("GameProgress");
		GameHandler.Instance.SetGameProgress(-2);
		PlayerPrefs.DeleteKey("TotalBits");
		GameHandler.Instance.ResetPlayerBits();
		GameHandler.Instance.ResetTotalBits();
		for (int i = 0; i < 4; i++) {
			PlayerPrefs.DeleteKey("PlayBuild" + i);
		}
		GameHandler.Instance.DestroyAllPlayers();
		for (int i = 0; i < 20; i++) {
			PlayerPrefs.DeleteKey("Build" + i);
		}
		PlayerPrefs.DeleteKey("BossEncountered");
		PlayerPrefs.DeleteKey("locationX");
		PlayerPrefs.DeleteKey("locationY");
		PlayerPrefs.DeleteKey("PartCollection");
		for (int i = 0; i < 30; i++) {
			PlayerPrefs.DeleteKey("Color" + i);
		}
	}

	/// <summary>
	/// Packs bindings 1 to 11 of each of four players into one string: each binding is prefixed
	/// with '|' and each player's group ends with '?', as in "|b1|b2...|b11?". Column 0 is not
	/// saved, and bindings must not contain '|' or '?'.
	/// </summary>
	public static void SaveInput(string[,] assigned) {
		string toSave = string.Empty;
		for (int i = 0; i < 4; i++) {
			for (int j = 1; j < 12; j++) {
				toSave = toSave + "|" + assigned[i, j];
			}
			toSave += "?";
		}
		PlayerPrefs.SetString("input", toSave);
	}

	public static bool HasSavedInput() {
		return PlayerPrefs.HasKey("input");
	}

	/// <summary>
	/// Assumes the "input" key exists (see HasSavedInput). Splitting a group like "|b1|b2" on '|'
	/// leaves an empty first element, so buttons[j] lines up with button j; the empty segment after
	/// the last '?' is ignored.
	/// </summary>
	public static void LoadInput() {
		string[] forEachPlayer = PlayerPrefs.GetString("input").Split(new char[]{'?'});
		for (int i = 0; i < 4; i++) {
			string[] buttons = forEachPlayer[i].Split(new char[]{'|'});
			for (int j = 1; j < 12; j++) {
				Controls.SetDefaultButtonString(i, (Button)j, buttons[j]);
			}
		}

	}

	public static void SaveRes(int width, int height) {
		PlayerPrefs.SetInt("resWidth", width);
		PlayerPrefs.SetInt("resHeight", height);
	}

	public static void SaveAA(int num) {
		PlayerPrefs.SetInt("AA", num);
	}

	public static void SaveFullScr(int num) {
		PlayerPrefs.SetInt("fullscr", num);
	}

	public static void SaveVSync(int num) {
		PlayerPrefs.SetInt("vsync", num);
	}

	/// <summary>
	/// With nothing saved, both width and height come from the last entry of Screen.resolutions, so
	/// they describe the same mode.
	/// </summary>
	public static int LoadResWidth() {
		if (!PlayerPrefs.HasKey("resWidth")) {
			return Screen.resolutions[Screen.resolutions.Length - 1].width;
		}
		else {
			return PlayerPrefs.GetInt("resWidth");
		}
	}

	public static int LoadResHeight() {
		if (!PlayerPrefs.HasKey("resHeight")) {
			return Screen.resolutions[Screen.resolutions.Length - 1].height;
		}
		else {
			return PlayerPrefs.GetInt("resHeight");
		}
	}

	/// <summary>
	/// Defaults when unset: anti-aliasing 2, fullscreen 1, vsync 1.
	/// </summary>
	public static int LoadAA() {
		if (!PlayerPrefs.HasKey("AA")) {
			return 2;
		}
		else {
			return PlayerPrefs.GetInt("AA");
		}
	}

	public static int LoadFullScr() {
		if (!PlayerPrefs.HasKey("fullscr")) {
			return 1;
		}
		else {
			return PlayerPrefs.GetInt("fullscr");
		}
	}

	public static int LoadVSync() {
		if (!PlayerPrefs.HasKey("vsync")) {
			return 1;
		}
		else {
			return PlayerPrefs.GetInt("vsync");
		}
	}

	public static void SaveMusicVolume(float vol) {
		PlayerPrefs.SetFloat("musicVolume", vol);
	}

	public static void SaveSoundVolume(float vol) {
		PlayerPrefs.SetFloat("soundVolume", vol);
	}

	/// <summary>
	/// Music defaults to half volume, sound to full.
	/// </summary>
	public static float LoadMusicVolume() {
		if (!PlayerPrefs.HasKey("musicVolume")) {
			return 0.5f;
		}
		else {
			return PlayerPrefs.GetFloat("musicVolume");
		}
	}

	public static float LoadSoundVolume() {
		if (!PlayerPrefs.HasKey("soundVolume")) {
			return 1;
		}
		else {
			return PlayerPrefs.GetFloat("soundVolume");
		}
	}



}
