/*
 * Keeps one live creature per prefab slot at this object's position. A coroutine waits a random
 * time between the min and max intervals, respawns the first slot whose creature is gone, and then
 * schedules itself again. Each spawn shows the optional effect, waits half a second, creates the
 * creature, sets its faction and registers it with GameHandler.
 */
using UnityEngine;
using System.Collections;

public class EndlessBattleSpawnerScript : MonoBehaviour 
{
	public float respawnIntervalMin = 10.0f;
	public float respawnIntervalMax = 20.0f;

	public Faction faction;
	public GameObject[] creaturePrefabs;
	public GameObject spawnEffect;

	/// <summary>
	/// Slot i holds the live instance of creaturePrefabs[i]; a null or destroyed object marks the
	/// slot for respawn.
	/// </summary>
	GameObject[] creatures;
	
	void Start()
	{
		creatures = new GameObject[creaturePrefabs.Length];

		StartCoroutine( CheckToSpawn( Random.Range( respawnIntervalMin, respawnIntervalMax ) ) );
	}
	
	IEnumerator CheckToSpawn( float after )
	{
		yield return new WaitForSeconds( after );
		
		//Find the first object that needs respawning and respawn it
		for( int i = 0; i < creaturePrefabs.Length; i ++ )
		{
			// At most one slot is refilled per check, so several dead creatures come back one per
			// interval.
			if( creatures[i] == null )
			{
				StartCoroutine( Spawn( creaturePrefabs[i], i ) );
				break;
			}
		}

		// The check restarts itself with a new random delay, so the loop runs for as long as the
		// component runs coroutines.
		StartCoroutine( CheckToSpawn( Random.Range( respawnIntervalMin, respawnIntervalMax ) ) );
	}
	
	IEnumerator Spawn( GameObject prefab, int num )
	{
		if( spawnEffect != null )
		{
			Instantiate( spawnEffect, transform.position, spawnEffect.transform.localRotation );
		}	

		// The effect appears half a second before the creature does.
		yield return new WaitForSeconds( 0.5f );
		
		GameObject creature = (GameObject)Instantiate( prefab, transform.position, Quaternion.identity );
		DynamicObject dynamic = creature.GetComponent<DynamicObject>();
		// The faction enum is passed as its integer value.
		dynamic.SetFaction( (int)faction );
		
		GameHandler.Instance.AddCreature( dynamic.creature );
		
		//And save the creature in the arrays
		creatures[num] = dynamic.gameObject;
	}
}
