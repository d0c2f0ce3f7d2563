/*
 * Tests of level building. Some check the Hub0 layout and walking on it, and others write custom
 * level images into a temporary data folder. Png builds a minimal RGB PNG in memory, with WriteInt
 * for big-endian integers, Chunk for each length, type, data and CRC section, and Crc for the
 * CRC-32 each chunk carries. The custom-level test copies the built Resources into that folder and
 * adds three images. It then points a GameRun at the folder before starting.
 */
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class LevelTests {

	// A PNG of the given rows (row 0 at the top), each pixel an RGB triple.
	static byte[] Png(int width, int height, Func<int, int, Color32> pixel) {
		MemoryStream raw = new MemoryStream();
		// leaveOpen is true so raw can still be read after the using block disposes the zlib
		// stream, which flushes the compressed data.
		using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true)) {
			// Rows are written from y = height - 1 down to 0, so pixel(x, 0) is the last row in
			// the file. Each row begins with filter byte 0, meaning no filter.
			for (int y = height - 1; y >= 0; y--) {
				z.WriteByte(0);
				for (int x = 0; x < width; x++) {
					Color32 c = pixel(x, y);
					z.WriteByte(c.r);
					z.WriteByte(c.g);
					z.WriteByte(c.b);
				}
			}
		}
		MemoryStream png = new MemoryStream();
		// The fixed eight-byte PNG signature.
		png.Write(new byte[] {137, 80, 78, 71, 13, 10, 26, 10}, 0, 8);
		byte[] header = new byte[13];
		WriteInt(header, 0, width);
		WriteInt(header, 4, height);
		// Bit depth 8 and colour type 2, three bytes per pixel. The last three header bytes stay
		// 0: default compression and filter method, no interlace.
		header[8] = 8;
		header[9] = 2;
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", raw.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void WriteInt(byte[] b, int at, int v) {
		// Most significant byte first, so 20 is written as 0, 0, 0, 20.
		b[at] = (byte)(v >> 24);
		b[at + 1] = (byte)(v >> 16);
		b[at + 2] = (byte)(v >> 8);
		b[at + 3] = (byte)v;
	}

	static void Chunk(Stream s, string type, byte[] data) {
		byte[] len = new byte[4];
		WriteInt(len, 0, data.Length);
		s.Write(len, 0, 4);
		byte[] body = new byte[4 + data.Length];
		System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
		data.CopyTo(body, 4);
		s.Write(body, 0, body.Length);
		byte[] crc = new byte[4];
		// The CRC covers the type and the data but not the length, as PNG requires. The cast keeps
		// the uint's bit pattern.
		WriteInt(crc, 0, (int)Crc(body));
		s.Write(crc, 0, 4);
	}

	/// <summary>
	/// Bitwise CRC-32 with the reflected polynomial, started from all ones and inverted at the end.
	/// </summary>
	static uint Crc(byte[] data) {
		uint crc = 0xffffffff;
		foreach (byte b in data) {
			crc ^= b;
			for (int k = 0; k < 8; k++) {
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xedb88320 : crc >> 1;
			}
		}
		return ~crc;
	}

	[Fact]
	public void TheLevelHoldsTheBlocksStartsAndRespawnPointOfItsImage() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			LevelScript lvl = LevelScript.Instance;
			// Hub0 is 40 blocks wide. The checks sample known cells for solid, platform,
			// breakable, slippery and empty blocks.
			Assert.Equal(40, lvl.sizeX);
			Assert.True(lvl.GetSolidBlock(0, 0));
			Assert.True(lvl.BlockIsPlatform(10, 3));
			Assert.False(lvl.GetBlockIsBreakable(14, 3));
			Assert.True(lvl.GetBlockIsBreakable(16, 2));
			Assert.True(lvl.GetBlockIsSlippery(22, 1));
			Assert.Equal(0, lvl.GetBlockType(4, 2));
			Assert.Null(lvl.GetBlockObject(4, 2));
			Assert.True(lvl.GetBlockObject(16, 2) != null);
			Assert.Equal(new Vector3(8, 2, 0), lvl.GetRespawnPos());
			Vector3 start = GameHandler.Instance.GetPlayer(0).transform.position;
			Assert.InRange(start.x, 3f, 6f);
			Assert.Contains("(texture lives)", Host.GUIText);
		}
	}

	[Fact]
	public void ABackgroundImageWithColoursOfNoBlockIsDrawnAndThePlayersStart() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			Transform player = GameHandler.Instance.GetPlayer(0).transform;
			player.position = new Vector3(30f, 2.3f, 0);
			GameHandler.Instance.StartLevel(0);
			// Up to 300 frames for the scene to change to Lvl0Stage0.
			for (int i = 0; i < 300 && Application.loadedLevelName != "Lvl0Stage0"; i++) {
				Host.RunFrame();
			}
			// its starts and respawn point are colours of no block
			LevelScript.Instance.sourceBG = (Texture2D)Resources.Load("Levels/Level");
			// Ten frames after sourceBG is set, the background child must exist. The player, moved
			// to x 30 before the level started, is expected back at a start between x 3 and 6.
			Host.RunFrames(10);
			Assert.True(LevelScript.Instance.transform.Find("blockBG3915") != null);
			Assert.InRange(player.position.x, 3f, 6f);
		}
	}

	[Fact]
	public void APlayerWalksToTheWallAndJumpsBackOntoTheGround() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			Transform player = GameHandler.Instance.GetPlayer(0).transform;
			Host.RunFrames(20);
			float groundY = player.position.y;
			Host.SetKey(KeyCode.RightArrow, true);
			Host.RunFrames(30);
			Assert.True(player.position.x > 6f);
			Host.RunFrames(120);
			Host.SetKey(KeyCode.RightArrow, false);
			// Right held for 150 frames in all stops the player between x 12.5 and 13.5. Then Z
			// held for 20 frames must lift it over 1.5 above the ground, and 60 frames later it
			// should be back at groundY to two decimals.
			Assert.InRange(player.position.x, 12.5f, 13.5f);

			Host.SetKey(KeyCode.Z, true);
			Host.RunFrames(20);
			Assert.True(player.position.y > groundY + 1.5f);
			Host.SetKey(KeyCode.Z, false);
			Host.RunFrames(60);
			Assert.Equal(groundY, player.position.y, 2);
		}
	}

	[Fact]
	public void OnlyACustomLevelImageOfTheRightSizeWithItsStartsIsPlayable() {
		// A unique temporary data folder holds copies of the built Resources files plus a
		// Resources/Level folder for the images, so the test build's own folder is untouched.
		string dataPath = Path.Combine(Path.GetTempPath(), "megacosms-data-" + Guid.NewGuid().ToString("N"));
		string levels = Path.Combine(dataPath, "Resources", "Level");
		Directory.CreateDirectory(levels);
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"))) {
			File.Copy(file, Path.Combine(dataPath, "Resources", Path.GetFileName(file)));
		}
		Color32 white = new Color32(255, 255, 255, 255);
		Color32 start = new Color32(255, 255, 0, 255);
		Color32 respawn = new Color32(255, 0, 255, 255);
		Color32 ground = new Color32(0, 0, 0, 255);
		// Image 1 is 20 by 10, with ground on row 0 and four starts and a respawn on row 1. Image
		// 2 is only 15 wide, and image 3 has only three starts. Only image 1 is expected to be
		// playable.
		File.WriteAllBytes(Path.Combine(levels, "CustomLevel1.png"), Png(20, 10, (x, y) => y == 0 ? ground : y == 1 && x < 4 ? start : y == 1 && x == 5 ? respawn : white));
		File.WriteAllBytes(Path.Combine(levels, "CustomLevel2.png"), Png(15, 10, (x, y) => y == 1 && x < 4 ? start : y == 1 && x == 5 ? respawn : white));
		File.WriteAllBytes(Path.Combine(levels, "CustomLevel3.png"), Png(20, 10, (x, y) => y == 1 && x < 3 ? start : y == 1 && x == 5 ? respawn : white));
		try {
			using (GameRun game = new GameRun()) {
				// dataPath is set after the constructor's first start, so this second Start is the
				// one that uses the custom folder.
				game.dataPath = dataPath;
				game.Start("StartScreen");
				Assert.True(GameHandler.Instance.CustomLevelPlayable(0));
				Assert.False(GameHandler.Instance.CustomLevelPlayable(1));
				Assert.False(GameHandler.Instance.CustomLevelPlayable(2));
			}
		}
		finally {
			// Runs even when an assertion fails, so the folder is always removed.
			Directory.Delete(dataPath, true);
		}
	}

	[Fact]
	public void AnExplodingBlockIsDestroyedAfterItsTimer() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			LevelScript lvl = LevelScript.Instance;
			ExplodeBlockScript explode = lvl.GetBlockObject(16, 2).AddComponent<ExplodeBlockScript>();
			explode.x = 16;
			explode.y = 2;
			// With a 0.5 timer, the block must still stand after 20 frames and be gone, with type
			// 0, after 40.
			explode.timer = 0.5f;
			Host.RunFrames(20);
			Assert.True(lvl.GetBlockObject(16, 2) != null);
			Host.RunFrames(20);
			Assert.True(lvl.GetBlockObject(16, 2) == null);
			Assert.Equal(0, lvl.GetBlockType(16, 2));
		}
	}
}
