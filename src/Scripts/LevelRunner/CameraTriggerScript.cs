/*
 * When a player enters, sets that player's camera distance from the inspector values; Z offsets
 * above -14 also zero its view limit. Exiting resets both for the same camera.
 */
using UnityEngine;

public class CameraTriggerScript : MonoBehaviour {
	
	public float distanceX;
	public float distanceZ;
	public float distanceY;
	
	public void OnTriggerEnter(Collider c)
	{
		if(c.gameObject.tag == "Player")
		{
			// A Y distance of zero means unset and falls back to 3.
			CameraController.Instance.SetDistanceTo(
				c.gameObject.GetComponent<CreatureScript>().camNum,
				new Vector3(distanceX,distanceY == 0? 3f : distanceY,distanceZ)
			);
			
			if(distanceZ > -14f)
			{
				CameraController.Instance.SetViewLimitTo(c.gameObject.GetComponent<CreatureScript>().camNum, 0f, 0f);
			}
		}
	}
	
	public void OnTriggerExit(Collider c)
	{
		if(c.gameObject.tag == "Player")
		{
			CameraController.Instance.ResetDistance(c.gameObject.GetComponent<CreatureScript>().camNum);
			CameraController.Instance.ResetViewLimit(c.gameObject.GetComponent<CreatureScript>().camNum);
		}
	}
}
