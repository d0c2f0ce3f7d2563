using System.Collections;
using UnityEngine;

[RequireComponent( typeof( AnimationScript ) )]

public class MotionScript : CollisionScript
{
	public float velocityLimit;
	//For remoteScripts that send updates to all players, we need to be able to turn it off
	[HideInInspector]
	public bool doMotionBroadcasts = true;
	

	/// <summary>
	/// Order matters. Ground state is checked before gravity and movement so they see this frame's
	/// onGround. Move runs before the broadcasts so the animation matches the new velocity.
	/// </summary>
	private void Update()
	{
		//Dummies don't need to execute any motion code, they do all that inside animation code
		if( dynamic.dummy )
			return;
		
		// get the direction the creature wishes to move in
		moveDirection = MoveDirection();
		
		// perform ground check
		OnGroundCheck();

		CheckPlatformDropCancel();
		
		// apply gravity if required
		if( !ignoreGravity && allowAcc )
			ApplyGravity();
		
		// perform special motion actions, ex: slide, dash, wallslide
		ControlledSpecialMovement();
		
		// perform basic motion actions, ex: walk, jump
		ControlledBasicMovement();

		//Check if player wants to cut a jump short
		if( motionState == MotionState.jumping && jumpCancelTimer > 0.0f )
			CheckJumpCancel();
		
		// set up a standing direction
		if( onGround )
		{
			// Facing only changes on the ground; in the air the last facing is kept.
			if( moveDirection.x > 0.0f )
				faceDirection = Vector2.right;
			else if( moveDirection.x < 0.0f )
				faceDirection = new Vector2( -1.0f, 0.0f );
		}
		
		// perform actual movement using the controlled values
		Move();
		
		if( doMotionBroadcasts )
		{
			//If not stunned, then we have control over things, apply normal motion handling
			if( !ctrl.IsStunned() )
				HandleMovementBroadcasts();
			else
				HandleOutOfControlBroadcasts();
		}
		
		// handle onGround Timer
		if( onGround )
			recentlyOnGround = 0.1f;
		else if( recentlyOnGround > 0.0f )
			recentlyOnGround -= Time.deltaTime;
	}
	
	private void CheckJumpCancel()
	{
		//Record how long the cut off is available
		jumpCancelTimer -= Time.deltaTime;
		
		//If the canceling has expired, or it's already going down, then return
		if( jumpCancelTimer <= 0 || velocity.y <= 0 )
			jumpCancelTimer = 0;
		
		//Else if the jump button has been released, cut off the jump and return
		else if( !ctrl.GetButtonBypass( Button.jump ) )
		{
			jumpCancelTimer = 0.0f;
			// The cut is scaled by (1 + movementSpeedModifier); for example, amount 2 with
			// modifier 0.5 removes 3. Upward speed is floored at 0, so a cancel never pushes the
			// jump downward.
			velocity.y -= jumpCancelAmount + jumpCancelAmount * m.movementSpeedModifier;
			
			if( velocity.y <= 0.0f )
				velocity.y = 0.0f;
		}
	}

