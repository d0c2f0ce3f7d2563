/// <summary>
/// Seven directions with NONE first; MoveItem treats anything but LEFT, UP and DOWN as right.
/// </summary>
public enum MainDirection {
	NONE,
	UP,
	DOWN,
	LEFT,
	RIGHT,
	FRONT,
	BACK
}
