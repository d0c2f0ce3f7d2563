/*
 * Holds sixteen named tile prefabs in the nested Tiles set and the block data this tiling blends
 * with; it has no logic of its own.
 */
using System;
using UnityEngine;

public class TilingBlockDataScript : MonoBehaviour {

	[Serializable]
	public class Tiles {
		public GameObject single;
		public GameObject exoS;
		public GameObject exoW;
		public GameObject SW;
		public GameObject exoN;
		public GameObject tubeVert;
		public GameObject NW;
		public GameObject W;
		public GameObject exoE;
		public GameObject SE;
		public GameObject tubeHori;
		public GameObject S;
		public GameObject NE;
		public GameObject E;
		public GameObject N;
		public GameObject center;
	}

	public Tiles b;
	/// <summary>
	/// Starts empty rather than null, so a loop over it needs no null check.
	/// </summary>
	public BlockDataScript[] blendsWith = new BlockDataScript[0];
}
