/// <summary>
/// The six bone kinds; a body part fits only its exact type.
/// </summary>
public enum BoneType {
	HEAD,
	CHEST,
	SHOULDER,
	ARM,
	HIP,
	LEG
}
