/*
 * Links a segment back to its body part and the owner's dynamic object; SetSegments fills both.
 */
using UnityEngine;

public class PartSegmentScript : MonoBehaviour {
	[HideInInspector]
	public DynamicObject dynamicObject;
	[HideInInspector]
	public BodyPartScript bp;
}
