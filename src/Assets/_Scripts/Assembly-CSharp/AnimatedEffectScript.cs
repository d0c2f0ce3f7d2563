/*
 * Runs the life of a one-shot visual effect. It can delay its start with the mesh hidden, and it
 * can fade by lowering alpha and then darkening the colour to black before destroying itself. It
 * is also destroyed when its animation stops or after a fixed timer, and it can drift a parent
 * transform with a velocity that decays toward zero. Start resolves which transform moves and
 * launches coroutines for the hold, destroy and delayed-start timers. Update advances fading, the
 * end-of-animation check and movement each frame. Destruction targets the immediate parent object
 * when destroyParent is set, otherwise this object.
 */
using System.Collections;
using UnityEngine;

public class AnimatedEffectScript : MonoBehaviour
{
	public bool fade;

	public float fadeSpeed = 2f;

	public float holdDuration;

	public bool destroyAfter;

	public bool destroyParent = true;

	/// <summary>
	/// Seconds that DestroyRoutine waits before destroying; it is started only when destroyAfter is
	/// set.
	/// </summary>
	public float timer;

	private float alpha = 1f;

	private float rgb = 1f;

	private bool fading;

	public bool moveParent;

	public Vector2 velocity = Vector2.zero;

	public float deacc;

	public bool useTopParent;

	public float animStartAfter;

	private bool started;

	private Transform parentTf;

	public float animSpeed = 1f;

	private float time;

	private void Start()
	{
		// Climbs to the root of the hierarchy; for example, an effect under Arm under Body moves
		// Body.
		if (useTopParent)
		{
			parentTf = base.transform.parent;
			while (parentTf != null && parentTf.parent != null)
			{
				parentTf = parentTf.parent;
			}
		}
		else
		{
			parentTf = base.transform.parent;
		}
		if (base.animation != null && base.animation["idle"] != null)
		{
			base.animation["idle"].speed = animSpeed;
		}
		// With a hold, fading starts after holdDuration seconds; otherwise it starts on the first
		// frame.
		if (fade)
		{
			if (holdDuration > 0f)
			{
				StartCoroutine(StartFading());
			}
			else
			{
				fading = true;
			}
		}
		if (destroyAfter)
		{
			StartCoroutine(DestroyRoutine());
		}
		if (animStartAfter > 0f)
		{
			StartCoroutine(AnimDelay());
		}
		else
		{
			started = true;
		}
	}

	private IEnumerator AnimDelay()
	{
		// The mesh stays hidden for animStartAfter seconds. Play then starts the default clip and
		// sets started, which enables Update's end-of-animation check.
		GetComponent<MeshRenderer>().enabled = false;
		yield return new WaitForSeconds(animStartAfter);
		GetComponent<MeshRenderer>().enabled = true;
		base.animation.Play();
		started = true;
	}

	private void Update()
	{
		time += Time.deltaTime;
		if (fade)
		{
			if (fading)
			{
				// Alpha drops first, and once it reaches zero or below, rgb drops at the same
				// rate. For example, fadeSpeed 2 takes about 0.5 s per stage, roughly 1 s after
				// the hold.
				if (alpha > 0f)
				{
					alpha -= Time.deltaTime * fadeSpeed;
				}
				else if (rgb > 0f)
				{
					rgb -= Time.deltaTime * fadeSpeed;
				}
				else
				{
					if (destroyParent)
					{
						Object.Destroy(base.transform.parent.gameObject);
					}
					else
					{
						Object.Destroy(base.gameObject);
					}
					// Returning skips the colour write and movement for this frame, since Destroy
					// takes effect at the end of the frame.
					return;
				}
				base.renderer.material.color = new Color(rgb, rgb, rgb, alpha);
			}
		}
		else if (base.animation != null && !base.animation.isPlaying && started && !destroyAfter)
		{
			// Destroys the effect once the animation has started and stopped playing; this branch
			// is skipped while fading or when the timed destroy controls the lifetime.
			if (destroyParent)
			{
				Object.Destroy(base.transform.parent.gameObject);
			}
			else
			{
				Object.Destroy(base.gameObject);
			}
		}
		// Decelerates first, then moves the resolved parent by the velocity scaled to the frame
		// time.
		if (moveParent)
		{
			ApplyDeacc();
			parentTf.position += (Vector3)velocity * Time.deltaTime;
		}
	}

	/// <summary>
	/// Each axis moves toward zero by deacc per second and is clamped at zero, so it never changes
	/// sign. For example, x = 3 with deacc 10 over a 0.5 s frame would reach -2 and is clamped to
	/// 0.
	/// </summary>
	private void ApplyDeacc()
	{
		if (this.velocity.x > 0f)
		{
			this.velocity.x -= deacc * Time.deltaTime;
			if (this.velocity.x < 0f)
			{
				this.velocity.x = 0f;
			}
		}
		else if (this.velocity.x < 0f)
		{
			this.velocity.x += deacc * Time.deltaTime;
			if (this.velocity.x > 0f)
			{
				this.velocity.x = 0f;
			}
		}
		if (this.velocity.y > 0f)
		{
			this.velocity.y -= deacc * Time.deltaTime;
			if (this.velocity.y < 0f)
			{
				this.velocity.y = 0f;
			}
		}
		else if (this.velocity.y < 0f)
		{
			this.velocity.y += deacc * Time.deltaTime;
			if (this.velocity.y > 0f)
			{
				this.velocity.y = 0f;
			}
		}
	}

	/// <summary>
	/// Assigns the material to each direct child's renderer; grandchildren are not visited.
	/// </summary>
	public void SetMat(Material mat)
	{
		foreach (Transform item in base.transform)
		{
			item.renderer.material = mat;
		}
	}

	private IEnumerator StartFading()
	{
		yield return new WaitForSeconds(holdDuration);
		fading = true;
	}

	private IEnumerator DestroyRoutine()
	{
		yield return new WaitForSeconds(timer);
		if (destroyParent)
		{
			Object.Destroy(base.transform.parent.gameObject);
		}
		else
		{
			Object.Destroy(base.gameObject);
		}
	}
}
