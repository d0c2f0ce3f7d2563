using UnityEngine;

public class WorldBodyPartScript : PickUpScript {

	[HideInInspector]
	public BodyPartScript bpScript;
}
