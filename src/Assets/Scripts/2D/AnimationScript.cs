/*
This script handles updating character animations based on input and motion states. The script should not handle what animations actions require, in most cases
That should be handled by Ability scripts. This way, the code here can be kept relatively generic where as the abilities can be over specific. The script has 4 main parts:

The first updates a rotation variable to the correct one when called, and then Lerps between our current rotation and target rotation every update.
The target rotation is affected by the current motion state and the modifier, meaning that wherever the target is pointing our character will face.
If the character is sliding on a wall, this creates the effect that his foot is glued to the wall when he wallflips.

The second part is the update animation. It's fairly simple, checking the animation states and playing animations based upon motion states.

The third part is a bit more complex. It handles the end of animations since for mirco-transitioning and such we can't simply use wrapMode = once.
Instead we need to set the action that the animator is supposed to take at the end of the animation; returning to basic movement animations or flow into another animation.

The fourth part is the late update (After Update() finishes but before render occurs) which allows for direct modification of transforms.
(The prior codes made use of the animation to change the transforms indirectly, though these methods also exist to allow for direct modification)
In this part we take a variable for a direction to point towards and we activate branches of rotation based upon the boneRotDirection variable.
This allows for the head, hands, wings, and any other body part in relation (see recursive function RotateBones for full definition) to rotate to an object like a camera or the direction
we are shooting in

The final thing this script does is keep track of what animation is currently playing and allow proper effects to be played for animations.
Falling shouldn't play out if you are transitioning into a jump for instance.
*/
using System;
using UnityEngine;

/// <summary>
/// Expects to sit two levels below the object carrying MotionScript and ControlScript, and it turns
/// its parent transform rather than itself.
/// </summary>
public class AnimationScript : MonoBehaviour
{
    public AnimationScript animData;
    public string animNowPlaying = "none";

    public Anim[] anims;
    public float turnSpeed;

    public enum ActionAtEnd
    {
        none,
        switchToFollowUpAnim,
        returnToMotionBasedAnim
    }




