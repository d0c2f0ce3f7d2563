/*
 * Moves an object through a level grid of unit blocks and resolves collisions. Each frame, Move
 * splits velocity times deltaTime into sub-steps no longer than one unit. Each sub-step runs
 * CollisionCheck, which tests the left and right faces and then the bottom and top faces against
 * block cells sampled one unit apart. Any hit goes through DoCollision, which runs block
 * interactions and, while the object is stunned, may break the block, kill the object or bounce
 * it. The shared velocity, onGround and the push from OnTriggerStay carry results between these
 * methods and between frames.
 */
using UnityEngine;

//For actual moving of the object
public class CollisionScript : BasicMotionScript {

	//assigned in unity editor
	public float velocityForBounce;
	public float bouncyness;

	/// <summary>
	/// Horizontal push set by OnTriggerStay, added once to the next Move, then cleared.
	/// </summary>
	private float creaturePushX=0f;
	[HideInInspector]
	public bool createLandEffects=true;
	/// <summary>
	/// Velocity at the end of the previous Move, used to decide whether a downward hit shows a
	/// landing effect.
	/// </summary>
	private Vector3 preVel=Vector3.zero;

	protected void Move() {
		Vector3 p = tf.position;
		
		// Cleared every frame; a downward hit in CollisionCheck sets it again, otherwise
		// OnGroundCheck runs at the end.
		onGround = false;

		bool hardHit=false;
		MainDirection hitSide=MainDirection.NONE;

		// Adding 0.5 and truncating picks the nearest cell for positive coordinates, e.g. 3.4
		// gives 3 and 3.6 gives 4.
		if( lvl.GetBlockInteractsOn( (int)(p.x + 0.5f), (int)(p.y + 0.5f), BlockDataScript.InteractsOn.CENTERTOUCH ) ) {
			lvl.Interact( (int)(p.x + 0.5f), (int)(p.y + 0.5f), dynamic.creature );
		}

		Vector3 movement = velocity * Time.deltaTime;	//movement vector 
		movement.x += creaturePushX;
		creaturePushX = 0f;

		if(lockPosX) movement.x=0f;
		if(lockPosY) movement.y=0f;

		if(movement.magnitude != 0f) {
			// Keeps every sub-step under one unit so no block is skipped, e.g. length 2.3 gives 3
			// steps of about 0.77.
			int moves = (int) (movement.magnitude + 1);	//number of movements in movement
			Vector2 v = movement / moves;	//movement vector divided by number of parts. to make the movement slower
			bool die=false;


		// A hit sets moves to 0 inside CollisionCheck, which ends the remaining sub-steps early.
		while(moves > 0) {
			CollisionCheck(ref v, ref p, ref moves, ref hitSide, ref hardHit, ref die );
			moves--;
		}


		tf.position = p;	//moves the object

		// A hard hit with a bounce effect takes priority; otherwise a downward hit may show the
		// landing effect.
		if(createLandEffects && hitSide!=MainDirection.NONE)
		{
			if(hardHit && bounceEffect!=null)
			{
				GameHandler.Instance.PlayClip(Clip.BOUNCE,true);
				CreateBounceEffect (hitSide);	
			}else if(hitSide==MainDirection.DOWN && preVel.y<=m.GetMaxFallingSpeed()+0.01f && landEffect!=null){
				Instantiate(landEffect, tf.position-new Vector3(0f,collider.bounds.extents.y), Quaternion.Euler(0f,Random.Range(0,360),0f));
			}
		}

		// Death is applied only after the final position has been written.
		if(die)
			dynamic.Die();
		}

		if(!onGround)
			OnGroundCheck();

		preVel=velocity;
	}

	/// <summary>
	/// Places the effect on the collider face at the hit side, rotating it per side; NONE creates
	/// nothing.
	/// </summary>
	public void CreateBounceEffect(MainDirection hitSide)
	{
			if (hitSide == MainDirection.UP)
			{
				Instantiate(bounceEffect, tf.position+new Vector3(0f,collider.bounds.extents.y), Quaternion.Euler(0f,Random.Range(0,360),180f));
			}else if(hitSide==MainDirection.RIGHT){
				Instantiate(bounceEffect, tf.position+new Vector3(collider.bounds.extents.x,0f), Quaternion.Euler(Random.Range(0, 360),0f,90f));
			}else if(hitSide==MainDirection.DOWN){
				Instantiate(bounceEffect, tf.position-new Vector3(0f,collider.bounds.extents.y), Quaternion.Euler(0f,Random.Range(0,360),0f));
			}else if(hitSide==MainDirection.LEFT){
				Instantiate(bounceEffect, tf.position-new Vector3(collider.bounds.extents.x,0f), Quaternion.Euler(Random.Range(0, 360),0f,-90f));
			}
	}
	
