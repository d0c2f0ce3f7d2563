using UnityEngine;

public class BodyPartScript : MonoBehaviour {

	public int index;
	[HideInInspector]
	public int partSpot = -1;
	[HideInInspector]
	public bool isSaved;
	public BoneType type;
	public GameObject[] parts = new GameObject[0];
	public BaseAbility ability;
	[HideInInspector]
	public Material originalMat;

	public bool FitsOn(BoneType bone) {
		return bone == type;
	}

	public void Attach(CreatureScript creature, int spot) {
		Attach(creature, spot, -1);
	}

	public void AttachWithSA(CreatureScript creature, int spot) {
		Attach(creature, spot, -1);
	}

	public void Attach(CreatureScript creature, int spot, int SASlot) {
		partSpot = spot;
		creature.partSpots[spot].part = gameObject;
		transform.parent = creature.partSpots[spot].bone.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		SetSegmentsOwner(creature.dynamic);
	}

	void SetSegmentsOwner(DynamicObject owner) {
		for (int i = 0; i < parts.Length; i++) {
			if (parts[i].GetComponent<PartSegmentScript>())
				parts[i].GetComponent<PartSegmentScript>().dynamicObject = owner;
		}
	}

	public void Detach(CreatureScript creature, BodyPartState state) {
		creature.RemoveBodyPart(partSpot);
		transform.parent = null;
		SetSegmentsOwner(null);
		SetState(state);
	}

	public void DetachAndDropAt(CreatureScript creature, BodyPartState state, Vector3 pos) {
		Detach(creature, state);
		transform.position = pos;
	}

	public void SetState(BodyPartState state) {
		if (state == BodyPartState.destroy)
			Destroy(gameObject);
	}

	public void SetMaterial(Material mat) {
		originalMat = mat;
		GiveEffectMat(mat);
	}

	public void GiveEffectMat(Material mat) {
		for (int i = 0; i < parts.Length; i++) {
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

	public void ActivateHurtBoxes(bool activate) {
		for (int i = 0; i < parts.Length; i++) {
			if (parts[i].collider)
				parts[i].collider.enabled = activate;
		}
	}

	public BaseAbility GetAbility() {
		return ability;
	}

	public BaseAbility GetActiveAbility() {
		return ability;
	}

	public string GetAbilityDescription() {
		return GameHandler.Instance.partDescriptionData.descriptions[index];
	}
}
