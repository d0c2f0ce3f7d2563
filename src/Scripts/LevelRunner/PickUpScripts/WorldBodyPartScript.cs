/*
 * A body part lying in the world as a pickup. Until floatyPickUp is set, it runs pickup physics
 * and becomes collectable once lifeTime reaches canPickUpAfter. After that, it accelerates toward
 * that transform in XY up to a capped speed, and hands itself to its inventory when closer than
 * 0.1 or once it has passed the target.
 */
using UnityEngine;

public class WorldBodyPartScript : PickUpScript
{
	[HideInInspector]
	public BodyPartScript bpScript;
	
	void Start()
	{
		lvl = LevelScript.Instance;
		// Start flattens z to 0, so later movement stays in the XY plane.
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
	}
	
	void Update()
	{
		if(floatyPickUp == null)
		{
			PickUpPhysics();
			
			lifeTime += Time.deltaTime;
			if(!canPickUp && lifeTime >= canPickUpAfter)
			{
				canPickUp = true;
			}
		}
		else
		{
			Vector3 direction = (floatyPickUp.position - transform.position).normalized;
			direction.z = 0;
			
			floatySpeed += floatyPickUpAcc*Time.deltaTime;
			if(floatySpeed > floatyPickUpMaxSpeed)
			{
				floatySpeed = floatyPickUpMaxSpeed;
			}
			
			transform.position += floatySpeed*direction*Time.deltaTime;
			// A negative dot means this frame's step overshot the target, which counts as arrival.
			float dot = Vector3.Dot(direction, (floatyPickUp.position - transform.position).normalized);
			
			if((floatyPickUp.position - transform.position).magnitude < .1f || dot < 0f)
			{
				floatyPickUp.GetComponent<InventoryAbilityScript>().AddMe(this);
			}
		}
	}
}
