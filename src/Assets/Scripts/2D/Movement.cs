using System;
using UnityEngine;

/// <summary>
/// Every getter returns base × (1 + movementSpeedModifier). With maxMoveSpeed 10, a modifier of 0.5
/// gives 15, -0.5 gives 5 and -1 gives 0.
/// </summary>
[Serializable]
public class Movement
{
	/*The Movement class contains all movement variables acting on any game object,
	  allowing all characters and enemies to share a uniform way of designating movement
	  parameters for balancing purposes.

	  Movement variables affected by speed boosts are abstracted, such that characters can
	  access the speed and effect the acceleration of their characters using functions,
	  instead of the simple variables of normal movement.*/
	public int airJumpsAmount;/*Determines how many times the character can jump in the air*/
	public bool canFly;/*Determines whether or not gravity affects the character*/

	public float maxMoveSpeed = 10, maxAirMoveSpeed = 10;/*Speed that movement will taper off to while on the ground or airborne*/
	public float groundAcc = 26, airAcc = 16;/*Rate of increase in speed while on ground or in air*/
	public float groundFriction = 30, airFriction = 5;/*Rate of decrease in speed while on ground or in air*/

	public float jumpStartVelocity = 14;/*Firxed speed for jump*/
	public Vector2 wallJumpStartVelocity = new Vector2(
		11, 11);/*Fixed speed for wall jump, x portion determines "horizontal" velocity while y determines "vertical" velocity*/
	/// <summary>
	/// Has no getter, so it is not scaled by the modifier.
	/// </summary>
	public float wallJumpSimulatedMoveDuration = .2f;

	public float gravity = 36;/*Fixed gravity acceleration*/
	/// <summary>
	/// Negative value. Scaling keeps it negative for modifiers above -1, so a modifier of 1 gives
	/// -40.
	/// </summary>
	public float maxFallingSpeed = -20;/*Maximum falling speed tapers off at*/

	public bool canWalljump = true;/*Walljumping is advanced, allows character to push off of walls periodically*/
	public bool canWallSlide = true;/*Walksliding allows character to interact with walls*/
	public bool canSprint = true;/*Sprinting is if the character can double tap one way to enable a speed boost*/

	/// <summary>
	/// Gravity and friction are scaled too, so a boost also strengthens falling and braking. Both
	/// wall jump components scale alike.
	/// </summary>
	[HideInInspector]
	public float movementSpeedModifier = 0;/*Modifier for all speed variables. exapmle, adding 1/2 makes all speeds go up by half. subtracting 1/2 halves them*/

	//Following 10 functions simply return a variable times the speed modifier, added to the variable

	public float GetMaxMoveSpeed()
	{
		return maxMoveSpeed + (maxMoveSpeed * movementSpeedModifier);
	}

	public float GetMaxAirMoveSpeed()
	{
		return maxAirMoveSpeed + (maxAirMoveSpeed * movementSpeedModifier);
	}

	public float GetGroundAcc()
	{
		return groundAcc + (groundAcc * movementSpeedModifier);
	}

	public float GetAirAcc()
	{
		return airAcc + (airAcc * movementSpeedModifier);
	}

	public float GetGroundFriction()
	{
		return groundFriction + (groundFriction * movementSpeedModifier);
	}

	public float GetAirFriction()
	{
		return airFriction + (airFriction * movementSpeedModifier);
	}

	public float GetJumpStartVelocity()
	{
		return jumpStartVelocity + (jumpStartVelocity * movementSpeedModifier);
	}

	public Vector2 GetWallJumpStartVelocity()
	{
		return wallJumpStartVelocity + (wallJumpStartVelocity * movementSpeedModifier);
	}

	public float GetGravity()
	{
		return gravity + (gravity * movementSpeedModifier);
	}

	public float GetMaxFallingSpeed()
	{
		return maxFallingSpeed + (maxFallingSpeed * movementSpeedModifier);
	}
};
