using System;
using UnityEngine;

public static partial class GameScenes {

	// The tutorial hub and the first hub: a part drops there for the player to pick up.
	static void BuildHubWithPart() {
		BuildLevel();
		GameObject part = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Parts/BodyParts/blasterArm"), new Vector3(7f, 3f, 0f), Quaternion.identity);
		part.name = "blasterArm";
		BodyPartScript bp = part.GetComponent<BodyPartScript>();
		bp.SetMaterial((Material)Resources.Load("Parts/PartPalets/enemyPurple"));
		bp.SetState(BodyPartState.appear);
	}
}
