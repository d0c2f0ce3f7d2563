/*
 * Copies the position of a creature's motion transform onto this object every frame, except while
 * the creature reports being buried. Both public fields must be assigned before Update runs.
 */
using UnityEngine;

public class StickToCreatureScript : MonoBehaviour
{
	[HideInInspector]
	public DynamicObject stickTo;

	[HideInInspector]
	public MotionScript stickToMotion;

	private Transform t;

	private void Start()
	{
		t = base.transform;
	}

	private void Update()
	{
		if (!stickTo.GetIsBuried())
		{
			t.position = stickToMotion.tf.position;
		}
	}
}
