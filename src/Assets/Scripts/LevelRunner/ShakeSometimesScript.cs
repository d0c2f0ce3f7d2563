/*
 * After a random 0–10 s wait, shakes all cameras and plays a rumble, then repeats every 3–13 s.
 */
using System.Collections;
using UnityEngine;

public class ShakeSometimesScript : MonoBehaviour
{
	void Start ()
	{
		StartCoroutine(ShakeCoroutine(Random.value*10f));
	}
	
		
	IEnumerator ShakeCoroutine(float after)
	{
		yield return new WaitForSeconds(after);
			
		CameraController.Instance.ShakeAll(CameraShakes.LONGMEDIUM);
		GameHandler.Instance.PlayClip(Clip.RUMBLE, true);
		
		StartCoroutine(ShakeCoroutine(3f + Random.value*10f));
	}
}
