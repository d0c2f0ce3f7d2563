/*
 * A detachable body part that moves between a creature's part spots, the world and destruction.
 * Attach parents it to a spot's bone, unattaching and hiding any other part in that spot. It then
 * wires the part's segments and hurt boxes to the creature, registers its rotating bones and
 * spawns a live copy of its ability; Unattach undoes each of these steps. SetState always first
 * pulls the part out of any world wrapper. It then, for appear, drop and blastOff, wraps the part
 * in a fresh pickup with a starting velocity, or for destroy removes it. partSpot holds the spot
 * index while attached and is reset to -1 by Unattach.
 */
using UnityEngine;

public class BodyPartScript : MonoBehaviour {

	public int index;
	[HideInInspector]
	public int partSpot = -1;
	[HideInInspector]
	public bool isSaved;
	public BoneType type;
	public GameObject[] parts = new GameObject[0];
	public Transform[] rotatingBones = new Transform[0];
	public BaseAbility ability;
	public GameObject worldPartPrefab;
	[HideInInspector]
	public Material originalMat;

	/// <summary>
	/// The instantiated copy of ability made on each attach; it is null when not attached or when
	/// there is no ability.
	/// </summary>
	private BaseAbility activeAbility;
	/// <summary>
	/// The pickup wrapper the part is parented under while it lies in the world; otherwise it is
	/// null.
	/// </summary>
	private WorldBodyPartScript worldPart;

	public bool FitsOn(BoneType bone) {
		return bone == type;
	}

	public void Attach(CreatureScript creature, int spot) {
		Attach(creature, spot, -1);
	}

	//Puts the special ability in the first free special ability slot
	public void AttachWithSA(CreatureScript creature, int spot) {
		int slot = -1;
		// Scanning from the end down leaves the lowest free index last assigned; for example,
		// slots [A, null, null] give 1, and with no free slot, -1 is passed on.
		for (int i = creature.SASlots.Length - 1; i >= 0; i--) {
			if (creature.SASlots[i] == null)
				slot = i;
		}
		Attach(creature, spot, slot);
	}

	public void Attach(CreatureScript creature, int spot, int SASlot) {
		GameObject oldPart = creature.partSpots[spot].part;
		// Attaching the same part again skips the eviction, so it is not hidden.
		if (oldPart != null && oldPart != gameObject) {
			BodyPartScript old = oldPart.GetComponent<BodyPartScript>();
			old.Unattach(creature);
			old.Hide(true);
		}
		// View clears any world wrapper, unhides the part and switches hurt boxes off; they come
		// back on below, once layers and segments are set.
		SetState(BodyPartState.view);

		partSpot = spot;
		creature.partSpots[spot].part = gameObject;
		transform.parent = creature.partSpots[spot].bone.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		// Scale is taken from the new creature each time, so a part leaving a scaled-up creature
		// returns to 1 on an unscaled one.
		if (creature.scalePartsUp)
			SetScale(creature.scaleUpScale);
		else
			ResetScale();
		SetLayer(transform, creature.partSpots[spot].bone.layer);
		SetSegments(creature.dynamic);
		ActivateHurtBoxes(true);

		for (int i = 0; i < rotatingBones.Length; i++)
			creature.motion.anim.AddRotatingBodyPart(rotatingBones[i]);

		if (ability != null) {
			// A fresh ability object is made from the prefab on every attach, and Unattach hands
			// it to the creature for later detaching.
			activeAbility = ((GameObject)Instantiate(ability.gameObject, transform.position, Quaternion.identity)).GetComponent<BaseAbility>();
			activeAbility.bodypart = this;
			activeAbility.partTransform = transform;
			activeAbility.AttachTo(creature.gameObject, SASlot);
		}
	}

	public void Detach(CreatureScript creature, BodyPartState state) {
		// Unattach always runs first, so SetState never sees the part still on a bone.
		Unattach(creature);
		SetState(state);
	}

	public void DetachAndDropAt(CreatureScript creature, BodyPartState state, Vector3 pos) {
		// The position is set before SetState, so a new world wrapper spawns at pos.
		transform.position = pos;
		Detach(creature, state);
	}

