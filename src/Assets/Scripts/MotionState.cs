/// <summary>
/// Named motion states, from standing and running through being hit to weakIdle.
/// </summary>
public enum MotionState {
	standing,
	running,
	jumping,
	falling,
	walljumping,
	wallsliding,
	twirling,
	tumbling,
	getHit,
	getHitAway,
	weakIdle
}
