/// <summary>
/// Logical buttons whose values index the second dimension of the Controls table; none, at zero, is
/// never bound.
/// </summary>
public enum Button {
	none,
	right,
	left,
	up,
	down,
	attack,
	specialAbility,
	jump,
	block,
	thrust,
	openInventory,
	pause
}
