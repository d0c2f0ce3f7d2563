/// <summary>
/// Four relations between factions, ordered from hostile up to cuddly.
/// </summary>
public enum FactionRelation {
	hostile,
	cautious,
	friendly,
	cuddly
}
