/*
 * Tracks which creatures and hit boxes are inside a trigger sphere on a child of a creature, and
 * answers sight queries for that creature. Trigger enter and exit events add or remove
 * Creatures-layer objects in creaturesInRange and HitBoxes-layer objects in hitBoxesInRange.
 * creaturesInRange and creaturesInSight are parallel arrays that AddCreature and RemoveCreature
 * resize together. Reevaluate refills the sight flags by raycasting and recounts hostile, doubtful
 * and friendly creatures among those in sight. The queries read those stored flags, and several
 * call Reevaluate when they meet a destroyed creature, then revisit the same index.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( SphereCollider ) )]
[RequireComponent( typeof( Rigidbody ) )]

public class VisionScript : MonoBehaviour
{
	//Array of creatures seen, and bool array of if they are in line-of-sight
	public float instinctRange;
	public float instinctTime = 4.0f;
	/// <summary>
	/// creaturesInSight[i] is the line-of-sight flag for creaturesInRange[i]; both arrays change
	/// length together.
	/// </summary>
	public GameObject[] creaturesInRange;
	public bool[] creaturesInSight;
	/// <summary>
	/// Holds GameObjects on the HitBoxes layer, cast back to GameObject wherever they are read.
	/// </summary>
	public ArrayList hitBoxesInRange;
	/// <summary>
	/// The three counts cover only creatures that passed the line-of-sight test in the last
	/// Reevaluate.
	/// </summary>
	public int numHostiles;
	public int numDoubtful;
	public int numFriends;

	[HideInInspector]
	public GameObject owner;
	Transform tf;
	SphereCollider visionSphere;
	
	void Awake()
	{
		// The parent is the creature this vision belongs to; its faction and position are used by
		// the queries.
		owner = transform.parent.gameObject;
		tf = collider.transform;
		visionSphere = GetComponent<SphereCollider>();
		hitBoxesInRange = new ArrayList();

		// Adds a kinematic, gravity-free body when none is present, so the trigger sphere gets
		// trigger events without falling under physics.
		if( !rigidbody )
		{
			Rigidbody r = gameObject.AddComponent<Rigidbody>();
			r.isKinematic = true;
			r.useGravity = false;
		}
	}
	
	void OnTriggerEnter( Collider other )
	{
		// A creature is added only once, and Reevaluate runs right away so the counts and sight
		// flags include it.
		if( other.gameObject.layer == LayerMask.NameToLayer( "Creatures" ) && !ArrayUtilities.GameObjectArrayContains( other.gameObject, ref creaturesInRange ) )
		{
			AddCreature( other.gameObject );
			Reevaluate();
		}
		else if( other.gameObject.layer == LayerMask.NameToLayer( "HitBoxes" ) && !hitBoxesInRange.Contains( other.gameObject ) )
		{
			// Destroyed hit boxes are pruned before each add, so the list does not keep dead
			// entries between queries.
			CleanUpHitBoxesInRange();
			hitBoxesInRange.Add( other.gameObject );
		}
	}
	
	void OnTriggerExit( Collider other )
	{
		if( other.gameObject.layer == LayerMask.NameToLayer( "Creatures" ) && ArrayUtilities.GameObjectArrayContains( other.gameObject, ref creaturesInRange ) )
		{
			RemoveCreature( other.gameObject );
			Reevaluate();
		}
		else if( other.gameObject.layer == LayerMask.NameToLayer( "HitBoxes" ) && hitBoxesInRange.Contains( other.gameObject ) )
		{
			hitBoxesInRange.Remove( other.gameObject );
		}
	}
	
	private void CleanUpHitBoxesInRange()
	{
		ArrayList temp = new ArrayList();
		
		//Clear out destroyed objects
		for( int i = 0; i < hitBoxesInRange.Count; i++ )
		{
			if( (GameObject)hitBoxesInRange[i] != null )
				temp.Add( hitBoxesInRange[i] );
		}
		
		hitBoxesInRange = new ArrayList( temp );
	}
	
	public Transform ProjectileInRange( Vector3 from, int range, int faction )
	{
		CleanUpHitBoxesInRange();

		Transform closest = null;
		// The start value is twice the range, so any projectile inside the strict range replaces
		// it. With range 5 and hostile projectiles at distances 3 and 4, the one at 3 is returned;
		// with none inside 5, null is returned.
		float smallestDistance = range * 2;
		
		for( int i = 0; i < hitBoxesInRange.Count; i++ )
		{
			//First check if the object is a projectile, and the hitbox is an enemy
			if( ((GameObject)hitBoxesInRange[i]).GetComponent<ProjectileScript>() != null &&
				GameHandler.Instance.GetFactionRelation( faction, ((GameObject)hitBoxesInRange[i]).GetComponent<HitBoxScript>().faction ) == FactionRelation.hostile )
			{
				//and is within range
				if( (((GameObject)hitBoxesInRange[i]).transform.position - from).magnitude < range )
				{
					float d = (((GameObject)hitBoxesInRange[i]).transform.position - from).magnitude;
					
					if( d < smallestDistance )
					{
						smallestDistance = d;
						closest = ((GameObject)hitBoxesInRange[i]).transform;
					}
				}
			}
		}
		
		//Return could be null
		return closest;
	}

	public void Reevaluate()
	{
		numHostiles = 0;
		numDoubtful = 0;
		numFriends = 0;
		
		// A null entry is removed and i is stepped back, so the same index is checked again after
		// the removal.
		for( int i = 0; i < creaturesInRange.Length; i++ )
		{
			if( creaturesInRange[i] == null )
			{
				RemoveCreature( creaturesInRange[i] );
				i --;
			}
			//Else, see if it's in line of sight
			else
			{
				Vector2 dir = creaturesInRange[i].transform.position - tf.position;
				LevelScript.RayInfo info = new LevelScript.RayInfo();
				// The ray reaches at most the sphere radius; the creature counts as seen only if
				// the ray gets at least as far as the creature. A creature 4 units away with the
				// ray stopping at 2.5 is hidden.
				LevelScript.Instance.SightRayCast( tf.position, dir.normalized, visionSphere.radius, ref info );
				if( info.distance >= dir.magnitude )
					creaturesInSight[i] = true;
				else
				{
					creaturesInSight[i] = false;
					// Hidden creatures are left out of all three counts.
					continue;
				}

				//Else, get faction relationship
				FactionRelation relation = GameHandler.Instance.GetFactionRelation(
					owner.GetComponent<DynamicObject>().GetFaction(),
					creaturesInRange[i].GetComponent<DynamicObject>().GetFaction() );

				// Cuddly and friendly both count as friends; any other relation is not counted.
				switch( relation )
				{
					case FactionRelation.cuddly:
						numFriends ++;
						break;
					case FactionRelation.friendly:
						numFriends ++;
						break;
					case FactionRelation.cautious:
						numDoubtful ++;
						break;
					case FactionRelation.hostile:
						numHostiles ++;
						break;
				}
			}
		}
	}

	public int HostileCreaturesInSight()
	{
		return numHostiles;
	}

	/// <summary>
	/// Reads the flags from the last Reevaluate; no new raycast is made here.
	/// </summary>
	public bool PlayerInSight()
	{
		for( int i = 0; i < creaturesInRange.Length; i++ )
		{
			if( !creaturesInSight[i] )
				continue;
			
			if( GameHandler.Instance.IsPlayer( creaturesInRange[i] ) )
			{
				return true;
			}			
		}

		return false;
	}
	
	public int FriendlyCreaturesInSight()
	{
		return numFriends;
	}
	
	public Transform GetClosest( FactionRelation ofRelation )
	{
		int closest = -1;
		// Creatures 1000 units or more from the owner are never chosen.
		float smallestDistance = 1000.0f;
		
		for( int i = 0; i < creaturesInRange.Length; i++ )
		{
			if( creaturesInRange[i] == null )
			{
				// A destroyed entry triggers a full Reevaluate, which clears nulls and refreshes
				// the flags, and the same index is then checked again.
				Reevaluate();
				i --;
				continue;
			}
			//Else, see if it's in line of sight
			
			if( !creaturesInSight[i] )
				continue;

			//Else, get faction relationship
			FactionRelation relation = GameHandler.Instance.GetFactionRelation(
				owner.GetComponent<DynamicObject>().GetFaction(),
				creaturesInRange[i].GetComponent<DynamicObject>().GetFaction() );
			
			if( relation == ofRelation )
			{
				// Distance is measured from the owner's position, not from the vision sphere.
				float d = ( creaturesInRange[i].transform.position - owner.transform.position ).magnitude;
				
				//Regular, closest object code
				if( d < smallestDistance )
				{
					closest = i;
					smallestDistance = d;
				}
			}
		}
		
		//Return could be null
		if( closest == -1 )
			return null;
		return creaturesInRange[closest].transform;
	}
	
	public bool CreatureIsInSight( Transform creatureTransform )
	{
		for( int i = 0; i < creaturesInRange.Length; i++ )
		{
			// The sight flag is checked before the null check, so a destroyed creature whose flag
			// is false is skipped without any cleanup.
			if( !creaturesInSight[i] )
				continue;
			
			if( creaturesInRange[i] == null )
			{
				Reevaluate();
				i --;
			}
			else if( creaturesInRange[i].transform == creatureTransform )
				return true;
		}
		
		//If it wasn't found, then it must not be visible
		return false;
	}
	
	private void AddCreature( GameObject creature )
	{
		// The sight array is grown to the new length; old flags keep their indices, and the extra
		// slot stays false until Reevaluate runs.
		ArrayUtilities.AddToGameObjectArray( creature, ref creaturesInRange );
		
		//Re-create sight array
		bool[] temp = new bool[creaturesInRange.Length];
		for( int i = 0; i < creaturesInSight.Length; i++ )
			temp[i] = creaturesInSight[i];
		creaturesInSight = temp;
	}
	
	//Removes a given creature from the list
	private void RemoveCreature( GameObject creature )
	{			
		// The index reported by the removal is the flag that gets dropped, which keeps both arrays
		// aligned.
		int removed = ArrayUtilities.RemoveFromGameObjectArray( creature, ref creaturesInRange );
		
		// With one flag or none left, the result is simply an empty array.
		if( creaturesInSight.Length <= 1 )
		{
			creaturesInSight = new bool[0];
			return;
		}
		
		//Else, make a new array without the one at the removed index
		int t = 0;
		// Copies every flag except the removed one: flags a, b, c with index 1 removed give a, c.
		bool[] temp = new bool[creaturesInSight.Length - 1];
		for( int i = 0; i < creaturesInSight.Length; i++ )
		{
			if( i != removed )
			{
				temp[t] = creaturesInSight[i];
				t ++;
			}
		}
		creaturesInSight = temp;
	}
	
	/// <summary>
	/// Returns the controller of the first faction-0 creature within inRange and in sight that has
	/// just pressed attack, is not already talking, and has no inventory or an inventory not in
	/// use. Returns null when no creature qualifies.
	/// </summary>
	public ControlScript GetCreatureToTalkTo( float inRange )
	{
		for( int i = 0; i < creaturesInRange.Length; i++ )
		{
			if( creaturesInRange[i] == null )
			{
				Reevaluate();
				i --;
				continue;
			}
			//Else, see if it's in line of sight
			
			//If it's not part of the mayor faction, then it's not a friendly
			if( creaturesInRange[i].GetComponent<DynamicObject>().GetFaction() != 0 )
				continue;
			
			
			// Distance is measured from the owner, with a creature exactly at inRange still
			// accepted.
			if( ( creaturesInRange[i].transform.position - owner.transform.position ).magnitude > inRange )
				continue;
			
			//Real creatures in sight require a line-of-sight check
			if( !creaturesInSight[i] )
				continue;
			
			CreatureScript cs = creaturesInRange[i].GetComponent<CreatureScript>();
			// The button read belongs to the other creature's own controller, so the exchange
			// starts from that creature's attack press.
			if( cs.ctrl.GetNewButtonBypass( Button.attack ) && !cs.dynamic.isTalking )
			{
				if( cs.inventory != null )
				{
					if( !cs.inventory.isBeingUsed )
						return cs.ctrl;
				}
				else
					return cs.ctrl;
			}
		}
		
		return null;
	}
}
