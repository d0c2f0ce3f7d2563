/*
 * Base class for small creature behaviours, plus the grid queries and input helpers they share. A
 * subclass overrides Action, which owners call repeatedly, and reports the outcome through
 * finished and failed. Composite behaviours keep a child in subAI and forward Action to it. The
 * helpers round world positions to LevelScript cells and scan rows or columns for solid and
 * platform cells. GetUp, GetDown and AvoidPits turn those answers into axis, button and ability
 * calls on AIBrainCapScript.
 */
using System;

using UnityEngine;

public class AI
{
	public enum X{LEFT, RIGHT, SAME}
	public enum Y{BELOW, ABOVE, SAME}

	/// <summary>
	/// The subclasses here set this together with failed, so an owner can check finished alone to
	/// know when to drop a child.
	/// </summary>
	public bool finished = false;
	public bool failed = false;

	protected AI subAI;

	public AI()
	{
		
	}


	/// <summary>
	/// Empty by default; each call of an override performs one step and reports completion through
	/// the flags.
	/// </summary>
	public virtual void Action(AIBrainCapScript creature)//the instance of AIBrainCapScript
	{
	}

	/// <summary>
	/// A grounded creature counts as above ground without a level query; otherwise the point at the
	/// bottom of its collider is tested.
	/// </summary>
	public bool IsAboveGround(MotionScript motion)
	{
		if(motion.onGround)
		{
			return true;
		}
		Vector2 start = new Vector2(motion.tf.position.x, (motion.tf.position.y - motion.c.bounds.extents.y));

		return motion.lvl.IsAboveGround(start);
	}

	public bool IsPointAboveGround(Vector2 p)
	{
		return LevelScript.Instance.IsAboveGround(p);
	}


	/// <summary>
	/// Scans up from the cell at the top of the body to the first solid cell, then past it to the
	/// first open cell, and returns that row. Adding 0.5 and truncating rounds a non-negative 3.6
	/// to cell 4. Example: top edge in row 3, rows 5 and 6 solid, row 7 open gives 7. sizeY-1 means
	/// there is no ceiling, or the ceiling reaches the top edge.
	/// </summary>
	public int GetCeilingTop(MotionScript m)
	{
		Vector2 start = new Vector2(m.tf.position.x, m.tf.position.y + m.b.extents.y);
		int x = (int)(start.x + 0.5f);
		int y = (int)(start.y + 0.5f);

		while(LevelScript.Instance.IsLegal(x, y))
		{
			if(LevelScript.Instance.GetSolidBlock(x, y))
			{
				while(LevelScript.Instance.IsLegal(x, y))
				{
					if(!LevelScript.Instance.GetSolidBlock(x, y))
					{
						return y;

					}
					y ++;
				}
				return LevelScript.Instance.sizeY-1;
			}
			y++;
		}
		return LevelScript.Instance.sizeY-1;
	}

	/// <summary>
	/// Row of the first solid cell at or above the top of the body, or sizeY-1 when the column is
	/// open.
	/// </summary>
	public int GetCeilingStart(MotionScript m)
	{
		Vector2 start = new Vector2(m.tf.position.x, m.tf.position.y + m.b.extents.y);
		int x = (int)(start.x + 0.5f);
		int y = (int)(start.y + 0.5f);
		while(LevelScript.Instance.IsLegal(x, y))
		{
			if(LevelScript.Instance.GetSolidBlock(x, y))
			{
				return y;
			}
			y++;
		}
		return LevelScript.Instance.sizeY-1;
	}

	/// <summary>
	/// Steps from the body's side edge by direction until a solid cell is found. Counts 0 through
	/// max are checked, so max 6 inspects 7 cells; leaving the grid gives false.
	/// </summary>
	public bool DistanceToWallIsSmallerThan(MotionScript m, int direction, int max)
	{
		Vector2 start = new Vector2(m.tf.position.x, m.tf.position.y);
		if(direction < 0 ){
			start.x -= m.b.extents.x; 
		}else 
		{
			start.x += m.b.extents.x; 
		}
		
		int x = (int)(start.x + 0.5f);
		int y = (int)(start.y + 0.5f);
		
		int count = 0;
		while(LevelScript.Instance.IsLegal(x, y))
		{
			if(LevelScript.Instance.GetSolidBlock(x, y))
			{
				return true;
			}
			x += direction;
			count ++;
			if(count > max)
			{
				return false;
			}
		}
		return false;
	}


