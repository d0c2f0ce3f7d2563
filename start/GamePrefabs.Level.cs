/*
 * Creates the blank material, the Graphic, Effect and Block helpers, and the seven base blocks in
 * the holder that levels read blocks from. BuildLevel sets blankMat first, because Graphic copies
 * it at call time and every block and effect is built on a Graphic. The holder's order fixes the
 * block indexes, and BuildPickUps relies on breakable being at index 3. AddBlocks later grows the
 * same holder with the blocks that abilities and the adventure add.
 */
using System;
using UnityEngine;

// The level's prefabs: the block set that LevelScript reads the level image with, and the blank effects.
public static partial class GamePrefabs {

	/// <summary>
	/// Null until BuildLevel runs, and AddBlocks needs it.
	/// </summary>
	public static GameObject blockDataHolder;
	public static Material blankMat;

	/// <summary>
	/// Colours of ground, platform, breakable, slippery and unbreakable, at indexes 0 to 4. The
	/// list is also handed to GameHandler as the allowed custom-level blocks, so empty and teleport
	/// are not among them.
	/// </summary>
	public static Color32[] blockColors = new Color32[] {
		new Color32(0, 0, 0, 255),
		new Color32(128, 128, 128, 255),
		new Color32(200, 100, 0, 255),
		new Color32(0, 255, 255, 255),
		new Color32(64, 64, 64, 255)
	};

	// A graphic with a renderer and a blank material.
	public static GameObject Graphic(string name) {
		GameObject go = Host.NewPrefab(name);
		// The material is read at call time, so a graphic made before BuildLevel gets null.
		go.AddComponent<MeshRenderer>().material = blankMat;
		return go;
	}

	// An effect that shows a blank graphic for a moment and is gone.
	public static GameObject Effect(string name) {
		GameObject holder = Host.NewPrefab(name);
		EffectHolderScript effect = holder.AddComponent<EffectHolderScript>();
		EffectHolderScript.EffectSettings settings = new EffectHolderScript.EffectSettings();
		// Each effect has one piece graphic with scale 1, animated by a single 0.3 s node.
		settings.prefab = Graphic(name + "Piece");
		settings.mat = blankMat;
		settings.startScale = Vector3.one;
		EffectAnimNode node = new EffectAnimNode();
		node.duration = 0.3f;
		settings.nodes = new EffectAnimNode[] {node};
		effect.effects = new EffectHolderScript.EffectSettings[] {settings};
		return holder;
	}

	static BlockDataScript Block(string name, Color32 color) {
		GameObject go = Host.NewPrefab(name);
		BlockDataScript block = go.AddComponent<BlockDataScript>();
		block.color = color;
		// The visible prefab is a separate graphic named after the block plus "Graphic".
		block.prefab = Graphic(name + "Graphic");
		block.hitSound = Clip.RANDOMHIT;
		block.destroySound = Clip.DESTROYBLOCK;
		return block;
	}

	// Blocks added to the block set after the level's own.
	static void AddBlocks(params BlockDataScript[] added) {
		BlockDataHolderScript holder = blockDataHolder.GetComponent<BlockDataHolderScript>();
		BlockDataScript[] blocks = holder.blockData;
		// Array.Resize makes a new, longer array, so it must be written back to the holder. For
		// example, adding two blocks to seven copies them to indexes 7 and 8.
		Array.Resize(ref blocks, blocks.Length + added.Length);
		added.CopyTo(blocks, blocks.Length - added.Length);
		holder.blockData = blocks;
	}

	static void BuildLevel() {
		blankMat = new Material(Shader.Find("Diffuse"));
		blankMat.name = "blank";

		BlockDataScript empty = Block("empty", new Color32(255, 255, 255, 255));
		empty.noGraphic = true;
		empty.unbreakable = true;
		empty.canSeeThrough = true;
		empty.canShootThrough = true;

		BlockDataScript ground = Block("ground", blockColors[0]);
		ground.solid = true;
		ground.toughness = 6;
		TilingBlockDataScript tiling = ground.gameObject.AddComponent<TilingBlockDataScript>();
		tiling.b = new TilingBlockDataScript.Tiles();
		// Every public field of Tiles is given a graphic named "ground_" plus the field's name.
		// SetValue throws if a field cannot hold a GameObject.
		foreach (System.Reflection.FieldInfo tile in typeof(TilingBlockDataScript.Tiles).GetFields()) {
			tile.SetValue(tiling.b, Graphic("ground_" + tile.Name));
		}

		BlockDataScript platform = Block("platform", blockColors[1]);
		platform.platform = true;
		platform.unbreakable = true;
		platform.canSeeThrough = true;
		platform.canShootThrough = true;

		// The breakable block is at index 3, which BuildPickUps relies on when it gives this block
		// the bit reward.
		BlockDataScript breakable = Block("breakable", blockColors[2]);
		breakable.solid = true;
		breakable.toughness = 2;
		breakable.breakEffect = new GameObject[] {Effect("blockBreak")};
		breakable.hitEffect = Effect("blockHit");
		breakable.rewardMat = blankMat;

		BlockDataScript slippery = Block("slippery", blockColors[3]);
		slippery.solid = true;
		slippery.slippery = true;
		slippery.toughness = 6;

		BlockDataScript unbreakable = Block("unbreakable", blockColors[4]);
		unbreakable.solid = true;
		unbreakable.unbreakable = true;

		BlockDataScript teleport = Block("teleport", new Color32(240, 0, 240, 255));
		// The teleport block reacts to the interact ability, which uses the up button.
		teleport.interactsOn = BlockDataScript.InteractsOn.UP;
		teleport.unbreakable = true;
		teleport.canSeeThrough = true;
		teleport.canShootThrough = true;
		teleport.prefab.AddComponent<TeleportBlockScript>();

		blockDataHolder = Host.NewPrefab("BlockDataHolder");
		// This order fixes indexes 0 to 6, and AddBlocks appends after them.
		blockDataHolder.AddComponent<BlockDataHolderScript>().blockData = new BlockDataScript[] {empty, ground, platform, breakable, slippery, unbreakable, teleport};
		// gameHandler must already exist.
		gameHandler.GetComponent<GameHandler>().allowedCustomLevelBlocks = blockColors;
	}
}
