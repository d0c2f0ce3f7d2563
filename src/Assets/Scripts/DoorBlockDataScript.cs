using UnityEngine;

//a door: in a hub it enters the level of the game progress (a finished game's hub has none), elsewhere (the tutorial hub, the stage's exit barrel) it leads on; a boss door enters the boss fight of its level; a lobby's door leads to the level select or the next tournament round
public class DoorBlockDataScript : BlockDataScript {

	public bool boss;
	public int level;

	public override BlockDataScript InteractBehavoir(int x, int y, CreatureScript creature) {
		GameHandler game = GameHandler.Instance;
		if (boss) {
			game.StartLevelBoss(level);
		}
		else if (game.gameState == GameState.BATTLE_LOBBY) {
			game.StartLoadScene("LevelSelect", GameState.MENU, 0f);
		}
		else if (game.gameState == GameState.TOURNAMENT_LOBBY) {
			game.StartNextTournamentRound();
		}
		else if (game.InMainHub() && game.GetGameProgress() >= 0) {
			if (game.GetGameProgress() < 7) {
				game.StartLevel(game.GetGameProgress());
			}
		}
		else {
			game.LoadNext();
		}
		return this;
	}
}
