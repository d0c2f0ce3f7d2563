/// <summary>
/// Part states: appear, drop and blastOff make a world pickup, and destroy removes it.
/// </summary>
public enum BodyPartState {
	appear,
	view,
	inventory,
	drop,
	destroy,
	blastOff
}