	void Unattach(CreatureScript creature) {
		// RemoveBodyPart still gets the old spot index, because partSpot is only cleared
		// afterwards.
		creature.RemoveBodyPart(partSpot);
		partSpot = -1;

		for (int i = 0; i < rotatingBones.Length; i++)
			creature.motion.anim.RemoveRotatingBodyPart(rotatingBones[i]);

		//The creature detaches the ability after its abilities are updated
		if (activeAbility != null) {
			creature.abilitiesToDetach.Add(activeAbility);
			activeAbility = null;
		}

		// The segments lose their creature link and the hurt boxes go off; the part is left
		// unparented where it stands.
		SetSegments(null);
		ActivateHurtBoxes(false);
		transform.parent = null;
	}

	public void SetState(BodyPartState state) {
		//Leave the world
		if (worldPart != null) {
			// Unparenting before destroying the wrapper keeps this object from being destroyed
			// along with it.
			transform.parent = null;
			Destroy(worldPart.gameObject);
			worldPart = null;
		}
		Hide(false);
		ActivateHurtBoxes(false);

		// View and inventory have no case, so they end at the base state set above: shown,
		// unwrapped and with hurt boxes off.
		switch (state) {
		case BodyPartState.appear:
		case BodyPartState.drop:
		case BodyPartState.blastOff:
			// World parts take layer 0, except their colliders, which SetLayer keeps on HurtBoxes.
			SetLayer(transform, 0);
			worldPart = ((GameObject)Instantiate(worldPartPrefab, transform.position, Quaternion.identity)).GetComponent<WorldBodyPartScript>();
			worldPart.bpScript = this;
			transform.parent = worldPart.transform;
			if (state == BodyPartState.appear) {
				worldPart.SetVelocity(worldPart.appearVelocity);
				worldPart.StartCoroutine(worldPart.SpawnAppearEffect(worldPart.appearEffectSpawnTime));
			} else if (state == BodyPartState.drop) {
				worldPart.SetVelocity(worldPart.dropVelocity);
			} else {
				// A random rotation of up gives a random 3D direction; dropping z and normalising
				// leaves a random XY direction, which is scaled by a random speed between the
				// wrapper's min and max.
				Vector3 v = Random.rotation * (Vector3)Vector2.up;
				v.z = 0;
				worldPart.SetVelocity(v.normalized * Random.Range(worldPart.minBlastOffSpeed, worldPart.maxBlastOffSpeed));
			}
			break;
		case BodyPartState.destroy:
			Destroy(gameObject);
			break;
		}
	}

	void SetSegments(DynamicObject dynamic) {
		for (int i = 0; i < parts.Length; i++) {
			PartSegmentScript segment = parts[i].GetComponent<PartSegmentScript>();
			// The dynamic object is null when detached, so segments then point at no owner.
			segment.dynamicObject = dynamic;
			segment.bp = this;
		}
	}

	//Hurt boxes are the colliders of the part, they stay on their own layer
	void SetLayer(Transform t, int layer) {
		t.gameObject.layer = t.collider ? LayerMask.NameToLayer("HurtBoxes") : layer;
		foreach (Transform child in t)
			SetLayer(child, layer);
	}

	public void SetMaterial(Material mat) {
		// Only SetMaterial records originalMat; GiveEffectMat alone changes just what is rendered.
		originalMat = mat;
		GiveEffectMat(mat);
	}

	public void GiveEffectMat(Material mat) {
		for (int i = 0; i < parts.Length; i++) {
			// Segments without a renderer are skipped.
			if (parts[i].renderer)
				parts[i].renderer.material = mat;
		}
	}

	public void Hide(bool hide) {
		for (int i = 0; i < parts.Length; i++) {
			if (parts[i].renderer)
				parts[i].renderer.enabled = !hide;
		}
	}

	public void SetScale(float scale) {
		transform.localScale = Vector3.one * scale;
	}

	public void ResetScale() {
		transform.localScale = Vector3.one;
	}

	//The hurt boxes are the colliders under the segments
	public void ActivateHurtBoxes(bool activate) {
		for (int i = 0; i < parts.Length; i++) {
			// Only direct children of each segment are switched, not deeper descendants.
			foreach (Transform t in parts[i].transform) {
				if (t.collider)
					t.collider.enabled = activate;
			}
		}
	}

	public BaseAbility GetAbility() {
		// Returns the ability prefab, which is available even while detached; GetActiveAbility
		// gives the live copy or null.
		return ability;
	}

	public BaseAbility GetActiveAbility() {
		return activeAbility;
	}

	public string GetAbilityDescription() {
		// A part without an ability gives empty text, so the description ends after the part's
		// name.
		if (ability == null)
			return string.Empty;
		return ability.description;
	}
}
