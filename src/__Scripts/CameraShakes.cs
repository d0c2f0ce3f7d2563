/// <summary>
/// Camera shake levels a hit box asks for; hit boxes default to SMALL.
/// </summary>
public enum CameraShakes {
	NONE,
	SMALL,
	MEDIUM,
	BIG,
	LONGBIG,
	LONGMEDIUM
}
