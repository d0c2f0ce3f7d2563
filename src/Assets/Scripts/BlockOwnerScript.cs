/*
 * Records the game object and faction number that own a block.
 */
using UnityEngine;

public class BlockOwnerScript : MonoBehaviour {
	public GameObject owner;
	public int faction;
}