	//checks for collision and moves the player - characterController doesn't work because map its not CharacterController friendly
	public void CollisionCheck( ref Vector2 v, ref Vector3 p, ref int moves, ref MainDirection hitSide, ref bool hardHit, ref bool die ) {
		//----------------------------------------------------------------
		// CheckX
		//
		Bounds box = c.bounds;
		// Offset along the box height. It samples at 0, 1, 2… and ends exactly at size.y, e.g.
		// height 2.5 samples at 0, 1, 2 and 2.5.
		float checkY = 0.0f;

		while(true) {
			Vector2 checkPosR = new Vector2( p.x + v.x + box.extents.x, p.y - box.extents.y + checkY );
			Vector2 checkPosL = new Vector2( p.x + v.x - box.extents.x, p.y - box.extents.y + checkY );

			int checkYPos = (int) (checkPosR.y + 0.5f);
			int checkXPosL = (int) (checkPosL.x + 0.5f);
			int checkXPosR = (int) (checkPosR.x + 0.5f);

			// A sample outside the grid only flags death; the loop still checks the rest.
			if(checkXPosL >= 0 &&  checkXPosR < lvl.sizeX && checkYPos >= 0 && checkYPos < lvl.sizeY ) {
				// right...
				if( v.x > 0.0f  && (lvl.GetSolidBlock(checkXPosR, checkYPos) && !DownMarginFix( ref p, ref v, checkPosR.x, checkXPosR, checkYPos ) ) ) {
					// Reached only when DownMarginFix did not lift the object onto the block
					// instead.
					hitSide = MainDirection.RIGHT;
					if(DoCollision( checkXPosR, checkYPos, MainDirection.RIGHT, ref hardHit, ref die ))
					{
						// The block face lies 0.5 left of the cell centre; the extra 0.0001 keeps
						// the next rounding out of the block.
						p.x = checkXPosR - (box.extents.x + 0.5f) - 0.0001f;
						// Velocity is kept when DoCollision returns false, because it has already
						// broken the block or set a bounce.
						velocity.x = 0.0f;
					}
					v.x = 0.0f;
					moves = 0;
				}
				// left...
				else if( v.x < 0.0f && (lvl.GetSolidBlock(checkXPosL, checkYPos) && !DownMarginFix( ref p, ref v, checkPosL.x, checkXPosL, checkYPos ) ) ) {
					hitSide = MainDirection.LEFT;
					if(DoCollision( checkXPosL, checkYPos, MainDirection.LEFT, ref hardHit, ref die ))
					{
						p.x = (checkXPosL) + (box.extents.x + 0.5f) + 0.0001f;
						velocity.x = 0.0f;
					}
					v.x = 0.0f;
					moves = 0;
				}
				
			}else {
				die=true;
			}
			
			// The clamp below makes this exact comparison reachable on the last sample.
			if(checkY == box.size.y) {
				break;
			}
			checkY += 1.0f;
			if(checkY > box.size.y) {
				checkY = box.size.y;
			}
			
		}


		//----------------------------------------------------------------
		// CheckY
		//
		checkY = 0.0f;

		while(true) {
			// Uses p after any X snap, but before this step's v.x is applied.
			Vector2 checkPosU = new Vector2( p.x - box.extents.x + checkY, p.y + box.extents.y + v.y );
			Vector2 checkPosD = new Vector2( p.x - box.extents.x + checkY, p.y - box.extents.y + v.y );

			int checkXPos = (int) (checkPosU.x + 0.5f);
			int checkYPosU = (int) (checkPosU.y + 0.5f);
			int checkYPosD = (int) (checkPosD.y + 0.5f);

			if(checkXPos >= 0 && checkXPos < lvl.sizeX && checkYPosD >= 0 &&  checkYPosU < lvl.sizeY ) {
				// bottom...
				if( v.y < 0.0f && ( lvl.GetSolidBlock(checkXPos, checkYPosD) ||
					(
						lvl.BlockIsPlatform(checkXPos,checkYPosD) &&
						!dropDownPlatforms &&
						p.y-box.extents.y > checkYPosD+0.5f
					)
				)){
					// Air jumps refill on every floor hit, even when the block then breaks.
					airJumpsLeft=m.airJumpsAmount;
					onGround = true;
					if(DoCollision( checkXPos, checkYPosD, MainDirection.DOWN, ref hardHit, ref die ))
					{
						p.y = (checkYPosD) + (box.extents.y + 0.5f) + 0.0001f;
						velocity.y = 0.0f;
					}
					v.y = 0.0f;
					moves = 0;
					// A platform counts as floor only when not dropping through and the box bottom
					// is already above its top.
					hitSide=MainDirection.DOWN;
				}
					
				// top...
				else if( v.y > 0.0f  && lvl.GetSolidBlock(checkXPos, checkYPosU) )
				{
					if(DoCollision( checkXPos, checkYPosU, MainDirection.UP, ref hardHit, ref die ))
					{
						p.y = checkYPosU - (box.extents.y + 0.5f) - 0.0001f;
						velocity.y = 0.0f;
					}
					v.y = 0.0f;
					moves = 0;
					hitSide=MainDirection.UP;
				}

			}else {
				die=true;
			}
			if(checkY == box.size.x) {
				break;
			}
			checkY += 1;
			if(checkY > box.size.x) {
				checkY = box.size.x;
			}
		}
		
		//move position
		p.x += v.x;
		p.y += v.y;
	}
	