	/// <summary>
	/// Freezes the target for the hitlag duration, then launches it. A hitstun hit that is not
	/// blocked gives double the hitlag as stun, so 0.1 s of hitlag gives 0.2 s of stun.
	/// </summary>
	public IEnumerator GiveHit( MotionHit h )
	{
		//Handle initial velocity points & animations
		//This must be here, before stunnable is checked, because will be set false
		if( dynamic.stunnable )
		{
			//First change facing direction if necessary
			if( h.hitVelocity.x < 0.0f )
				faceDirection = Vector2.right;
			else if( h.hitVelocity.x > 0.0f )
				faceDirection = new Vector2( -1.0f, 0.0f );

			anim.QuickTurn();
			
			if( h.hitStun )
				velocity = Vector3.zero;
		}
		//For all hits on ground, and on all opponents (reaction animation)
		SetLockPos( true, true );
		LockMotion( true );
		onGround = false;
		
		//If not shielding, play hitlag animation
		if( !dynamic.shielding || h.shieldBreak )
		{
			//If hitlag is a hitstun then make hitstun more
			if( h.hitStun )
			{
				ctrl.GiveHitStun( h.hitLagDuration * 2.0f );
			}
			else
			{
				ctrl.GiveHitStun( h.hitLagDuration );
			}

			if( dynamic.creature.GetAbilityInUse() )
				dynamic.creature.GetAbilityInUse().HitlagAnim( h.hitLagDuration );
			else
				SetMotionState( MotionState.getHit, "getHit", BasicMotionScript.SetMode.interrupt );
		}
		
		//Now wait for hitlag duration
		yield return new WaitForSeconds( h.hitLagDuration );

		// Releases the position, acceleration and gravity locks set at the start.
		LockMotion( false );
		
		//If is in the air and is not too hurt, start hitstun
		if( h.hitStun && dynamic.stunnable )
		{
			// Launch speed is capped at velocityLimit with its direction kept. Without a shield
			// break, stun is computed from the capped speed: a speed of 20 gives 0.07 + 20 × 0.016
			// = 0.39 s.
			if( h.hitVelocity.magnitude > velocityLimit )
				h.hitVelocity = h.hitVelocity.normalized * velocityLimit;
			
			//Set velocity up in the air
			SetVelocity( h.hitVelocity );
			
			//If current player in adventure mode, then at low health don't get killed in one hit
			if( dynamic.human && GameHandler.Instance.GetGameState() == GameState.ADVENTURE )
			{
				// StopCoroutine by name only stops coroutines started by name, so both calls use
				// the string form. Each hit restarts the 0.05 s window.
				StopCoroutine( "NoInstaDeath" );
				StartCoroutine( "NoInstaDeath", 0.05f );
			}

			//Give hit stun value, shorter if shield broke
			if( h.shieldBreak )
				ctrl.GiveHitStun( dynamic.shieldBreakStunDuration );
			else
				//Modify stun time for high velocity hits, so player doesn't recover near instantly
				ctrl.GiveHitStun( 0.07f + h.hitVelocity.magnitude * 0.016f );
			
			SetMotionState( MotionState.getHit, "getHit", BasicMotionScript.SetMode.interrupt );
		}

		//Ensure that attacker's ability is not in-air-used-up when they hit an enemy.
		dynamic.creature.ResetAllAbilityAirUsed(); 
	}
	
	public IEnumerator NoInstaDeath( float duration )
	{
		noInstaDeath = true;
		yield return new WaitForSeconds( duration );
		noInstaDeath = false;
	}
	
	/// <summary>
	/// Unlike LockMotion, gravity is left untouched. After the duration it unlocks regardless of
	/// any lock set in the meantime.
	/// </summary>
	public IEnumerator Lock( float duration )
	{
		//Lock position
		SetLockPos( true, true );
		//Set allowAcc and allowDeAcc to false, so that player cannot move during lock
		allowAcc = false;
		allowDeAcc = false;
		
		yield return new WaitForSeconds( duration );
		
		SetLockPos( false, false );
		//Set allowAcc and allowDeAcc to true
		allowAcc = true;
		allowDeAcc = true;
	}

	/// <summary>
	/// true freezes position, acceleration and gravity; false restores all three.
	/// </summary>
	public void LockMotion( bool set )
	{
		SetLockPos( set, set );

		allowAcc = !set;
		allowDeAcc = !set;
		SetIgnoreGravity( set );
	}

	/// <summary>
	/// This also ends GiveHit, Lock and NoInstaDeath part way through, so their later steps never
	/// run. Only the position locks are cleared here.
	/// </summary>
	public void Interrupt()
	{
		StopAllCoroutines();
		lockPosX = false;
		lockPosY = false;
		//Stop movement simulation as well
		moveDirectionIsSimulated = false;
	}
	
	/// <summary>
	/// Picks the animation from the current state. Grounded or flying creatures run, sprint, idle
	/// or weak-idle. Falling ones use fallForward or fallBack once horizontal speed reaches half
	/// the max air speed with or against their facing; for example, with a max of 8 the threshold
	/// is 4.
	/// </summary>
	public void HandleMovementBroadcasts()
	{
		if( wallSliding )
			return;
		
		//Handle regular opreating directions
		else if( onGround || m.canFly )
		{
			if( moveDirection.x != 0 )
			{
				if( sprinting )
				{
					SetMotionState( MotionState.running, "sprint", BasicMotionScript.SetMode.setOnce );
				}
				else
				{
					SetMotionState( MotionState.running, "run", BasicMotionScript.SetMode.setOnce );
				}
			}
			else
			{
				//A stunnable breakable with unstunnable damage uses weakidle instead of idle
				if( dynamic.breakUnstunnableDamage > 0 && dynamic.stunnable )
					SetMotionState( MotionState.weakIdle, "weakIdle", BasicMotionScript.SetMode.setOnce );
				else
					SetMotionState( MotionState.standing, "idle", BasicMotionScript.SetMode.setOnce );
			}
		}
		else if( velocity.y < 0.0f && !lockPosY )
		{
			if( faceDirection.x > 0.0f )
			{
				if( velocity.x >= m.GetMaxAirMoveSpeed() * 0.5f )
					SetMotionState( MotionState.falling, "fallForward", BasicMotionScript.SetMode.setEach );
				
				else if( velocity.x <= -m.GetMaxAirMoveSpeed() * 0.5f )
					SetMotionState( MotionState.falling, "fallBack", BasicMotionScript.SetMode.setEach );
				
				else
					SetMotionState( MotionState.falling, "fall", BasicMotionScript.SetMode.setEach );
			}
			else
			{
				if( velocity.x <= -m.GetMaxAirMoveSpeed() * 0.5f )
					SetMotionState( MotionState.falling, "fallForward", BasicMotionScript.SetMode.setEach );
				
				else if( velocity.x >= m.GetMaxAirMoveSpeed() * 0.5f )
					SetMotionState( MotionState.falling, "fallBack", BasicMotionScript.SetMode.setEach );
				
				else
					SetMotionState( MotionState.falling, "fall", BasicMotionScript.SetMode.setEach );
			}
		}
		else if( motionState != MotionState.jumping && motionState != MotionState.walljumping && !lockPosY )
		{
			// Covers leaving the ground without a jump while not descending, such as being
			// launched upward.
			SetMotionState( MotionState.falling, "fall", BasicMotionScript.SetMode.setOnce );
		}
	}
	
