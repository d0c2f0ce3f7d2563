/*
 * Describes one kind of level block: its look, its physics flags, its toughness, its effects, its
 * sounds and the weighted rewards it gives, plus how a creature's interaction with it is handled.
 * The base interaction teleports the creature when the block's object carries a teleport
 * component. Otherwise it activates the block when an explosion hitbox is set, and returns null
 * when neither applies. The methods are virtual, so block kinds such as doors replace them.
 */
using System;
using UnityEngine;

public class BlockDataScript : MonoBehaviour {

	public enum InteractsOn {
		nothing,
		NONE,
		UP,
		PUNCH,
		PUNCHANDUP,
		INVENTORY,
		CENTERTOUCH,
		FEETTOUCH,
		EDGETOUCH
	}

	[Serializable]
	public class Reward {
		public float occurence;
		public GameObject obj;
		public int amount;
	}

	public Color32 color = Color.white;
	public GameObject prefab;
	public bool noGraphic;
	public bool isPickUp;
	public bool solid;
	public bool platform;
	public bool slippery;
	public bool unbreakable;
	public bool damagableByAnything;
	public bool canSeeThrough;
	public bool canShootThrough;
	public bool hideTillAllEnemiesDefeated;
	public int toughness;
	public InteractsOn interactsOn;
	public GameObject interactActionTrigger;
	public GameObject explosionHitbox;
	public GameObject hitEffect;
	public GameObject[] breakEffect = new GameObject[0];
	public Clip hitSound;
	public Clip destroySound;
	public Material rewardMat;
	public Reward[] rewards = new Reward[0];

	public virtual BlockDataScript InteractBehavoir(int x, int y, CreatureScript creature) {
		LevelScript lvl = LevelScript.Instance;
		GameObject block = lvl.GetBlockObject(x, y);
		// The teleport check returns first, so a teleport block with an explosion hitbox only
		// teleports.
		if (block && block.GetComponent<TeleportBlockScript>()) {
			lvl.BlockTeleport(x, y, creature.transform);
			return this;
		}
		if (explosionHitbox != null) {
			lvl.ActivateBlock(x, y);
			return this;
		}
		return null;
	}

	/// <summary>
	/// The direction is dropped here, so base blocks act the same from every side.
	/// </summary>
	public virtual BlockDataScript InteractBehavoir(int x, int y, CreatureScript creature, MainDirection dir) {
		return InteractBehavoir(x, y, creature);
	}

	/// <summary>
	/// Base blocks keep no ongoing interaction, so there is nothing to update.
	/// </summary>
	public virtual bool UpdateInteract() {
		return false;
	}

	public virtual void StopInteract() {
	}
}