	/// <summary>
	/// Row of the first solid cell at or below the feet, or 0 when none is found.
	/// </summary>
	public int GetGroundStart(MotionScript m)
	{
		Vector2 start = new Vector2(m.tf.position.x, (m.tf.position.y - m.b.extents.y));
		int x = (int)(start.x + 0.5f);
		int y = (int)(start.y + 0.5f);
		
		
		while(LevelScript.Instance.IsLegal(x, y))
		{
			if(LevelScript.Instance.GetSolidBlock(x, y)){
				return y;
			}
			y--;
		}

		return 0;
	}

	/// <summary>
	/// 0 is also the not-found value: it is returned when there is no floor or the floor reaches
	/// the bottom edge. Example: feet in row 10, rows 8 and 7 solid, row 6 open gives 6.
	/// </summary>
	public int GetGroundBottom(MotionScript m)
	{
		Vector2 start = new Vector2(m.tf.position.x, (m.tf.position.y - m.b.extents.y));
		int x = (int)(start.x + 0.5f);
		int y = (int)(start.y + 0.5f);
		
		
		//first you find the first non-Air block and return the empty block below that
		while(LevelScript.Instance.IsLegal(x, y))
		{
			if(LevelScript.Instance.GetSolidBlock(x, y))
			{
				while(LevelScript.Instance.IsLegal(x, y))
				{
					if(!LevelScript.Instance.GetSolidBlock(x, y))
					{
						return y;
						
					}
					y --;
				}
				return 0;
			}

			y--;
		}
		return 0;
	}

	public int GetGroundBottom(MotionScript m, float Xoffset)
	{
		Vector2 start = new Vector2(m.tf.position.x + Xoffset, (m.tf.position.y - m.b.extents.y));
		int x = (int)(start.x + 0.5f);
		int y = (int)(start.y + 0.5f);
		
		
		//first you find the first non-Air block and return the empty block below that
		while(LevelScript.Instance.IsLegal(x, y))
		{
			if(LevelScript.Instance.GetSolidBlock(x, y))
			{
				while(LevelScript.Instance.IsLegal(x, y))
				{
					if(!LevelScript.Instance.GetSolidBlock(x, y))
					{
						return y;
						
					}
					y --;
				}
				return 0;
			}
			
			y--;
		}
		return 0;
	}

