/*
 * Animates one spawned effect through its nodes. Update applies the current node's scale and
 * position rates every frame. FixedUpdate counts down the node's duration and steps to the next
 * node. After the last node, it can ask the holder to spawn the following entry, then destroys
 * itself.
 */
using UnityEngine;

public class EffectScript : MonoBehaviour
{
	private float duration;

	private float lifeTime;

	private Vector3 animateScale;

	private Vector3 animateOffset;

	private bool createNextAfterDuration;

	private int num;

	private EffectHolderScript holder;

	private EffectAnimNode[] nodes;

	private int n;

	private float nodeTimer;

	public void Init(EffectHolderScript _holder, int _num, bool _createNextAfterDuration, bool randomRot, EffectAnimNode[] _nodes)
	{
		nodes = _nodes;
		holder = _holder;
		num = _num;
		createNextAfterDuration = _createNextAfterDuration;
		if (randomRot)
		{
			base.transform.localRotation = Random.rotation;
		}
		// Init reads nodes[0], so at least one node is required.
		nodeTimer = nodes[0].duration;
	}

	private void Update()
	{
		if (nodes != null)
		{
			base.transform.localScale += nodes[n].scaleChange * Time.deltaTime;
			base.transform.position += nodes[n].posChange * Time.deltaTime;
		}
	}

	private void FixedUpdate()
	{
		nodeTimer -= Time.deltaTime;
		if (nodeTimer <= 0f)
		{
			ToNextNode();
		}
	}

	private void ToNextNode()
	{
		// Runs when the last node's time runs out; for example, three 0.5 s nodes give about 1.5 s
		// of life.
		if (n + 1 == nodes.Length)
		{
			if (createNextAfterDuration && holder != null)
			{
				holder.CreateEffect(num + 1, holder.effects[num + 1].startScale);
			}
			Object.Destroy(base.gameObject);
		}
		else
		{
			n++;
			nodeTimer = nodes[n].duration;
		}
	}
}
