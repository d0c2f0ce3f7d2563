/*
 * Moves a color capsule with the base class's gravity, friction and grid movement until a target
 * is set, then accelerates it toward that target. On arrival it spawns a "Color collected!"
 * indicator parented to the target, plays a sound, saves the color under its number and destroys
 * itself.
 */
using UnityEngine;

public class ColorCapsuleScript : PickUpScript
{
	public GameObject colorCollectedPrefab;
	
	public int colorNum;
	
	void Update()
	{
		if(floatyPickUp == null)
		{
			if(!ignoreGravity)
			{
				ApplyGravity();
			}
			Friction();
			Move();
			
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
			float dot = Vector3.Dot(direction, (floatyPickUp.position - transform.position).normalized);
			
			// A negative dot means this frame's step passed the target, so an overshoot also
			// counts as arrival.
			if((floatyPickUp.position - transform.position).magnitude < .1f || dot < 0f)
			{
				IndicatorScript ind = ((GameObject)Instantiate(colorCollectedPrefab, floatyPickUp.position, Quaternion.identity)).GetComponent<IndicatorScript>();
				
				ind.transform.parent = floatyPickUp;
				ind.textYellow.text = "Color collected!";
				ind.textYellowShadow.text = "Color collected!";
				GameHandler.Instance.PlayClip(Clip.GETLIFE);
				SaveScript.SaveColorCollected("Color"+colorNum.ToString());
				
				Destroy(gameObject);
			}
		}
	}
}
