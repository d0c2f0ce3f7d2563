/*
 * Shows a prompt above the trigger while at least one human creature is inside. Awake spawns it
 * hidden at actionOffset above; entries and exits on the Creatures layer update a list of
 * CreatureScripts, and the prompt is visible exactly when that list is non-empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteractActionTriggerScript : MonoBehaviour {
	
	public GameObject actionPrefab;
	GameObject action;
	
	public float actionOffset;
	
	List<CreatureScript> creatures = new List<CreatureScript>();
	
	public void Awake () {
		action = (GameObject)Instantiate(actionPrefab, transform.position + Vector3.up*actionOffset, actionPrefab.transform.rotation);
		action.SetActive(false);
	}
	
	public void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer != LayerMask.NameToLayer("Creatures") || !other.GetComponent<DynamicObject>().human)
		{
			return;
		}
		
		// Duplicates are skipped, so a single exit removes the creature.
		if(!creatures.Contains(other.gameObject.GetComponent<CreatureScript>()))
		{
			creatures.Add(other.gameObject.GetComponent<CreatureScript>());
		}
		
		action.SetActive(creatures.Count > 0);
	}
	
	public void OnTriggerExit(Collider other)
	{
		if(other.gameObject.layer != LayerMask.NameToLayer("Creatures") || !other.GetComponent<DynamicObject>().human)
		{
			return;
		}
		
		if(creatures.Contains(other.gameObject.GetComponent<CreatureScript>()))
		{
			creatures.Remove(other.gameObject.GetComponent<CreatureScript>());
		}
		
		action.SetActive(creatures.Count > 0);
	}
}
