/*
 * Base behavior for a collectible moving on the level's block grid. Start flattens it to z 0 and
 * launches it in a random in-plane direction at a speed between the blast-off limits. Each frame
 * without a target it is pushed out of solid cells, gets gravity and friction, and Move sweeps it
 * through the grid with bouncing. Once SetFloatyPickUp names a target it flies there and grants
 * one bit on arrival. OnTriggerStay sets nudges that the next Move consumes.
 */
using UnityEngine;
using System;
using System.Collections;

public class PickUpScript : MonoBehaviour
{
	/// <summary>
	/// Set in Start; Open and Move dereference it.
	/// </summary>
	protected LevelScript lvl;
	
	public bool ignoreGravity;
	public float maxFallingSpeed;
	public float gravity;
	public float groundFriction;
	public float airFriction;
	public float velocityForBounce;
	public float bouncyness;
	public Vector2 dropVelocity;
	public Vector2 appearVelocity;
	
	public float duration;
	public float canPickUpAfter;
	
	public GameObject appearEffect;
	public float appearEffectSpawnTime;
	
	protected float lifeTime;
	/// <summary>
	/// Turns true once lifeTime reaches canPickUpAfter; this class never sets it back.
	/// </summary>
	[HideInInspector]
	public bool canPickUp;
	protected bool onGround;
	/// <summary>
	/// One-frame nudges from OnTriggerStay, added in Move and then zeroed.
	/// </summary>
	protected float pickUpPushX;
	protected float pickUpPushY;
	
	protected Vector3 velocity;
	
	public float floatyPickUpAcc;
	public float floatyPickUpMaxSpeed;
	[HideInInspector]
	public Transform floatyPickUp;
	protected float floatySpeed;
	
	public float minBlastOffSpeed;
	public float maxBlastOffSpeed;
	
	void Start()
	{
		lvl = LevelScript.Instance;
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		
		// Rotating up by a random rotation and dropping z gives a random XY direction,
		// renormalized before scaling.
		velocity = (UnityEngine.Random.rotation*(Vector3)Vector2.up);
		velocity.z = 0;
		velocity = velocity.normalized*UnityEngine.Random.Range(minBlastOffSpeed, maxBlastOffSpeed);
	}
	
	private void DisplaceTo(int x, int y)
	{
		// Integer coordinates are cell centres under the +.5 rounding used elsewhere.
		transform.position = new Vector2(x, y);
	}

	private bool Open(int x, int y)
	{
		return (lvl.IsLegal(x, y) && !lvl.GetSolidBlock(x, y));
	}
	
	private void Check(int x, int y)
	{
		// Once an earlier Check moved the pickup into an open cell, later candidates are skipped,
		// so the first open neighbour wins.
		if(Open((int)(transform.position.x+.5f), (int)(transform.position.y+.5f)))
		{
			return;
		}
		
		if(Open(x, y))
		{
			DisplaceTo(x, y);
		}
	}
	
	public void PickUpPhysics()
	{
		// Rounds to the nearest cell for non-negative positions: 3.6 gives int(4.1) = 4.
		int x = (int)(transform.position.x+.5f);
		int y = (int)(transform.position.y+.5f);
		
		if(!Open(x, y))	//displace
		{
			Check(x, y+1);
			Check(x, y-1);
			Check(x+1, y);
			Check(x-1, y);
			
			Check(x+1, y+1);
			Check(x-1, y+1);
			Check(x+1, y-1);
			Check(x-1, y-1);
		}
		
		if(!ignoreGravity)
		{
			ApplyGravity();
		}
		Friction();
		Move();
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
			
			// A duration of zero or less means the pickup never expires.
			if(duration > 0 && lifeTime >= duration)
			{
				Destroy(gameObject);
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
			
			if((floatyPickUp.position - transform.position).magnitude < .1f || dot < 0f)
			{
				floatyPickUp.GetComponent<DynamicObject>().GiveBits(1);
				
				Destroy(gameObject);
			}
		}
	}
	
	protected void Friction()
	{
		float fric;
		if(onGround)
		{
			fric = groundFriction;
		}
		else
		{
			fric = airFriction;
		}
		
		// Friction moves x toward zero without crossing it: velocity 1, friction 10 over 0.2 s
		// would give -1, clamped to 0.
		if(velocity.x > 0f)
		{
			velocity.x -= fric*Time.deltaTime;
			if(velocity.x < 0f)
			{
				velocity.x = 0f;
			}
		}
		else if(velocity.x < 0f)
		{
			velocity.x += fric*Time.deltaTime;
			if(velocity.x > 0f)
			{
				velocity.x = 0f;
			}
		}
		
		// Only without gravity does y get friction; otherwise gravity and collisions handle it.
		if(ignoreGravity)
		{
			if(velocity.y > 0f)
			{
				velocity.y -= fric*Time.deltaTime;
				if(velocity.y < 0f)
				{
					velocity.y = 0f;
				}
			}
			else if(velocity.y < 0f)
			{
				velocity.y += fric*Time.deltaTime;
				if(velocity.y > 0f)
				{
					velocity.y = 0f;
				}
			}
		}
	}
	
