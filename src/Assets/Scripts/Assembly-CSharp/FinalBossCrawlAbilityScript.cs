/*
 * Crawl attack for the final boss. On use it plays crawlStart, waits for that clip's length, then
 * loops crawl, and while in CRAWL it sets a horizontal velocity of sp every frame. AIUse ends the
 * crawl and puts the AI back into CHASE.
 */
using System.Collections;
using UnityEngine;

public class FinalBossCrawlAbilityScript : BaseAbility
{
	private enum State
	{
		START,
		CRAWL
	}

	private FinalBossCrawlAbilityScript.State state;

	private float sp = 40f;

	public override void UpdateAbility()
	{
		if (this.isBeingUsed)
		{
			if (this.pausedFor > 0f)
			{
				this.pausedFor -= Time.deltaTime;
				if (this.pausedFor <= 0f)
				{
					this.pausedFor = 0f;
					base.UnHitlagAnim();
				}
			}
			if (this.state == FinalBossCrawlAbilityScript.State.CRAWL)
			{
				this.ControlSpeed();
			}
		}
		else if (this.GetNewButton() && base.MeetsRequirements())
		{
			base.StartCoroutine(this.CrawlStart());
		}
	}

	private IEnumerator CrawlStart()
	{
		this.ctrl.CloseInput();
		this.isBeingUsed = true;
		this.state = FinalBossCrawlAbilityScript.State.START;
		this.motion.anim.PlayAbilityAnim("crawlStart");
		yield return new WaitForSeconds(this.motion.anim.animation["crawlStart"].length);
		this.motion.anim.PlayAbilityAnimIndefinite("crawl");
		this.state = FinalBossCrawlAbilityScript.State.CRAWL;
		yield break;
	}

	/// <summary>
	/// Horizontal input picks the side, and velocity is set outright to sp (40) units per second
	/// that way, so speed never builds up.
	/// </summary>
	private void ControlSpeed()
	{
		if (this.ctrl.GetMoveAxisBypass().x > 0f)
		{
			this.direction.x = 1f;
		}
		if (this.ctrl.GetMoveAxisBypass().x < 0f)
		{
			this.direction.x = -1f;
		}
		if (this.direction.x > 0f)
		{
			this.motion.SetVelocity(Vector2.right * this.sp);
		}
		else if (this.direction.x < 0f)
		{
			this.motion.SetVelocity(Vector2.right * -1f * this.sp);
		}
	}

	public override void HitlagAnim(float duration)
	{
		if (this.isBeingUsed)
		{
			this.motion.anim.HitlagAnim();
			this.paused = true;
			this.pausedFor = duration;
			foreach (Transform t in base.transform)
			{
				t.GetComponent<HitBoxScript>().pausedFor = this.pausedFor;
			}
		}
	}

	public override bool AIUse(AIBrainCapScript brainCap)
	{
		int dir = (brainCap.target.position.x >= brainCap.tf.position.x) ? 1 : -1;
		this.motion.SetFaceDirection(new Vector2(dir, 0f));
		// The crawl stops when heading left below x 49, heading right above x 100, or within 4
		// units of the target horizontally; a boss at 60 with its target at 62 stops.
		if ((dir < 0 && brainCap.tf.position.x < 49f) || (dir > 0 && brainCap.tf.position.x > 100f) || Mathf.Abs(brainCap.target.position.x - brainCap.tf.position.x) < 4f)
		{
			this.StopAbility();
			((FinalBossAI)brainCap.GetAI()).SetState(FinalBossAI.State.CHASE, brainCap);
		}
		return base.AIUse(brainCap);
	}

	public override void StopAbility()
	{
		// Velocity is zeroed so the boss does not keep sliding after the crawl.
		this.motion.SetVelocity(Vector2.zero);
		base.StopAbility();
	}
}
