/// <summary>
/// Pairs an ability with an animation name, a duration and an end flag; it holds no logic.
/// </summary>
public class AbilityAnimMessage {
	public string animName;
	public float duration;
	public bool dontEndAbilityAtEndAnim;
	public BaseAbility ability;
}