	protected void ApplyGravity()
	{
		// maxFallingSpeed caps a downward velocity: with -10, a velocity of -12 is set to -10.
		if(velocity.y > maxFallingSpeed)
		{
			velocity.y -= gravity*Time.deltaTime;
		}
		else
		{
			velocity.y = maxFallingSpeed;
		}
	}
	
	public void SetVelocity(Vector2 set)
	{
		velocity = set;
	}
	
	public void AddToVelocity(Vector2 add)
	{
		velocity += (Vector3)add;
	}
	
	public IEnumerator SpawnAppearEffect(float wait)
	{
		yield return new WaitForSeconds(wait);
		Instantiate(appearEffect, transform.position, Quaternion.identity);
	}
	
	public void SetFloatyPickUp(Transform towards)
	{
		floatyPickUp = towards;
		floatySpeed = 0f;
	}
	
	public void OnTriggerStay(Collider other)
	{
		if(other.gameObject.layer != gameObject.layer)
		{
			return;
		}

		// Pushes away from the other object at 2 units per second; opposite pushes in one frame
		// cancel to zero, and equal x picks a random side.
		if(other.transform.position.x > transform.position.x)
		{
			if(pickUpPushX > 0f)
			{
				pickUpPushX = 0f;
			}
			else
			{
				pickUpPushX = -Time.deltaTime*2f;
			}
		}
		else if(other.transform.position.x < transform.position.x)
		{
			if(pickUpPushX < 0f)
			{
				pickUpPushX = 0f;
			}
			else
			{
				pickUpPushX = Time.deltaTime*2f;
			}
		}
		else
		{
			if(UnityEngine.Random.value > .5f)
			{
				pickUpPushX = Time.deltaTime*2f;
			}
			else
			{
				pickUpPushX = -Time.deltaTime*2f;
			}
		}
			
		// Vertical separation only applies in the air, so resting pickups do not lift each other.
		if(!onGround)
		{
			if(other.transform.position.y > transform.position.y)
			{
				if(pickUpPushY > 0f)
				{
					pickUpPushY = 0f;
				}
				else
				{
					pickUpPushY = -Time.deltaTime*2f;
				}
			}
			else if(other.transform.position.y < transform.position.y)
			{
				if(pickUpPushY < 0f)
				{
					pickUpPushY = 0f;
				}
				else
				{
					pickUpPushY = Time.deltaTime*2f;
				}
			}
			else
			{
				if(UnityEngine.Random.value > .5f)
				{
					pickUpPushY = Time.deltaTime*2f;
				}
				else
				{
					pickUpPushY = -Time.deltaTime*2f;
				}
			}
		}
	}
	