	/// <summary>
	/// Returns true when the caller should stop at the block; false when the block was broken or
	/// velocity was set by a bounce. Block interactions always run before any stun handling.
	/// </summary>
	private bool DoCollision(int xBlock, int yBlock, MainDirection dir, ref bool hardHit, ref bool die)
	{ //One place to handle everything that happens when we hit a block
		

		// Unsigned speed along the axis of the hit face.
		float v=Mathf.Abs(velocity.x); //main velocity (along X or Y axis)
		if(dir==MainDirection.UP || dir==MainDirection.DOWN)
			v=Mathf.Abs(velocity.y); 


		if (dir == MainDirection.DOWN && lvl.GetBlockInteractsOn(xBlock,  yBlock, BlockDataScript.InteractsOn.FEETTOUCH) )
			lvl.Interact( xBlock,  yBlock, dynamic.creature );
		
		if (!dynamic.unHittable && lvl.GetBlockInteractsOn(xBlock,  yBlock, BlockDataScript.InteractsOn.EDGETOUCH) )
		{
			hardHit=true; //block hit edge
			lvl.Interact( xBlock,  yBlock, dynamic.creature, dir );
		}

		if(ctrl.IsStunned())
		{ //hit while stunned		

			// Breaking needs enough speed, a breakable block, and a non-edge block unless the game
			// state is not ADVENTURE.
			if(v>=dynamic.breakBlocksVelocity) 
				if(!lvl.IsEdge(xBlock,  yBlock) || GameHandler.Instance.GetGameState()!=GameState.ADVENTURE)
					if(lvl.GetBlockIsBreakable(xBlock,  yBlock))
					{ //break the block
						// Direction kept, speed cut by 2, e.g. 10 becomes 8.
						velocity=velocity.normalized*(velocity.magnitude-2f);
						lvl.DestroyBlock( xBlock,  yBlock);
						
						return false; //no more actions
					}
			
			// Instant death applies only in ADVENTURE and outside the FIGHT stage.
			if(v>=dynamic.lethalVelocity && !noInstaDeath && GameHandler.Instance.GetGameState()==GameState.ADVENTURE && GameHandler.Instance.levelProgress!=GameHandler.LevelProgressState.FIGHT)
			{
				hardHit=true;
				die=true;
				return true; //Do systemKill/stop
			}
			

			float vel=0f;
			if(dir==MainDirection.LEFT || dir==MainDirection.RIGHT)
				vel=velocity.x;
			else
				vel=velocity.y;

			if(Mathf.Abs(vel)>velocityForBounce)
			{
				hardHit=true; //bounces back

				// The bypass reads input even though the stun has closed normal input.
				Vector2 oneValidInput = ctrl.GetMoveAxisBypass();
				if(ValidBounceDI(oneValidInput,dir))
				{ //DI
					// Directional steering, e.g. input (0,1) and speed 10 with bouncyness 0.5
					// gives (0,5).
					velocity=oneValidInput.normalized*velocity.magnitude*bouncyness;

					if(velocity.x!=0f)
						faceDirection.x=velocity.x > 0? 1 : -1;
				}else if(dir==MainDirection.LEFT || dir==MainDirection.RIGHT){ //will bounce backwards
					// Reverses and damps, e.g. 12 with bouncyness 0.5 becomes -6.
					velocity.x*=-bouncyness;
					faceDirection.x*= -1;
				}else{
					velocity.y*=-bouncyness;
				}

				anim.QuickTurn();
				return false;
			}else{
				return true; //block hit block full stop
			}
		}else{
			return true;  //not stunned, block hit block full stop
		}
	}

	/// <summary>
	/// Input must not point into the hit wall. For a LEFT wall (0.5,1) and (0,1) pass, while (-1,0)
	/// fails.
	/// </summary>
	public bool ValidBounceDI(Vector2 input, MainDirection wallDir)
	{
		if(input==Vector2.zero)
			return false;

		if(wallDir==MainDirection.LEFT)
			return Vector2.Dot(input, Vector2.right)>=0f;
		else if(wallDir==MainDirection.RIGHT)
			return Vector2.Dot(input, Vector2.right*-1)>=0f;
		else if(wallDir==MainDirection.DOWN)
			return Vector2.Dot(input, Vector2.up)>=0f;
		else if(wallDir==MainDirection.UP)
			return Vector2.Dot(input, Vector2.up*-1)>=0f;

		return false;
	}

