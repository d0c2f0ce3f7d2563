/*
 * Spawns a sequence of effect objects from a list of settings. Each entry appears either
 * immediately, after a set delay, or chained to the end of the previous effect. Every spawned
 * effect gets an EffectScript that plays the entry's animation nodes. For chained entries, that
 * EffectScript calls CreateEffect back with the next index when it finishes. The holder destroys
 * itself once the last entry is spawned, unless its audio is still playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectHolderScript : MonoBehaviour
{
	[Serializable]
	public class EffectSettings
	{
		public GameObject prefab;

		public float creationTime;

		public bool createAtEndOfPreviousEffect;

		public bool attach;

		public bool randomRot;

		public Material mat;

		public EffectAnimNode[] nodes;

		public Vector3 offset;

		public Vector3 startScale;
	}

	public bool attach;

	public EffectSettings[] effects;

	private int createdEffects;

	private void Start()
	{
		for (int i = 0; i < effects.Length; i++)
		{
			// Chained entries are skipped here; only the previous effect's EffectScript creates
			// them.
			if (!effects[i].createAtEndOfPreviousEffect)
			{
				if (effects[i].creationTime == 0f)
				{
					CreateEffect(i, effects[i].startScale);
				}
				else
				{
					StartCoroutine(CreateEffectAfter(i, effects[i].creationTime));
				}
			}
		}
	}

	private IEnumerator CreateEffectAfter(int num, float after)
	{
		yield return new WaitForSeconds(after);
		CreateEffect(num, effects[num].startScale);
	}

	public void CreateEffect(int num, Vector3 inScale)
	{
		createdEffects++;
		GameObject effect = (GameObject)UnityEngine.Object.Instantiate(effects[num].prefab, base.transform.position + effects[num].offset, base.transform.rotation);
		if (effects[num].attach)
		{
			// Attached effects take this holder's parent, so they follow whatever the holder was
			// attached to.
			effect.transform.parent = base.transform.parent;
		}
		effect.transform.localScale = inScale;
		effect.GetComponent<MeshRenderer>().material = effects[num].mat;
		EffectScript effectScript = effect.AddComponent<EffectScript>();
		bool createNextAfterDuration = false;
		// The next entry is checked only if one exists, which keeps num + 1 in range.
		if (effects.Length != num + 1 && effects[num + 1].createAtEndOfPreviousEffect)
		{
			createNextAfterDuration = true;
		}
		effectScript.Init(this, num, createNextAfterDuration, effects[num].randomRot, effects[num].nodes);
		// Once every entry has been spawned, the holder removes itself unless its audio is still
		// playing.
		if (createdEffects == effects.Length && (base.audio == null || !base.audio.isPlaying))
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