	protected void Move()
	{
		Vector3 pos = transform.position;
		Bounds bounds = collider.bounds;
		Vector3 move = velocity*Time.deltaTime;
			
		move.x += pickUpPushX;
		pickUpPushX = 0f;
		move.y += pickUpPushY;
		pickUpPushY = 0f;
		
		// Returning here keeps onGround unchanged, so a resting pickup keeps ground friction.
		if(move.magnitude == 0)
		{
			return;
		}

		onGround = false;
		// Splits the move into sub-steps of at most one unit so walls are not skipped: a move of
		// 2.3 gives int(3.3) = 3 steps of about 0.77.
		int steps = (int)(move.magnitude+1);
		Vector3 aStep = move/steps;
		Vector3 step = aStep;
		
		int lowBound, highBound, topBound, bottomBound;

		for(;steps > 0;steps--)
		{
			//Check X Axis
			float increase = bounds.size.y > 1 ? 1 : bounds.size.y;
			// Probes the leading edge one unit higher each pass up to the full height, so a tall
			// box checks every row it spans.
			while(true)
			{
				lowBound = (int)(pos.x+step.x-bounds.extents.x+.5f);
				highBound = (int)(pos.x+step.x+bounds.extents.x+.5f);
				bottomBound = (int)(pos.y-bounds.extents.y+.5f);
				topBound = (int)(pos.y-bounds.extents.y+increase+.5f);
				
				if(lowBound >= 0 &&
					highBound < lvl.sizeX && 
					bottomBound >= 0 && 
					topBound < lvl.sizeY)
				{
					if(step.x > 0)
					{
						if(lvl.GetSolidBlock(highBound, bottomBound) || 
							lvl.GetSolidBlock(highBound, topBound))
						{
							// Places the right edge just left of the wall cell, which begins at
							// highBound - .5.
							pos.x = highBound - (bounds.extents.x+.5f) - .0001f;
							step.x = 0f;
							
							// Hits faster than velocityForBounce reflect scaled by bouncyness;
							// slower ones lose 6 units of speed, clamped at zero.
							if(velocity.x > velocityForBounce)
							{
								velocity.x *= -bouncyness;
							}
							else
							{
								velocity.x -= 6f;
								if(velocity.x < 0f)
								{
									velocity.x = 0f;
								}
							}
							
							// Zero steps finish this sub-step, Y check included, then end the
							// loop, dropping the rest of this frame's movement.
							steps = 0;
							break;
						}
					}
					else if(step.x < 0)
					{
						if(lvl.GetSolidBlock(lowBound, bottomBound) || 
							lvl.GetSolidBlock(lowBound, topBound))
						{
							pos.x = lowBound + (bounds.extents.x+.5f) + .0001f;
							step.x = 0f;
							
							if(velocity.x < -velocityForBounce)
							{
								velocity.x *= -bouncyness;
							}
							else
							{
								velocity.x += 6f;
								if(velocity.x > 0f)
								{
									velocity.x = 0f;
								}
							}
							
							steps = 0;
							break;
						}
					}
				}
				
				if(increase == bounds.size.y)
				{
					break;
				}
				++increase;
				if(increase > bounds.size.y)
				{
					increase = bounds.size.y;
				}
			}
			
			//Check Y Axis
			increase = bounds.size.x > 1 ? 1 : bounds.size.x;
			while(true)
			{
				lowBound = (int)(pos.x-bounds.extents.x+.5f);
				highBound = (int)(pos.x-bounds.extents.x+increase+.5f);
				bottomBound = (int)(pos.y+step.y-bounds.extents.y+.5f);
				topBound = (int)(pos.y+step.y+bounds.extents.y+.5f);
				
				if(lowBound >= 0 &&
					highBound < lvl.sizeX && 
					bottomBound >= 0 && 
					topBound < lvl.sizeY)
				{
					if(step.y < 0)
					{
						// Platforms only stop a falling box whose bottom is above the platform
						// cell's top, bottomBound + .5, so pickups rise through them and land from
						// above.
						if(lvl.GetSolidBlock(lowBound, bottomBound) || 
							lvl.GetSolidBlock(highBound, bottomBound) || 
							((lvl.BlockIsPlatform(lowBound, bottomBound) || 
							 lvl.BlockIsPlatform(highBound, bottomBound)) && pos.y-bounds.extents.y > bottomBound+.5f))
						{
							pos.y = bottomBound + (bounds.extents.y+.5f) + .0001f;
							step.y = 0f;
							
							if(velocity.y < -velocityForBounce)
							{
								velocity.y *= -bouncyness;
							}
							else
							{
								velocity.y += 6f;
								if(velocity.y > 0f)
								{
									velocity.y = 0f;
								}
							}
							
							steps = 0;
							onGround = true;
							break;
						}
					}
					else if(step.y > 0)
					{
						if(lvl.GetSolidBlock(lowBound, topBound) || 
							lvl.GetSolidBlock(highBound, topBound))
						{
							pos.y = topBound - (bounds.extents.y+.5f) - .0001f;
							step.y = 0f;
							
							if(velocity.y > velocityForBounce)
							{
								velocity.y *= -bouncyness;
							}
							else
							{
								velocity.y -= 6f;
								if(velocity.y < 0f)
								{
									velocity.y = 0f;
								}
							}
							
							steps = 0;
							break;
						}
					}
				}
				
				if(increase == bounds.size.x)
				{
					break;
				}
				++increase;
				if(increase > bounds.size.x)
				{
					increase = bounds.size.x;
				}
			}
			
			pos.x += step.x;
			pos.y += step.y;
		}
		
		//check for out of level
		if(pos.x - bounds.extents.x < -.5f)
		{
			Destroy(gameObject);
		}
		else if(pos.x + bounds.extents.x >= lvl.sizeX - .5f)
		{
			Destroy(gameObject);
		}
		if(pos.y + bounds.extents.y > lvl.sizeY - .5f)
		{
			Destroy(gameObject);
		}
		else if(pos.y - bounds.extents.y <= -.5f)
		{
			Destroy(gameObject);
		}
		
		transform.position = pos;
	}
}
