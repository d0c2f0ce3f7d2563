/// <summary>
/// Explicit faction numbers; value 1, set on the hubs' talkers and shop keeper, has no member here.
/// </summary>
public enum Faction {
	PLAYER = 0,
	ENEMIES = 2
}
