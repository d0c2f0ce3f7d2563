/*
 * Serializable data for one part-emblem slot: a bone type, related scene objects, normal, selected
 * and unavailable textures, distance and angle values, a default emblem offset and a drop flag.
 */
using UnityEngine;

[System.Serializable]
public class PartSpot { //for selected part emblem position
	public BoneType type;
	public GameObject bone;
	public GameObject part;
	public GameObject GUIObject;
	public Texture tex;
	public Texture selectedTex;
	public Texture notAvailableTex;
	public float distance;
	public float angle;
	public Vector3 emblemPos=new Vector3(0f,0.85f,0f);
	public bool drop=true;
}
