/// <summary>
/// Aiming modes for abilities; the computer's special attacks are set to four.
/// </summary>
public enum Aim {
	straight,
	hori,
	vert,
	front,
	four,
	diaDown
}