	/// <summary>
	/// Same sampling as CollisionCheck with no motion; true on the first solid or out-of-range
	/// sample, and platforms are ignored.
	/// </summary>
	public bool CollidesAtPoint(Vector2 p)
	{ //for moving platforms mostly
		Bounds box = c.bounds;
		float checkY = 0.0f;

		while(true) {
			Vector2 checkPosR = new Vector2( p.x + box.extents.x, p.y - box.extents.y + checkY );
			Vector2 checkPosL = new Vector2( p.x - box.extents.x, p.y - box.extents.y + checkY );
			
			int checkYPos = (int) (checkPosR.y + 0.5f);
			int checkXPosL = (int) (checkPosL.x + 0.5f);
			int checkXPosR = (int) (checkPosR.x + 0.5f);
			
			if(checkXPosL >= 0 &&  checkXPosR < lvl.sizeX && checkYPos >= 0 && checkYPos < lvl.sizeY ) {
				// right...
				if(lvl.GetSolidBlock(checkXPosR, checkYPos)) {
					return true;
				}
				// left...
				else if(lvl.GetSolidBlock(checkXPosL, checkYPos)) {
					return true;
				}
				
			}else {
				return true;
			}
			
			if(checkY == box.size.y) {
				break;
			}
			checkY += 1.0f;
			if(checkY > box.size.y) {
				checkY = box.size.y;
			}
			
		}
		
		
		//----------------------------------------------------------------
		// CheckY
		//
		checkY = 0.0f;
		
		while(true) {
			Vector2 checkPosU = new Vector2( p.x - box.extents.x + checkY, p.y + box.extents.y );
			Vector2 checkPosD = new Vector2( p.x - box.extents.x + checkY, p.y - box.extents.y );
			
			int checkXPos = (int) (checkPosU.x + 0.5f);
			int checkYPosU = (int) (checkPosU.y + 0.5f);
			int checkYPosD = (int) (checkPosD.y + 0.5f);
			
			if(checkXPos >= 0 && checkXPos < lvl.sizeX && checkYPosD >= 0 &&  checkYPosU < lvl.sizeY ) {
				// bottom...
				if( lvl.GetSolidBlock(checkXPos, checkYPosD) ){
					return true;
				}
				// top...
				else if( lvl.GetSolidBlock(checkXPos, checkYPosU) ) {
					return true;
				}
				
			}else {
				return true;
			}
			if(checkY == box.size.x) {
				break;
			}
			checkY += 1;
			if(checkY > box.size.x) {
				checkY = box.size.x;
			}
		}

		return false;
	}

	/// <summary>
	/// Pushes same-layer pushable objects apart at 1 unit per second, or 0.75 in a random direction
	/// when x is equal; a later call in the same frame overwrites the push.
	/// </summary>
	public void OnTriggerStay(Collider other)
	{ //pushes other creature
		if(other.gameObject.layer==gameObject.layer)
			if(dynamic.pushable && other.gameObject.GetComponent<DynamicObject>().pushable)
			{
				Transform t=other.transform;
				
				if(t.position.x>tf.position.x)
					creaturePushX= -Time.deltaTime*1f;
				else if(t.position.x<tf.position.x)
					creaturePushX= Time.deltaTime*1f;
				else{
					if(Random.value>0.5f)
						creaturePushX= Time.deltaTime*0.75f;
					else
						creaturePushX= -Time.deltaTime*0.75f;
				}
			}
	}
	
	/// <summary>
	/// While falling beside a ledge, lifts the object onto the block's top if it fits there, so the
	/// side hit is ignored.
	/// </summary>
	private bool DownMarginFix(ref Vector3 p, ref Vector2 v, float checkX, int blockX, int blockY)
	{
		// Skipped when moving up, or when recently grounded and not sprinting.
		if((recentlyOnGround>0f && !sprinting) || v.y>=0 )
			return false;

		// Height that rests the box on the block, e.g. block 4 and half-height 0.5 gives 5.0001.
		float floorY=blockY+0.5f+c.bounds.extents.y+0.0001f;

		// Snaps only when this step would end within half a unit of that height.
		if(Mathf.Abs(p.y+v.y-floorY)<=0.5f ){
			if(!CollidesAtPoint(new Vector2(p.x+v.x,floorY)))
			{
				p.y=floorY;
				if(v.y<0)
				{
					v.y=0;
					velocity.y=0;
				}

				return true;
			}
		}

		return false;
	}
}
