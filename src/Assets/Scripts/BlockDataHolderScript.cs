/*
 * Holds an inspector-set array of block data components and has no logic.
 */
using UnityEngine;

public class BlockDataHolderScript : MonoBehaviour {
	public BlockDataScript[] blockData;
}
