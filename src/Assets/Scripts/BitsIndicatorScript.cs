/*
 * A floating pickup label that shows "+ N bit" for 1.8 seconds and "+ 1 life!" for 3 seconds after
 * each AddBit or AddLife call. The label rises and is destroyed once both timers have run out. The
 * shadow meshes mirror the main texts every frame.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
public class BitsIndicatorScript : IndicatorScript {

	int bitsGetAmount = 0;
	float addBitsTimer = 0;
	float addLifeTimer = 0;
	[HideInInspector]
	public DynamicObject dynamic;

	void Update () {
		// The label rises at 14 world units per second until its local height reaches 2.55. It is
		// then clamped there.
		if(text.transform.localPosition.y < 2.55f){
			text.transform.position += Vector3.up*Time.deltaTime*14;
		}else{
			text.transform.localPosition = Vector3.up*2.55f;
		}
		addBitsTimer -= Time.deltaTime;
		addLifeTimer -= Time.deltaTime;
		ShowGetString();
		textShadow.text = text.text;
		textYellowShadow.text = textYellow.text;
		// Both timers start at zero, so the object is destroyed on its first Update unless AddBit
		// or AddLife was called before it.
		if(addBitsTimer < 0 && addLifeTimer < 0)Destroy(gameObject);
	}
	
	void ShowGetString(){
		if(addBitsTimer > 0){
			text.text = "+ " + bitsGetAmount.ToString() + " bit";
		}else{
			text.text = String.Empty;
		}
		if(addLifeTimer > 0){
			textYellow.text = "+ 1 life!";
		}else{
			textYellow.text = String.Empty;
		}
	}
	
	/// <summary>
	/// Each call snaps the label back down and adds to the running total. For example, AddBit(5)
	/// twice within 1.8 seconds shows "+ 10 bit".
	/// </summary>
	public void AddBit(int amount){
		text.transform.localPosition = Vector3.up*1.15f;
		bitsGetAmount += amount;
		addBitsTimer = 1.8f;
	}
	
	public void AddLife(int amount){
		addLifeTimer = 3f;
	}
}