	private void HandleOutOfControlBroadcasts()
	{
		//Get velocity into range and throw the correct motion state
		if( velocity.magnitude >= velocityForTwirl )
		{
			// At or above velocityForTwirl the creature twirls. Slower airborne creatures flail
			// only below half the max falling speed and outside the hit states.
			SetMotionState( MotionState.twirling, "twirl", BasicMotionScript.SetMode.setOnce );
		}
		//Provide anim length time, so that default behavior occurs if velocity is low, and greater than time
		else if( motionState != MotionState.getHit && motionState != MotionState.getHitAway && !onGround && velocity.y < m.GetMaxFallingSpeed() * 0.5f )
		{
			SetMotionState( MotionState.tumbling, "flail", BasicMotionScript.SetMode.setOnce );
		}
	}
	
	//******************************Member Set and Get Methods************************************************
	public int GetAirJumpsLeft()
	{
		return airJumpsLeft;
	}
	
	public Vector2 GetFaceDirection()
	{
		return faceDirection;
	}
	
	public void SetFaceDirection( Vector2 dir )
	{
		faceDirection = dir;
	}
	
	public void SetVelocity( Vector3 setVelocity )
	{
		velocity = setVelocity;
	}
	
	public Vector2 GetVelocity()
	{
		return velocity;
	}
	
	public float GetMaxSpeed()
	{
		return m.GetMaxMoveSpeed();
	}
	
	public void SetVelocityX( float setVelocityX )
	{
		velocity.x = setVelocityX;
	}
	
	public void AddToVelocity( Vector3 add )
	{
		velocity += add;
	}
	
	/// <summary>
	/// Only pushes each axis further in the sign of set. With velocity.x at 5, a set.x of 3 leaves
	/// it at 5 and a set.x of 8 makes it 8. A zero component leaves that axis unchanged.
	/// </summary>
	public void SetVelocityWithRespect( Vector3 set )
	{
		//If positive velocity, and set is larger, set velocity to that
		if( set.x > 0.0f && velocity.x < set.x )
			velocity.x = set.x;
		//If negative velocity, and set is smaller, set to that value
		else if( set.x < 0.0f && velocity.x > set.x )
			velocity.x = set.x;
		
		//Do the same for y velocity
		if( set.y > 0.0f && velocity.y < set.y )
			velocity.y = set.y;
		//If negative velocity, and set is smaller, set to that value
		else if( set.y < 0.0f && velocity.y > set.y )
			velocity.y = set.y;
	}
	
	public void SetLockPos( bool x, bool y )
	{
		lockPosX = x;
		lockPosY = y;
	}
	
	/// <summary>
	/// Refreshes ground state and animation immediately rather than waiting for the next Update.
	/// </summary>
	public void SetPosition( Vector3 _setPosition )
	{
		tf.position = _setPosition;
		OnGroundCheck();
		HandleMovementBroadcasts();
	}
	
	public void SetIgnoreGravity( bool _ignoreGravity )
	{
		ignoreGravity = _ignoreGravity;
	}
	
	public void SetAllowJump( bool _allowJump )
	{
		allowJump = _allowJump;
	}
	
	public void SetAllowAcc( bool _allowAcc )
	{
		allowAcc = _allowAcc;
	}
	
	public void SetAllowDeAcc( bool _allowDeAcc )
	{
		allowDeAcc = _allowDeAcc;
	}
	
	public void SetAirJumps( int set )
	{
		airJumpsLeft = set;
	}
}