	/// <summary>
	/// A cell outside the grid counts as a block, so scans that reach the level edge stop as if
	/// they hit solid.
	/// </summary>
	public bool IsBlock(AIBrainCapScript creature, float relativeX, float relativeY)
	{
		int x = (int)(creature.tf.position.x + relativeX+0.5f);
		int y = (int)(creature.tf.position.y + relativeY+0.5f);
		
		if(!creature.lvl.IsLegal(x, y) || creature.lvl.GetSolidBlock(x, y))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Unlike IsBlock, a cell outside the grid is not floor; platforms count as floor.
	/// </summary>
	public bool IsFloor(AIBrainCapScript creature, float relativeX, float relativeY)
	{
		int x = (int)(creature.tf.position.x + relativeX+0.5f);
		int y = (int)(creature.tf.position.y + relativeY+0.5f);
		
		if (creature.lvl.IsLegal(x, y) && (creature.lvl.GetSolidBlock(x, y) || creature.lvl.BlockIsPlatform(x, y)))
		{
			return true;
		}
		return false;
	}
	public bool IsPlatform(AIBrainCapScript brainCap, float relativeX, float relativeY)
	{
		int x = (int)(brainCap.tf.position.x + relativeX+0.5f);
		int y = (int)(brainCap.tf.position.y + relativeY+0.5f);
		if(brainCap.lvl.IsLegal(x, y) && brainCap.lvl.BlockIsPlatform(x, y))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Tests the column at relativeX in the rows of the body's top and bottom edges; a solid cell
	/// in either row counts. Rows outside the grid are ignored.
	/// </summary>
	public bool IsWall(AIBrainCapScript brainCap, float relativeX)
	{
		int Xpos = (int)(brainCap.tf.position.x+relativeX+0.5f);
		int upper = (int)(brainCap.tf.position.y+brainCap.motion.b.extents.y+0.5f);
		int lower = (int)(brainCap.tf.position.y-brainCap.motion.b.extents.y+0.5f);
		if((brainCap.lvl.IsLegal(Xpos, upper) && brainCap.lvl.GetSolidBlock(Xpos,upper))||
		   (brainCap.lvl.IsLegal(Xpos, lower) && brainCap.lvl.GetSolidBlock(Xpos,lower)))
		{
			return true;
		}
		return false;
	}

		public bool IsAir(AIBrainCapScript brainCap, float relativeX)
		{
			int Xpos = (int)(brainCap.tf.position.x+relativeX+0.5f);
			int upper = (int)(brainCap.tf.position.y+brainCap.motion.b.extents.y+0.5f);
			int lower = (int)(brainCap.tf.position.y-brainCap.motion.b.extents.y+0.5f);
			if((!brainCap.lvl.IsLegal(Xpos, upper) || brainCap.lvl.GetBlockType(Xpos, upper) == 0)&&
			   (!brainCap.lvl.IsLegal(Xpos, lower) || brainCap.lvl.GetBlockType(Xpos, lower) == 0))
			{
				return true;
			}
			return false;
		}

	/// <summary>
	/// Climbs row pairs from relativeY, over 7 rows or the level height with fullSize. It fails
	/// once the creature's own column is blocked, and succeeds at the first pair with two open
	/// cells in the column at relativeX. Example: wall filling rows 0 to 2 with rows 3 and 4 open
	/// gives true at i 3.
	/// </summary>
	public bool IsWallScalable(AIBrainCapScript creature, float relativeX, float relativeY, bool fullSize)
	{
		int t_size = 7;
		if(fullSize)
		{
			t_size = LevelScript.Instance.sizeY;
		}
		for(int i = 0; i < t_size; i ++)
		{
			if(IsBlock(creature, 0, relativeY+i))return false;
			if(IsBlock(creature, 0, relativeY+i+1))return false;
			if(!IsBlock(creature, relativeX, relativeY+i) && !IsBlock(creature, relativeX, relativeY+i+1))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Looks for floor in rows relativeY, relativeY-1 and so on, over 3 rows or the level height;
	/// finding none means too high.
	/// </summary>
	public bool IsCliffTooHigh(AIBrainCapScript brainCap, float relativeX, float relativeY, bool fullSize)
	{
		int t_size = 3;
		if(fullSize)
		{
			t_size = LevelScript.Instance.sizeY;
		}
		for(int i = 0; i > -t_size; i --)
		{
			if(IsFloor(brainCap, relativeX, relativeY+i))
			{
				return false;
			}
		}
		return true;
	}
	
	public bool IsFloor(AIBrainCapScript creature, float relativeX)
	{
		return IsFloor(creature, relativeX, -1f);
	}
	public bool IsWallScalable(AIBrainCapScript creature, float relativeX)
	{
		return IsWallScalable(creature, relativeX, 0f, false);
	}
	public bool IsWallScalable(AIBrainCapScript creature, float relativeX, bool fullSize)
	{
		return IsWallScalable(creature, relativeX, 0f, fullSize);
	}
	public bool IsCliffTooHigh(AIBrainCapScript brainCap, float relativeX)
	{
		return IsCliffTooHigh(brainCap, relativeX, -1f, false);
	}
	
	/// <summary>
	/// Counts open cells above the start before a solid or platform cell. If the column runs off
	/// the top, the result is one more than the open cells: start row 8 in a 10-row grid gives 2.
	/// </summary>
	public int DistanceToCeiling(AIBrainCapScript brainCap, int relativeX, int relativeY)
	{
		int x = (int)(brainCap.tf.position.x + relativeX+0.5f);
		int y = (int)(brainCap.tf.position.y + relativeY+0.5f);
		
		int startY = y;
		y++;
		while(brainCap.lvl.IsLegal(x, y))
		{
			if(brainCap.lvl.GetSolidBlock(x, y) || brainCap.lvl.BlockIsPlatform(x, y))
			{
				return y-startY - 1;
			}
			y++;
		}
		return y-startY;
	}
	
	public int DistanceToGround(AIBrainCapScript brainCap, int relativeX, int relativeY)
	{
		int x = (int)(brainCap.tf.position.x + relativeX+0.5f);
		int y = (int)(brainCap.tf.position.y + relativeY+0.5f);
		
		int startY = y;
		y--;
		while(brainCap.lvl.IsLegal(x, y))
		{
			if(brainCap.lvl.GetSolidBlock(x, y) || brainCap.lvl.BlockIsPlatform(x, y))
			{
				return startY - y - 1;
			}
			y--;
		}
		return startY - y;
	}

	public bool InAbilityRange(AIBrainCapScript brainCap, Transform target, BaseAbility a)
	{
		float dist = (target.position - brainCap.tf.position).magnitude;
		if(dist <= a.usageAI.approxMax && dist >= a.usageAI.approxMin)
		{
			return true;
		}
		return false;
	}


	/// <summary>
	/// SAME means the target lies within the body's vertical extents, edges included; GetTargetX
	/// does the same horizontally.
	/// </summary>
	public Y GetTargetY(AIBrainCapScript brainCap, Transform target)
	{
		if(target.position.y > brainCap.tf.position.y + brainCap.motion.b.extents.y)
		{
			return Y.ABOVE;
		}
		else if(target.position.y < brainCap.tf.position.y - brainCap.motion.b.extents.y)
		{
			return Y.BELOW;
		}
		return Y.SAME;
	}

	public X GetTargetX(AIBrainCapScript brainCap, Transform target)
	{
		if(target.position.x > brainCap.tf.position.x + brainCap.motion.b.extents.x)
		{
			return X.RIGHT;
		}
		else if(target.position.x < brainCap.tf.position.x - brainCap.motion.b.extents.x)
		{
			return X.LEFT;
		}
		return X.SAME;
	}

	/// <summary>
	/// Nothing is pressed within 10 units of the top row.
	/// </summary>
	public void GetUp(AIBrainCapScript brainCap)
	{
		if(brainCap.tf.position.y + 10 > LevelScript.Instance.sizeY - 1)
		{
			return;
		}
		bool flip = false;
		if(brainCap.motion.GetMotionState() != MotionState.jumping)
		{
			// Falling with no air jumps left: touching one wall with the opposite wall within 7
			// cells pushes the creature toward that opposite wall and suppresses the jump presses;
			// otherwise a CLIMB ability is tried.
			if(brainCap.motion.GetVelocity().y < 0 && !brainCap.motion.onGround && brainCap.motion.GetAirJumpsLeft() == 0)
			{
                if (brainCap.motion.LeftWallTouch() && DistanceToWallIsSmallerThan(brainCap.motion,1 ,6))
				{
					brainCap.SetHoriAxis(1);
					flip = true;
				}
                else if (brainCap.motion.RightWallTouch() && DistanceToWallIsSmallerThan(brainCap.motion, -1, 6))
				{
					brainCap.SetHoriAxis(-1);
					flip = true;
				}
                else
                {
                    int i = brainCap.PickAbility(BaseAbility.AIUsage.Use.CLIMB);
                    if (i != -1 && brainCap.canDoAbility(i))
                    {
                        brainCap.ActivateAbility(i, BaseAbility.AIUsage.Use.CLIMB);
                    }
                }
			}
			if(!flip)
			{
				// The new press is only made outside the jumping state; the SetButton call below
				// happens either way unless flip is set.
				brainCap.SetNewButton(Button.jump, 1);
			}
		}
		if(!flip)
		{
			brainCap.SetButton(Button.jump, 1);
		}
	}

	/// <summary>
	/// Acts only when a platform is directly below; elsewhere it does nothing.
	/// </summary>
	public void GetDown(AIBrainCapScript brainCap)
	{
		if(IsPlatform(brainCap, 0, -1))
		{
			brainCap.SetVertAxis(-1);
			brainCap.SetNewButton(Button.jump, 1);
		}
	}

	public float DistanceToHorEdge(Transform tf)
	{
		LevelScript level = LevelScript.Instance;
		return tf.position.x > level.sizeX / 2 ? level.sizeX - tf.position.x : tf.position.x;
	}

	//whether this character is on a safe altitude
	public bool IsOnSafeHeight(AIBrainCapScript brainCap)
	{

		return OnSafeHeight((int)(brainCap.tf.position.x + 0.5f), (int)(brainCap.tf.position.y+0.5f), brainCap);
	}

	/// <summary>
	/// Scans down row by row for a solid or platform cell whose two cells above are not solid. The
	/// span starts as one column and widens by 0.5 only on rows without a solid cell; its integer
	/// half sets the span, so after 4 such rows it covers fromX-1 to fromX+1. Reaching row 0 gives
	/// false.
	/// </summary>
	public bool OnSafeHeight(int fromX, int fromY, AIBrainCapScript brainCap)
	{
		int x = (int)(fromX + 0.5f);
		int y = (int)(fromY + 0.5f);
		float width = 0;
		bool stop = false;
		
		//go down until you find the first platform that is large enough to cover you
		while(true)
		{
			stop = true;
			for(int i = x - (int)(width/2); i <= x + (int)(width/2); i ++)
			{
				if(y <= 0)
				{
					return false;
				}
				//do a bin packing of whether it can be covered
				if(brainCap.lvl.IsLegal(i, y))
				{
					
					if((brainCap.lvl.GetSolidBlock(i, y) || brainCap.lvl.BlockIsPlatform(i, y)))
					{
						
						if(!brainCap.lvl.GetSolidBlock(i, y+1) && !brainCap.lvl.GetSolidBlock(i, y+2))//only pick safe positions
						{
							return true;
						}
					}
					if(brainCap.lvl.GetSolidBlock(i, y))
					{
						stop = false;
					}
				}
			}
			if(stop)
			{
				width +=0.5f;			
			}
			y--;
		}
	}

	public void AvoidPits(AIBrainCapScript brainCap, int safePosX, bool targetAboveGround)
	{
		if(brainCap.motion.LeftWallTouch())
		{
			brainCap.SetHoriAxis(1);
		}
		else if(brainCap.motion.RightWallTouch())
		{
			brainCap.SetHoriAxis(-1);
		}
		else
		{
			float targetX;

			// The target's x is used only when the target exists, the caller flagged it above
			// ground and it is at most 2 units higher; otherwise safePosX is used. A non-zero
			// stayAliveAdvice, applied as an offset, overrides both.
			if(brainCap.target == null || !targetAboveGround || brainCap.target.position.y > brainCap.tf.position.y + 2)
			{
				if(brainCap.stayAliveAdvice != Vector2.zero)
				{
					targetX = brainCap.tf.position.x + brainCap.stayAliveAdvice.x;
				}
				else
				{
					targetX = safePosX;
				}
			}
			else 
			{
				if(brainCap.stayAliveAdvice != Vector2.zero)
				{
					targetX = brainCap.tf.position.x + brainCap.stayAliveAdvice.x;
				}
				else
				{
					targetX = brainCap.target.position.x;
				}
			}

			if(Mathf.Abs(targetX - brainCap.tf.position.x) > 1)//just go to it, don't need to be right above
			{
				brainCap.SetHoriAxis(targetX > brainCap.tf.position.x ? 1 : -1);
				
			}
			else
			{
				brainCap.SetHoriAxis(0);
			}
			

			if(brainCap.tf.position.y + 10 > LevelScript.Instance.sizeY - 1)
			{
				return;
			}
			if(brainCap.motion.GetVelocity().y < 0)
			{
				// With no air jumps and no horizontal advice, a RETURN_TO_STAGE ability is tried;
				// every other falling case uses GetUp.
				if(brainCap.motion.GetAirJumpsLeft()<=0 && brainCap.stayAliveAdvice.x == 0)
				{
					int i = brainCap.PickAbility(BaseAbility.AIUsage.Use.RETURN_TO_STAGE);
					if(i != -1 && brainCap.canDoAbility(i))
					{
						brainCap.ActivateAbility(i, BaseAbility.AIUsage.Use.RETURN_TO_STAGE);
						return;
					}
				}
				else
				{
					GetUp(brainCap);
				}
			}
		}
	}


}
