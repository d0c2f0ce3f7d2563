/*
 * Base behaviour for a character that moves on a tile grid, working by changing its own velocity
 * field from input and level data. MoveDirection supplies input and records the previous input, so
 * the press checks in the sprint, drop and wall-jump code can work. OnGroundCheck and the wall
 * probes read the LevelScript grid, and OnGroundCheck sets onGround and refills air jumps.
 * ControlledBasicMovement, ApplyGravity and ControlledSpecialMovement then adjust velocity by
 * turn, using limits taken from the Movement settings. SetMotionState keeps motionState in step
 * with the animation and starts repeating effect coroutines for twirling and wall sliding.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BasicMotionScript : MonoBehaviour
{
    /// <summary>
    /// These three gates are checked at the top of Accelerate, Deaccelerate and the jump branch;
    /// the platform-drop code clears allowJump so the press that starts a drop does not also jump.
    /// </summary>
    protected bool allowAcc = true;
    protected bool allowDeAcc = true;
    protected bool allowJump = true;
    [HideInInspector]
    public UnityEngine.Vector2 moveDirection;
    /// <summary>
    /// Input from the step before, set by MoveDirection; a zero here and a non-zero moveDirection
    /// marks a new press.
    /// </summary>
    UnityEngine.Vector2 preMoveDirection;
    public Movement m;
    //horizizontal motion:
    protected Vector3 velocity;
    protected Vector3 setVelocity;
    public Vector2 faceDirection;

    public GameObject jumpEffect;
    public GameObject airJumpEffect;
    public GameObject landEffect;
    public GameObject bounceEffect;
    public GameObject sprintEffect;
    public GameObject twirlingEffect;
    /// <summary>
    /// Speed the twirl effect needs to keep spawning; it also scales the delay between spawns in
    /// CreateTwirlEffect.
    /// </summary>
    public float velocityForTwirl;

    [HideInInspector]
    public bool onGround;

    [HideInInspector]
    public bool onSlipperyGround;

    protected float recentlyOnGround;
    protected bool flying;
    protected bool ignoreGravity;

    protected bool lockPosX;
    protected bool lockPosY;
    /// <summary>
    /// Starts as falling; SetMotionState compares against it to skip repeated setOnce requests.
    /// </summary>
    protected MotionState motionState = MotionState.falling;

    protected bool sprinting;
    bool sprintRight;
    bool preSprintRight;
    /// <summary>
    /// Deadline for the second tap of a sprint double-tap; a first tap sets it 0.2 s ahead.
    /// </summary>
    float timeForSprintPress;
    protected bool noInstaDeath;

    /// <summary>
    /// Refilled to m.airJumpsAmount by OnGroundCheck on each grounded check and spent by the air
    /// branch of Jump.
    /// </summary>
    protected int airJumpsLeft;
    /// <summary>
    /// While set, MoveDirection returns simulatedMoveDirection until simulatedMoveDirectionTimer
    /// runs out; Jump clears it at once.
    /// </summary>
    protected bool moveDirectionIsSimulated;
    protected float simulatedMoveDirectionTimer;
    protected Vector2 simulatedMoveDirection;

    // variable jump power:
    public float jumpCancelTime;
    public float jumpCancelAmount;
    /// <summary>
    /// Loaded with jumpCancelTime at each jump.
    /// </summary>
    protected float jumpCancelTimer;

    protected ControlScript ctrl;

    [HideInInspector]
    public LevelScript lvl;

    public float jumpTimeOut = 0.1f;
    /// <summary>
    /// Grace time after leaving the ground during which Jump still takes the ground branch;
    /// refilled each grounded step in ControlledSpecialMovement.
    /// </summary>
    protected float jumpTimeOutTimer;

    protected DynamicObject dynamic;

    protected bool dropDownPlatforms;

    [HideInInspector]
    public Transform tf;
    [HideInInspector]
    public Collider c;
    [HideInInspector]
    public Bounds b;

    [HideInInspector]
    public AnimationScript anim;

    protected bool wallSliding;

    /// <summary>
    /// Deadline for the second downward tap that drops through platforms, set 0.5 s ahead by the
    /// first tap.
    /// </summary>
    float timeForPlatformDrop;

    /// <summary>
    /// setOnce skips the call if the state is already current, setEach always restarts the
    /// animation, and interrupt uses the animation's interrupt start.
    /// </summary>
    public enum SetMode
    {
        setOnce,
        setEach,
        interrupt,
    };

    void Awake()
    {
        dynamic = GetComponent<DynamicObject>();
        ctrl = GetComponent<ControlScript>();
        lvl = LevelScript.Instance;

        tf = transform;
        c = collider;
        b = c.bounds;

        // A zero facing would give no side for the jump animation choices, so it falls back to
        // facing right.
        if (faceDirection.x == 0) faceDirection.x = 1;

        // The animation component must sit at this child path, or Find returns null and the lookup
        // throws here.
        anim = tf.Find("animHolder/anim").GetComponent<AnimationScript>();
    }

    /// <summary>
    /// Detects a double tap of the same horizontal direction while grounded and turns it into a
    /// sprint burst.
    /// </summary>
    void CheckSprint()
    { 
        // Moving the deadline to now closes any open double-tap window, so no sprint can start
        // from a tap made while stunned.
        if (ctrl.IsStunned())
        {
            timeForSprintPress = Time.time;
        }

        // Runs only on the step a horizontal press begins, so holding the stick never counts as a
        // second tap.
        if (preMoveDirection.x == 0 && moveDirection.x != 0)
        {
            if (moveDirection.x > 0)
            {
                sprintRight = true;
            }
            else
            {
                sprintRight = false;
            }

            // Second tap in the same direction before the deadline: e.g. a right tap at 3.00 s
            // sets the deadline to 3.20 s, and another right tap at 3.15 s passes this test.
            if (onGround && sprintRight == preSprintRight && Time.time < timeForSprintPress)
            {
                if (sprintRight)
                {
                    // The burst puts speed 7.5 above the normal ground limit, the same cap
                    // Accelerate and ControlledBasicMovement use while sprinting.
                    velocity.x = m.GetMaxMoveSpeed() + 7.5f;
                    Instantiate(sprintEffect, tf.position - new Vector3(0, collider.bounds.extents.y), Quaternion.Euler(0, 180, 0));
                }
                else
                {
                    velocity.x = -m.GetMaxMoveSpeed() - 7.5f;
                    Instantiate(sprintEffect, tf.position - new Vector3(0, collider.bounds.extents.y), Quaternion.Euler(0, 0, 0));
                }

                SetMotionState(MotionState.running, "sprint", SetMode.setOnce);
                sprinting = true;
            }
            else
            {
                // Not a valid second tap, so this press becomes the first tap of a new 0.2 s
                // window.
                timeForSprintPress = Time.time + 0.2f;
            }
            preSprintRight = sprintRight;
        }

        // Releasing horizontal input ends the sprint; leaving the ground does not, though the air
        // limits then apply.
        if (sprinting && moveDirection.x == 0)
        {
            sprinting = false;
        }
    }

    /// <summary>
    /// Sets dropDownPlatforms for one call when the player asks to fall through a platform, and
    /// blocks jumping for that call.
    /// </summary>
    protected void CheckPlatformDropCancel()
    {
        if (ctrl.IsInputClosed())
        {
            timeForPlatformDrop = Time.time;
        }

        // The drop flag lasts a single call: it is cleared here and allowJump restored before the
        // new input is checked.
        if (dropDownPlatforms)
        {
            dropDownPlatforms = false;
            allowJump = true;
        }

        // Double tap down: a first push below -0.75 opens a 0.5 s window, and a second fresh push
        // inside it starts the drop.
        if (preMoveDirection.y == 0 && moveDirection.y < -0.75)
        {
            if (Time.time < timeForPlatformDrop)
            {
                dropDownPlatforms = true;
                allowJump = false;
            }
            else
            {
                timeForPlatformDrop = Time.time + 0.5f;
            }
        }

        // Holding down while pressing jump on the ground also drops, and clearing allowJump keeps
        // that press from jumping.
        if (onGround)
        {
            if (ctrl.GetMoveAxis().y < -0.75f)
            {
                if(ctrl.GetNewButton(Button.jump))
                {
                    dropDownPlatforms = true;
                    allowJump = false;
                }
            } 

        }
    }

    /// <summary>
    /// Horizontal control for one step: sprint detection, acceleration toward the input, friction
    /// without input, and flight damping.
    /// </summary>
    protected void ControlledBasicMovement()
    {
        // X motion:
        if(m.canSprint)
        {
            CheckSprint();
        }

        if (moveDirection.x != 0 )
        {
            float maxWalkSpeed;
            if (onGround)
            {
                if (sprinting)
                {
                    maxWalkSpeed = m.GetMaxMoveSpeed() + 7.5f;
                }
                else
                {
                    maxWalkSpeed = m.GetMaxMoveSpeed();
                }
            }
            else
            {
                maxWalkSpeed = m.GetMaxAirMoveSpeed();
            }

            // Already faster than the limit in the input's direction, e.g. after a sprint burst or
            // a wall jump, so friction slows it toward the limit instead of adding speed.
            if ((moveDirection.x > 0 && velocity.x > maxWalkSpeed) || moveDirection.x < 0 && velocity.x < -maxWalkSpeed)
            {
                Deaccelerate();
                // With zero input Accelerate changes no horizontal speed, but it still runs the
                // vertical flight acceleration for flying movers.
                Accelerate(0);
            }
            else
            {
                Accelerate(moveDirection.x);
            }
        }
        else
        {
            Deaccelerate();
            Accelerate(0);
        }
            
        // Flying movers lose vertical speed under air friction when there is no vertical input.
        if(m.canFly)
        {
            if (ctrl.GetMoveAxis().y == 0)
            {
                DeaccelerateFlight();
            }
        }

        // While input is closed, airborne movement can still follow the bypass axis if the
        // creature's current ability allows air control.
        if (!onGround && ctrl.IsInputClosed() && dynamic.creature.canAirMoveInCurrentAbility())
        {
            Accelerate(ctrl.GetMoveAxisBypass().x);
        }
    }

    /// <summary>
    /// Adds one step of acceleration toward inputX's sign without passing the speed limit; the sign
    /// of inputX counts, not its size.
    /// </summary>
    void Accelerate(float inputX)
    {
        if(!allowAcc)
        {
            return;
        }

        float maxMoveSpeed;
        if(onGround)
        {
            if(sprinting)
            {
                maxMoveSpeed = m.GetMaxMoveSpeed() + 7.5f;    
            }
            else
            {
                maxMoveSpeed = m.GetMaxMoveSpeed(); 
            }            
        }
        else
        {
            maxMoveSpeed = m.GetMaxAirMoveSpeed();  
        }

        float acc;

        if (onGround)
        {
            if (onSlipperyGround)
            {
                // Slippery ground cuts both acceleration and friction to a fifth.
                acc = m.GetGroundAcc() * 0.2f;
            }
            else
            {
                acc = m.GetGroundAcc(); 
            }           
        }
        else
        {
            acc = m.GetAirAcc();
        }

        // Acceleration is per second, so it is scaled by the frame time here.
        acc *= Time.deltaTime;
        if (inputX > 0)
        {
            // Clamp instead of overshoot: with a limit of 10, speed 9.8 and a step of 0.48, the
            // sum 10.28 passes the limit, so speed is set to 10. Speed already above the limit is
            // left as it is.
            if (velocity.x < maxMoveSpeed && velocity.x + acc > maxMoveSpeed)
            {
                velocity.x = maxMoveSpeed;
            }
            else if (velocity.x < maxMoveSpeed)
            {
                velocity.x += acc;
            }
        }
        if (inputX < 0 )
        {
            if (velocity.x > -maxMoveSpeed && velocity.x - acc < -maxMoveSpeed)
            {
                velocity.x = -maxMoveSpeed;
            }
            else if (velocity.x > -maxMoveSpeed)
            {
                velocity.x -= acc;
            }
        }

        // Flying movers use the same limit and acceleration on the vertical axis, with a 0.5
        // deadzone on the stick.
        if(m.canFly)
        {
            if(ctrl.GetMoveAxis().y > 0.5f )
            {
                if (velocity.y < maxMoveSpeed && velocity.y + acc > maxMoveSpeed)
                {
                    velocity.y = maxMoveSpeed;
                }
                else if (velocity.y < maxMoveSpeed)
                {
                    velocity.y += acc;
                }
            }

            if (ctrl.GetMoveAxis().y < -0.5f)
            {
                if (velocity.y > -maxMoveSpeed && velocity.y - acc < -maxMoveSpeed)
                {
                    velocity.y = -maxMoveSpeed;
                }
                else if (velocity.y > -maxMoveSpeed)
                {
                    velocity.y -= acc;
                }
            }
        }
    }

    /// <summary>
    /// Brings horizontal speed toward zero by one step of friction, clamping at zero so it never
    /// flips sign.
    /// </summary>
    protected void Deaccelerate()
    {
        if(!allowDeAcc)
        {
            return;
        }
        //deaccelerate until 0
        float friction;

        if (onGround)
        {
            if (onSlipperyGround)
            {
                friction = m.GetGroundFriction() * 0.2f;
            }
            else
            {
                friction = m.GetGroundFriction();
            }

            // A stunned mover on the ground loses speed more slowly, keeping more of the knockback
            // slide.
            if(ctrl.IsStunned())
            {
                friction *= 0.75f;
            }
        }
        else
        {
            friction = m.GetAirFriction();
        }

        friction *= Time.deltaTime;

        // E.g. speed 0.3 with a friction step of 0.5 would become -0.2, so it is set to 0 instead.
        if (velocity.x > 0)
        {
            velocity.x -= friction;
            if(velocity.x < 0)
            {
                velocity.x = 0;
            }
        }
        else if (velocity.x < 0)
        {
            velocity.x += friction;
            if (velocity.x > 0)
            {
                velocity.x = 0;
            }
        }
    }

    /// <summary>
    /// Vertical counterpart of Deaccelerate for flying movers, using air friction and the same
    /// clamp at zero.
    /// </summary>
    protected void DeaccelerateFlight()
    {
        //deaccelerate until 0
        float friction = m.GetAirFriction();

        friction *= Time.deltaTime;

        if (velocity.y > 0)
        {
            velocity.y -= friction;

            if (velocity.y < 0)
            {
                velocity.y = 0;
            }
        }

        if (velocity.y < 0)
        {
            velocity.y += friction;

            if (velocity.y > 0)
            {
                velocity.y = 0;
            }
        }
    }

    /// <summary>
    /// Pulls vertical speed down by gravity toward the falling-speed limit, with reduced values
    /// when stunned or wall sliding.
    /// </summary>
    protected void ApplyGravity()
    {
        //Vertical motion:
        float maxFallingSpeed = m.GetMaxFallingSpeed();
        float gravity = m.GetGravity();

        if (ctrl.IsStunned())
        {
            gravity *= 0.75f;
            maxFallingSpeed *= 0.75f;
        }
        else if(m.canWallSlide)
        {
            // Wall slide needs open input, downward motion, no ground, and input pushing into a
            // wall found by the centre probes.
            if (!ctrl.IsInputClosed() && velocity.y < 0 && !onGround)
            {
                if (moveDirection.x < 0 && CenterLeftWallTouch())
                {
                    wallSliding = true;
                    // Facing points away from the wall while sliding, which CreateWallSlideEffect
                    // relies on to place its effect at the wall.
                    faceDirection.x = 1;
                }
                else if (moveDirection.x > 0 && CenterRightWallTouch())
                {
                    wallSliding = true;
                    faceDirection.x = -1;
                }
                else
                {
                    wallSliding = false;
                }
            }
            else
            {
                wallSliding = false;
            }

            if(wallSliding)
            {
                if (motionState != MotionState.wallsliding)
                {
                    SetMotionState(MotionState.wallsliding, "wallSlide", SetMode.setOnce);

                    // On entering the slide, downward speed is reduced to a fifth of the limit:
                    // with a limit of -20, a speed of -12 becomes -4.
                    if (velocity.y < maxFallingSpeed * 0.2f)
                    {
                        velocity.y = maxFallingSpeed * 0.2f;
                    }
                }

                // While sliding, the limit is halved and gravity is cut to 15 percent.
                maxFallingSpeed *= 0.5f;
                gravity *= 0.15f;
            }
        }

        // Flying movers skip gravity unless stunned.
        if(!m.canFly || ctrl.IsStunned())
        { 
            // The limit is a lower bound on vertical speed: gravity only applies above it and the
            // result is clamped to it.
            if (velocity.y > maxFallingSpeed)
            {
                velocity.y -= gravity * Time.deltaTime;

                if (velocity.y < maxFallingSpeed)
                {
                    velocity.y = maxFallingSpeed;
                }
            }
        }
    }

    /// <summary>
    /// Ground jump when grounded or inside the grace time, otherwise an air jump if any remain.
    /// </summary>
    public void Jump()
    {
        // jumpTimeOutTimer is refilled while grounded and counts down in the air, so a jump
        // pressed just after walking off an edge still counts as a ground jump.
        if (onGround || jumpTimeOutTimer > 0)
        {
            motionState = MotionState.jumping;

            jumpCancelTimer = jumpCancelTime;
            // Zeroing the grace time makes a second press in the air use the air-jump branch
            // instead of jumping from the ground again.
            jumpTimeOutTimer = 0;

            velocity.y = m.GetJumpStartVelocity();

            // A jump ends any simulated wall-jump input and goes back to the real stick.
            if(moveDirectionIsSimulated)
            {
                moveDirection = ctrl.GetMoveAxis();
                moveDirectionIsSimulated = false;
            }

            GameHandler.Instance.PlayClip(Clip.JUMP, true);

            // The forward animation plays when moving at least half the ground limit in the facing
            // direction, e.g. at least 5 with a limit of 10.
            if(faceDirection.x > 0)
            {
                if (velocity.x >= m.GetMaxMoveSpeed() * 0.5f)
                {
                    SetMotionState(MotionState.jumping, "jumpForward", SetMode.setEach);
                }
                else
                {
                    SetMotionState(MotionState.jumping, "jump", SetMode.setEach);
                }
            }
            else
            {
                if (velocity.x <= -m.GetMaxMoveSpeed() * 0.5f)
                {
                    SetMotionState(MotionState.jumping, "jumpForward", SetMode.setEach);
                }
                else
                {
                    SetMotionState(MotionState.jumping, "jump", SetMode.setEach);
                }
            }
           
            if(jumpEffect != null)
            {
                Instantiate(jumpEffect, tf.position - new Vector3(0, (collider.bounds.extents.y)), Quaternion.Euler( 0,UnityEngine.Random.Range(0,360), 0));
            }
        }
        else
        {
            // Air jump: uses the same start velocity and spends one of the jumps OnGroundCheck
            // refilled.
            if (airJumpsLeft > 0)
            {
                motionState = MotionState.jumping;

                jumpCancelTimer = jumpCancelTime;

                velocity.y = m.GetJumpStartVelocity();
                airJumpsLeft--;

                GameHandler.Instance.PlayClip(Clip.JUMP, true);

                if(moveDirectionIsSimulated)
                {
                    moveDirection = ctrl.GetMoveAxis();
                    moveDirectionIsSimulated = false;
                }

                // If input opposes current motion, horizontal speed is reset to a fifth of the
                // limit in the input's direction: with a limit of 10, speed -6 and input right
                // give 2.
                if(velocity.x < 0 && moveDirection.x > 0)
                {
                    velocity.x = m.GetMaxMoveSpeed() * 0.2f;
                }
                else if (velocity.x > 0 && moveDirection.x < 0)
                {
                    velocity.x = -m.GetMaxMoveSpeed() * 0.2f;
                }

                // Jumping out of a wall slide lets the input choose the new facing, which the
                // slide had pointed away from the wall.
                if(wallSliding)
                {
                    if(moveDirection.x > 0)
                    {
                        faceDirection.x = 1;
                    }
                    else if(moveDirection.x < 0)
                    {
                        faceDirection.x = -1;
                    }
                }

                // Animation choice against facing: at least 40 percent of the limit forward gives
                // the forward air jump, 10 percent or more backward gives the back jump, and
                // anything between gives the plain jump.
                if (faceDirection.x > 0)
                {
                    if (velocity.x >= m.GetMaxMoveSpeed() * 0.4f)
                    {
                        SetMotionState(MotionState.jumping, "jumpAirForward", SetMode.setEach);
                    }
                    else if(velocity.x <= -m.GetMaxMoveSpeed()*0.1f)
                    {
                        SetMotionState(MotionState.jumping, "jumpBack", SetMode.setEach);
                    }
                    else
                    {
                        SetMotionState(MotionState.jumping, "jump", SetMode.setEach);
                    }
                }
                else
                {
                    if (velocity.x <= -m.GetMaxMoveSpeed() * 0.4f)
                    {
                        SetMotionState(MotionState.jumping, "jumpAirForward", SetMode.setEach);
                    }
                    else if (velocity.x >= m.GetMaxMoveSpeed()*0.1f)
                    {
                        SetMotionState(MotionState.jumping, "jumpBack", SetMode.setEach);
                    }
                    else
                    {
                        SetMotionState(MotionState.jumping, "jump", SetMode.setEach);
                    }
                }

                if(airJumpEffect != null)
                {
                    Instantiate(airJumpEffect, tf.position - new Vector3(0, (c.bounds.extents.y)), Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0)); 
                }
            }
        }
    }

    /// <summary>
    /// Keeps the jump grace timer and starts jumps or wall jumps from new presses.
    /// </summary>
    protected void ControlledSpecialMovement()
    {
        if(onGround)
        {
            // Refilled on every grounded step, so the grace time always counts from the last step
            // on the ground.
            jumpTimeOutTimer = jumpTimeOut;
        }
        else
        {
            if(jumpTimeOutTimer > 0)
            {
                jumpTimeOutTimer -= Time.deltaTime;
            }
        }

        if(allowJump)
        {
            if (ctrl.GetNewButton(Button.jump))
            {
                Jump();
            }
            else if (!onGround && m.canWalljump)
            {
                // Wall jump needs a fresh press away from the wall, no strong downward input, and
                // no speed carrying into the wall.
                if (moveDirection.y > -0.3f)
                {
                    // Pressing right while touching a wall on the left jumps right, and the mirror
                    // case jumps left; the 0.15 s is the pause before launch.
                    if (moveDirection.x > 0 && preMoveDirection.x <= 0 && velocity.x <= 0 && LeftWallTouch())
                    {
                        StartCoroutine(WallJump(true, 0.15f));
                    }
                    else if (moveDirection.x < 0 && preMoveDirection.x >= 0 && velocity.x >= 0 && RightWallTouch())
                    {
                        StartCoroutine(WallJump(false, 0.15f));
                    }
                }
            }
        }

    }
    /// <summary>
    /// Probes one tile just past the left edge at body height and reports whether it is solid.
    /// </summary>
    public bool CenterLeftWallTouch()
    {
        Bounds myBounds = c.bounds;
        Vector2 myPos = tf.position;

        // The cast truncates toward zero, so adding offsets before it rounds to a tile index; the
        // x >= 0 test keeps negative positions from landing on tile 0.
        int x = (int)(myPos.x - myBounds.extents.x + 0.4f);
        int y = (int)(myPos.y + 0.3f);

        if (x >= 0 && y >= 0 && y < lvl.sizeY)
        {
            if (lvl.IsLegal(x, y))
            {
                if (lvl.GetSolidBlock(x, y))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Mirror of CenterLeftWallTouch, probing just past the right edge.
    /// </summary>
    public bool CenterRightWallTouch()
    {
        Bounds myBounds = c.bounds;
        Vector2 myPos = tf.position;

        int x = (int)(myPos.x + myBounds.extents.x + 0.6f);
        int y = (int)(myPos.y + 0.3f);

        if (x < lvl.sizeX && y >= 0 && y < lvl.sizeY)
        {
            if (lvl.IsLegal(x, y))
            {
                if (lvl.GetSolidBlock(x, y))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Probes tiles just past the left edge from the bottom of the bounds to the top, returning
    /// true at the first solid tile.
    /// </summary>
    public bool LeftWallTouch()
    {
        Bounds myBounds = c.bounds;
        Vector2 myPos = tf.position;
        float j = 0;

        // Samples every whole unit up the body, plus a final sample clamped to the exact height: a
        // height of 1.5 samples offsets 0, 1 and 1.5. The loop ends only when the offset equals
        // the height, which the clamp ensures.
        while (true)
        {
            int x = (int)(myPos.x - myBounds.extents.x + 0.4f);
            int y = (int)(myPos.y - myBounds.extents.y + j + 0.5f);

            if (x >= 0 && y >= 0 && y < lvl.sizeY)
            {
                if (lvl.IsLegal(x, y))
                {
                    if (lvl.GetSolidBlock(x, y))
                    {
                        return true;
                    }
                }
            }

            // Exact float comparison works here because the offset is set to exactly the height
            // before it can pass it.
            if (j == myBounds.size.y)
            {
                break;
            }
            else
            {
                j += 1;
                if (j > myBounds.size.y)
                {
                    j = myBounds.size.y;
                }
            }
        }

        return false;
    }

    public bool RightWallTouch()
    {
        Bounds myBounds = c.bounds;
        Vector2 myPos = tf.position;
        float j = 0;

        while (true)
        {
            int x = (int)(myPos.x + myBounds.extents.x + 0.6f);
            int y = (int)(myPos.y - myBounds.extents.y + j + 0.5f);

            if (x < lvl.sizeX && y >= 0 && y < lvl.sizeY)
            {
                if (lvl.IsLegal(x, y))
                {
                    if (lvl.GetSolidBlock(x, y))
                    {
                        return true;
                    }
                }
            }

            if (j == myBounds.size.y)
            {
                break;
            }
            else
            {
                j += 1;
                if (j > myBounds.size.y)
                {
                    j = myBounds.size.y;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Probes tiles just below the feet across the width and sets onGround, onSlipperyGround and
    /// the air jump count from the first supporting tile.
    /// </summary>
    public bool OnGroundCheck()
    {
        Bounds myBounds = c.bounds;
        Vector2 myPos = tf.position;
        float i = 0;

        while (true)
        {
            // Feet sit 0.001 below the bounds so a mover resting exactly on a tile top still finds
            // it; sampling goes 0, 1, ... and clamps to the width like the wall probes.
            Vector2 footPos = new Vector2(myPos.x - myBounds.extents.x + i, myPos.y - myBounds.extents.y - 0.001f);
            int x = (int)(footPos.x + 0.5f);
            int y = (int)(footPos.y + 0.5f);

            if (x >= 0 && x < lvl.sizeX && y >= 0 && y < lvl.sizeY)
            {
                // Platforms support only when the feet are above the tile's top edge at y + 0.5,
                // so rising up through a platform does not count as landing.
                if (lvl.GetSolidBlock(x, y) || (lvl.BlockIsPlatform(x, y) && (myPos.y - myBounds.extents.y) > (y + 0.5f)))
                {
                    onGround = true;

                    // Standing on ground restores all air jumps on every check.
                    airJumpsLeft = m.airJumpsAmount;

                    if(lvl.GetBlockIsSlippery(x,y))
                    {
                        onSlipperyGround = true;
                    }
                    else
                    {
                        onSlipperyGround = false;
                    }
                    return true;
                }
            }

            if (i == myBounds.size.x)
            {
                break;
            }
            else
            {
                i += 1.0f;
                if (i > myBounds.size.x)
                {
                    i = myBounds.size.x;
                }
            }
        }

        // No supporting tile under any sample clears both ground flags, while airJumpsLeft keeps
        // its value.
        onSlipperyGround = false;
        onGround = false;

        return false;
    }

    /// <summary>
    /// Returns the next input to use and saves the current moveDirection as preMoveDirection, so
    /// callers must store the result in moveDirection each step for the press checks to work.
    /// </summary>
    protected Vector2 MoveDirection()
    {
        preMoveDirection = moveDirection;

        // During a simulated period the timer is spent, and the simulated direction is still
        // returned on the step the timer runs out.
        if (moveDirectionIsSimulated)
        {
            simulatedMoveDirectionTimer -= Time.deltaTime;

            if (simulatedMoveDirectionTimer <= 0)
            {
                moveDirectionIsSimulated = false;
            }

            return simulatedMoveDirection;
        }

        return ctrl.GetMoveAxis();
    }

    /// <summary>
    /// Wall jump in two stages: a short wall sit with locked position and closed input, then a
    /// launch away from the wall with simulated input.
    /// </summary>
    public IEnumerator WallJump(bool goRight, float waitTime)
    {
        motionState = MotionState.walljumping;
        if(goRight)
        {
            faceDirection = Vector2.right;
            if(landEffect != null)
            {
                Instantiate(landEffect, tf.position - new Vector3(collider.bounds.extents.x, 0), Quaternion.Euler(UnityEngine.Random.Range(0, 360), 0, -90));
            }
        }
        else
        {
            faceDirection = new Vector2(-1, 0);
            if (landEffect != null)
            {
                Instantiate(landEffect, tf.position + new Vector3(collider.bounds.extents.x, 0), Quaternion.Euler(UnityEngine.Random.Range(0, 360), 0, 90));
            }
        }

        anim.QuickTurn();
        
        SetMotionState(MotionState.walljumping, "wallSit", SetMode.setEach);
        // Position locks and closed input stop movement and control from changing the sit before
        // the launch.
        lockPosX = true;
        lockPosY = true;

        // Input reopens after waitTime even if the motion state changed in the meantime.
        ctrl.CloseInput();
        yield return new WaitForSeconds(waitTime);
        ctrl.OpenInput();

        lockPosX = false;
        lockPosY = false;

        velocity.y = m.GetWallJumpStartVelocity().y;

        // Simulated input holds the direction away from the wall for
        // m.wallJumpSimulatedMoveDuration, so the stick cannot turn the jump back at once.
        moveDirectionIsSimulated = true;
        simulatedMoveDirectionTimer = m.wallJumpSimulatedMoveDuration;

        GameHandler.Instance.PlayClip(Clip.JUMP);

        SetMotionState(MotionState.walljumping, "jumpForward", SetMode.setEach);
        if (goRight)
        {
            simulatedMoveDirection = Vector2.right;
            velocity.x = m.GetWallJumpStartVelocity().x;

            faceDirection = Vector2.right;
        }
        else
        {
            simulatedMoveDirection = Vector2.right * -1;
            velocity.x = -m.GetWallJumpStartVelocity().x;

            faceDirection = new Vector2(-1, 0);
        }
    }

    public MotionState GetMotionState()
    {
        return motionState;
    }

    /// <summary>
    /// Plays animName and sets the state, except that setOnce does nothing if the state is already
    /// current.
    /// </summary>
    public void SetMotionState(MotionState _motionState, string animName, SetMode mode)
    {
        // setOnce callers such as sprint and wall slide avoid restarting the animation and its
        // effect loop on each step.
        if(mode == SetMode.setOnce)
        {
            if(motionState == _motionState)
            {
                return;
            }
        }

        if(mode == SetMode.interrupt)
        {
            anim.StartPlayingAnimInterrupt(animName);
        }
        else
        {
            anim.StartPlayingAnim(animName);
        }

        motionState = _motionState;

        // Each entry into twirling or wall sliding starts a repeating effect coroutine that ends
        // itself when the state's condition no longer holds.
        if(motionState == MotionState.twirling)
        {
            StartCoroutine(CreateTwirlEffect());
        }

        if(motionState == MotionState.wallsliding)
        {
            StartCoroutine(CreateWallSlideEffect());
        }
    }

    /// <summary>
    /// Spawns a twirl effect and starts itself again while the mover is stunned, twirling and at
    /// least as fast as velocityForTwirl.
    /// </summary>
    IEnumerator CreateTwirlEffect()
    {
        // Faster motion shortens the delay: with velocityForTwirl 10 and speed 20 it waits 0.09 ×
        // 10 / 20 = 0.045 s.
        yield return new WaitForSeconds(0.09f  * velocityForTwirl/velocity.magnitude);
        if(ctrl.IsStunned() && motionState == MotionState.twirling && velocity.magnitude >= velocityForTwirl)
        {
            if (twirlingEffect != null)
            {
                Instantiate(twirlingEffect, tf.position, UnityEngine.Random.rotation);
            }

            StartCoroutine(CreateTwirlEffect());
        }
    }

    /// <summary>
    /// Spawns an effect every 0.16 s while wallSliding stays true.
    /// </summary>
    IEnumerator CreateWallSlideEffect()
    {
        yield return new WaitForSeconds(0.16f);

        if(wallSliding)
        {
            if (twirlingEffect != null)
            {
                // Offset by half the width opposite the facing, which during a slide points at the
                // wall, so the effect appears on the wall side.
                Instantiate(twirlingEffect, tf.position + (Vector3.right * (faceDirection.x *-1)) * c.bounds.extents.x, UnityEngine.Random.rotation);
            }

            StartCoroutine(CreateWallSlideEffect());
        }
    }
}