    [Serializable]
    public class Anim
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1;
        public float crossFadeLength = 0.04f;
        public bool loop;
        public ActionAtEnd actionAtEnd;
        public string followUpAnimName;
    }

    bool facingRight;

    bool abilityAnimating = false;
    BaseAbility abilityToEnd;

    float animEndTime;
    MotionScript motionScript;
    ControlScript controlScript;

    Quaternion targetRot;
    Quaternion lastRot;
    float rotSpeed;
    float timeSinceRotStart;


    Vector3 standardLocalPos;
    Vector3 targetPosOffset;
    Vector3 lastPos;
    float posSpeed;
    float timeSincePosStart;

    bool pastEnd;

    Transform[] bodypartsToRotate;
    bool pauseRotatedBones;
    Vector3 boneRotDirection;

    Quaternion lastTwirlRot;

    public bool twirlRotation = true;

    public Transform tf;

    void Awake()
    {
        tf = transform;
        standardLocalPos = tf.localPosition;

        if (animData)
        {
            // Builds fresh Anim entries so that changes made here never touch the animData
            // template's entries. The AnimationClip references themselves are shared.
            anims = new Anim[animData.anims.Length];

            for (int i = 0; i < anims.Length; i++)
            {
                anims[i] = new Anim();
                anims[i].name = animData.anims[i].name;
                anims[i].clip = animData.anims[i].clip;
                anims[i].speed = animData.anims[i].speed;
                anims[i].loop = animData.anims[i].loop;
                anims[i].crossFadeLength = animData.anims[i].crossFadeLength;
                anims[i].actionAtEnd = animData.anims[i].actionAtEnd;
                anims[i].followUpAnimName = animData.anims[i].followUpAnimName;
            }

            turnSpeed = animData.turnSpeed;
        }


        foreach (Anim a in anims)
        {
            // Non-looping clips use ClampForever so they hold their last frame. Their end is
            // detected through animEndTime, not through the wrap mode.
            animation.AddClip(a.clip, a.name);
            animation[a.name].speed = a.speed;

            if (a.loop)
                animation[a.name].wrapMode = WrapMode.Loop;
            else
                animation[a.name].wrapMode = WrapMode.ClampForever;
        }

        // Removes only this component when there is no parent. Everything after this point needs
        // tf.parent.parent.
        if (tf.parent == null)
        {
            Destroy(this);
            return;
        }

        motionScript = tf.parent.parent.gameObject.GetComponent<MotionScript>();
        controlScript = tf.parent.parent.gameObject.GetComponent<ControlScript>();

        if (motionScript.GetFaceDirection().x > 0)
        {
            SetInitialRight();
        }
        else
        {
            SetInitialLeft();
        }

        lastTwirlRot = tf.parent.rotation;
        lastRot = tf.parent.rotation;

        // Dummies never start a motion animation, and Update also returns early for them.
        if (!controlScript.dynamic.dummy)
            ReturnToMotionBasedAnim();
    }

    /// <summary>
    /// Sets rotBody so that this frame's Update skips the facing turn. It must be called every
    /// frame to keep overriding that turn.
    /// </summary>
    public void RotBody(Vector2 dir)
    {
        rotBody = true;
        if (dir == Vector2.zero)
        {
            tf.parent.rotation = lastTwirlRot;
        }
        else
        {
            tf.parent.rotation = Quaternion.LookRotation(dir, Vector3.up) * Quaternion.Euler(90, 0, 0);
        }
        lastTwirlRot = tf.parent.rotation;
    }

    bool rotBody = false;

    void Update()
    {
        if (controlScript.dynamic.dummy)
            return;


        // While the clip is frozen (speed 0, as after HitlagAnim), the end time moves forward by
        // each frame's delta. A freeze of 0.2 s therefore ends the animation 0.2 s later.
        if (animation[animNowPlaying].speed == 0)
            animEndTime += Time.deltaTime;

        /*END ANIMATION CODE
        This code activates the effects at the end of an animation, or the lack 
        thereof.
        */
        if (!pastEnd && Time.time > animEndTime)
        {
            // Set before the switch so the end actions run once. PlayAnim inside the switch sets
            // it false again for the new animation.
            pastEnd = true;

            if (abilityAnimating)
            {
                // The ability is stopped before the next animation is chosen.
                if (abilityToEnd != null)
                    abilityToEnd.StopAbility();

                abilityAnimating = false;
            }

            switch (FindAnimByName(animNowPlaying).actionAtEnd)
            {
                case ActionAtEnd.returnToMotionBasedAnim:
                    ReturnToMotionBasedAnim();
                    break;
                case ActionAtEnd.switchToFollowUpAnim:
                    PlayAnim(FindAnimByName(animNowPlaying).followUpAnimName);
                    break;
                case ActionAtEnd.none:
                    pastEnd = true;
                    break;
            }
        }



        /*UPDATE ROTATION CODE
        This code takes the direction a character is facing and updates a target
        rotation variable.
        It then uses Quaternion.Slerp to update our current rotation outwards
        towards the target rotation at constant speed. 

        Both targetRot and rotSpeed are set by the motion scripts based upon the
        characters direction. This causes him to appear to glue his foot to the
        wall.
        Note this in now sent message based.

        However; the rotation happens before updating the animatio so we have to 
        cancel this out in the other direction via slerping back.
        */

        if (motionScript.GetMotionState() == MotionState.twirling && twirlRotation)
        {
            // A zero velocity gives no direction to look along, so the last twirl heading is kept.
            if (motionScript.GetVelocity() == Vector2.zero)
            {
                tf.parent.rotation = lastTwirlRot;
            }
            else
            {
                tf.parent.rotation = Quaternion.LookRotation(motionScript.GetVelocity(), Vector3.up) * Quaternion.Euler(90, 0, 0);
            }

            lastTwirlRot = tf.parent.rotation;
        }
        else if (!rotBody)
        {


            // Two separate ifs rather than if/else. After one flip the second check fails because
            // the x sign is unchanged. An x of exactly 0 never flips.
            if (facingRight)
            {
                if (motionScript.GetFaceDirection().x < 0)
                {
                    facingRight = false;
                    SetTargetRotation(Quaternion.Euler(0, 180, 0), turnSpeed);
                }
            }
            if (!facingRight)
            {
                if (motionScript.GetFaceDirection().x > 0)
                {
                    facingRight = true;
                    SetTargetRotation(Quaternion.Euler(0, 0, 0), turnSpeed);
                }
            }

            if (tf.parent.rotation != targetRot)
            {
                // t = rotSpeed * elapsed and Slerp clamps t at 1, so a turn takes 1 / rotSpeed
                // seconds. A turnSpeed of 5 gives 0.2 s. Elapsed time is added after the Slerp, so
                // the first frame sits at lastRot.
                tf.parent.rotation = Quaternion.Slerp(lastRot, targetRot, rotSpeed * timeSinceRotStart);
                timeSinceRotStart += Time.deltaTime;
            }

            if (tf.localPosition != standardLocalPos + targetPosOffset)
            {
                // Same timing rule as the rotation: the offset is reached after 1 / posSpeed
                // seconds.
                tf.localPosition = Vector3.Lerp(lastPos, standardLocalPos + targetPosOffset, posSpeed * timeSincePosStart);
                timeSincePosStart += Time.deltaTime;
            }
        }
        // Reset every frame, so a RotBody call only holds for the frame it was made in.
        rotBody = false;
    }

    void LateUpdate()
    {
        if (bodypartsToRotate != null && bodypartsToRotate.Length > 0)
        {
            if (!pauseRotatedBones)
            {
                // Bones follow the movement input and fall back to the facing direction when there
                // is none.
                boneRotDirection = controlScript.GetMoveAxisBypass();

                if (boneRotDirection == Vector3.zero)
                {
                    boneRotDirection = motionScript.GetFaceDirection();
                }
            }

            Vector3 dir = boneRotDirection;
            Vector3 offset = new Vector3(0, 0, -90);
            // Facing left, the body is turned 180 degrees about y. The y component is mirrored and
            // the offset flipped to match.
            if (dir.x < 0)
            {
                dir.y *= -1;
                offset.x = 180;
            }
            foreach (Transform t in bodypartsToRotate)
            {
                RotateBones(t, dir, offset);
            }

        }
    }

    public void RotateBones(Transform part, Vector3 direction, Vector3 rotOffset)
    {

        // Runs in LateUpdate, after animation is applied, so it overrides the animated pose. Every
        // child gets the same world direction, so the whole branch points one way.
        part.rotation = Quaternion.LookRotation(Vector3.forward, direction);
        part.eulerAngles += rotOffset;

        foreach (Transform t in part)
        {
            RotateBones(t, direction, rotOffset);
        }
    }

    public Anim FindAnimByName(string name)
    {
        for (int i = 0; i < anims.Length; i++)
        {
            if (anims[i].name == name)
            {
                return anims[i];
            }
        }
        print("Looking for " + name + " animation, but can't find it :(");
        // Returns null when nothing matches. PlayAnim then does nothing, but other callers use the
        // result directly.
        return null;
    }

    public void PlayAnim(string animName)
    {
        PlayAnim(animName, 0);
    }


    public void PlayAnim(string animName, float duration)
    {
        Anim a = FindAnimByName(animName);

        if (a != null)
        {
            // "run" is not rewound, so replaying it continues from its current frame.
            if (a.name != "run")
                animation.Rewind(a.name);

            if (duration > 0)
            {
                // Stretches the clip to fit the duration. A 0.5 s clip with a duration of 0.25
                // plays at speed 2.
                animation[a.name].speed = animation[a.name].length / duration;
            }
            else
            {
                // Puts back the configured speed, undoing an earlier stretch or a hitlag freeze.
                animation[a.name].speed = a.speed;
            }

            if (a.crossFadeLength > 0)
            {
                animation.CrossFade(a.name, a.crossFadeLength);
            }
            else
            {
                animation.Play(a.name);
            }

            // One pass only, even for looping clips. Their actionAtEnd therefore still fires after
            // one length.
            animEndTime = EndTimeOf(a.name, 1);

            pastEnd = false;
            animNowPlaying = a.name;
        }
    }

    public float EndTimeOf(string anim, int loops)
    {
        // Real-time length is clip length / speed × loops. A 1 s clip at speed 2 for 3 loops ends
        // 1.5 s from now.
        return Time.time + (animation[anim].length / animation[anim].speed) * loops;
    }

    public void ReturnToMotionBasedAnim()
    {
        // Jumping deliberately reuses the "fall" clip.
        switch (motionScript.GetMotionState())
        {
            case MotionState.falling:
                StartPlayingAnimInterrupt("fall");
                break;
            case MotionState.jumping:
                StartPlayingAnimInterrupt("fall");
                break;
            case MotionState.running:
                StartPlayingAnimInterrupt("run");
                break;
            case MotionState.weakIdle:
                StartPlayingAnimInterrupt("weakIdle");
                break;
            default:
                StartPlayingAnimInterrupt("idle");
                break;
        }
    }


    public void SetInitialLeft()
    {
        facingRight = false;
        SetRotation(Quaternion.Euler(0, 180, 0));
    }
    public void SetInitialRight()
    {
        facingRight = true;
        SetRotation(Quaternion.Euler(0, 0, 0));
    }

    public void CorrectRotation()
    {
        if (motionScript.GetFaceDirection().x > 0)
        {
            SetRotation(Quaternion.Euler(0, 0, 0));
            facingRight = true;
        }
        else
        {
            SetRotation(Quaternion.Euler(0, 180, 0));
            facingRight = false;
        }
    }

    public void SetTargetRotation(Quaternion setTargetRot, float setSpeed)
    {
        // Callers pass the logical facing (0 = right, 180 = left), and 90 degrees of yaw is added
        // here. SetRotation does the same, while RotateAdditive adds nothing.
        setTargetRot = Quaternion.Euler(setTargetRot.eulerAngles.x, setTargetRot.eulerAngles.y + 90, setTargetRot.eulerAngles.z);
        targetRot = setTargetRot;
        rotSpeed = setSpeed;
        lastRot = transform.parent.rotation;
        timeSinceRotStart = 0;
    }

    public void SetRotation(Quaternion _rot)
    {
        _rot = Quaternion.Euler(_rot.eulerAngles.x, _rot.eulerAngles.y + 90, _rot.eulerAngles.z);
        tf.parent.rotation = _rot;
        targetRot = _rot;
    }

    public void RotateAdditive(Vector3 addEuler)
    {
        Vector3 euler = tf.parent.rotation.eulerAngles + addEuler;
        tf.parent.rotation = Quaternion.Euler(euler.x, euler.y, euler.z);
        targetRot = tf.parent.rotation;
    }

    public void SetTargetPositionOffset(Vector3 setTargetPosOffset, float setSpeed)
    {
        targetPosOffset = setTargetPosOffset;
        posSpeed = setSpeed;
        lastPos = transform.localPosition;
        timeSincePosStart = 0;
    }

    public void PlayAbilityAnim(AbilityAnimMessage messageObj)
    {
        PlayAnim(messageObj.animName, messageObj.duration);
        // The flags are set after PlayAnim, which does not touch them. A null abilityToEnd means
        // the ability is not stopped when the clip ends.
        abilityAnimating = true;

        if (!messageObj.dontEndAbilityAtEndAnim)
            abilityToEnd = messageObj.ability;
        else
            abilityToEnd = null;
    }

    public void PlayAbilityAnim(string animName)
    {
        PlayAnim(animName);
        abilityAnimating = true;
        abilityToEnd = null;
    }

    public void PlayAbilityAnimIndefinite(string animName)
    {
        PlayAnim(animName);
        abilityAnimating = true;
        abilityToEnd = null;
        // pastEnd is already true, so Update's end handling never fires. The animation runs until
        // something else is played.
        pastEnd = true;
    }

    public void StartPlayingAnim(string an)
    {
        // Ability animations cannot be replaced through this path, only through
        // StartPlayingAnimInterrupt. A fall also never cuts off a jump.
        if (abilityAnimating)
            return;
        else if (an.Contains("fall") && animNowPlaying.Contains("jump"))
            return;

        PlayAnim(an);
        abilityAnimating = false;
        abilityToEnd = null;
    }

    /// <summary>
    /// Instant counterpart of Turn: it snaps instead of slerping.
    /// </summary>
    public void QuickTurn()
    {
        if (facingRight)
        {
            if (motionScript.GetFaceDirection().x < 0)
            {
                facingRight = false;
                SetRotation(Quaternion.Euler(0, 180, 0));
            }
        }
        if (!facingRight)
        {
            if (motionScript.GetFaceDirection().x > 0)
            {
                facingRight = true;
                SetRotation(Quaternion.Euler(0, 0, 0));
            }
        }
    }

    public Quaternion GetRotation()
    {
        return tf.parent.rotation;
    }

    public void Turn(float _turnSpeed)
    {
        if (facingRight)
        {
            if (motionScript.GetFaceDirection().x < 0)
            {
                facingRight = false;
                SetTargetRotation(Quaternion.Euler(0, 180, 0), _turnSpeed);
            }
        }
        if (!facingRight)
        {
            if (motionScript.GetFaceDirection().x > 0)
            {
                facingRight = true;
                SetTargetRotation(Quaternion.Euler(0, 0, 0), _turnSpeed);
            }
        }
    }

    public void StartPlayingAnimInterrupt(string an)
    {
        PlayAnim(an);
        // Clears the ability state so the interrupted ability is not stopped when the new clip
        // ends.
        abilityAnimating = false;
        abilityToEnd = null;
    }

    public void AddRotatingBodyPart(Transform partTrans)
    {
        ArrayUtilities.AddToTransformArray(partTrans, ref bodypartsToRotate);
    }
    public void PauseRotatingBodyPart(bool yes)
    {
        pauseRotatedBones = yes;
    }

    public void DirectionRotatingBodyPart(Vector3 direction)
    {
        boneRotDirection = direction;
        // Pausing keeps LateUpdate from replacing this direction with input.
        pauseRotatedBones = true;
    }

    public void RemoveRotatingBodyPart(Transform partTrans)
    {
        ArrayUtilities.RemoveFromTransformArray(partTrans, ref bodypartsToRotate);
        // Removing any part clears the pause for all remaining parts.
        pauseRotatedBones = false;
    }

    string savedAnim;
    float savedAnimSpeed;

    public void HitlagAnim()
    {
        // Restores a pending freeze first, so savedAnimSpeed never captures a speed of 0.
        if (savedAnim != null && animation[savedAnim] != null)
            UnHitlagAnim();
        savedAnimSpeed = animation[animNowPlaying].speed;
        savedAnim = animNowPlaying;
        animation[savedAnim].speed = 0;
    }

    public void UnHitlagAnim()
    {
        // Restores only the clip that was frozen. An animation started in the meantime keeps its
        // own speed.
        animation[savedAnim].speed = savedAnimSpeed;
    }
}
