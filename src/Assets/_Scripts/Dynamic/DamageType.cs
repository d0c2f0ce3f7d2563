/// <summary>
/// Two damage kinds, STANDARD and SPECIAL.
/// </summary>
public enum DamageType {
	STANDARD,
	SPECIAL
}
