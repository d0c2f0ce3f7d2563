/*
 * Stages the end-of-match podium. It moves the camera to camCeremonyPos, spawns the placed
 * fighters in a row for a tournament or a battle ceremony, locks players, and waits before
 * allowing exit. For a tournament won in first place it also shows a win object and, after three
 * seconds, a completion screen granting a reward part. Once exit is allowed, jump, attack, Return
 * or Escape loads the start screen after a tournament or the rematch screen after a battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinCeremonyScript : MonoBehaviour {

	CameraController cam;
	public Vector3 camCeremonyPos;
	GameHandler gameHandler;

	private float lifetime;
	public GameObject youWinObj;
	public GameObject tournamentCompletePrefab;
	LevelCompleteGUIScript tournamentComplete;
	public GameObject[] tournamentRewards;
	public Material tournamentRewardMat;
	bool canExit;

	// Use this for initialization
	void Start () {
		gameHandler = GameHandler.Instance;

		cam = CameraController.Instance;
		cam.SetCustomOverride(0, true);
		cam.SetCustomSmooth(0, Vector3.one * 0.4f);
		cam.dontModifyRot = true;
		cam.SetGoal(0, camCeremonyPos);
		
		if (gameHandler.gameState == GameState.TOURNAMENT_CEREMONY) {
			SpawnTournamentWinners();
		}
		else if (gameHandler.gameState == GameState.BATTLE_CEREMONY) {
			SpawnBattleWinners();
		}
		
		cam.GetComponent<StatusScript>().Hide(true);

		// Runs the lock at the end of this frame, after the spawns above.
		StartCoroutine(Lock());

	}

	IEnumerator Lock() {
		yield return new WaitForEndOfFrame();
		gameHandler.LockPlayers(true);
	}

	void SpawnTournamentWinners() {
		TournamentHandlerScript tournamentHandler = TournamentHandlerScript.Instance;
		tournamentHandler.DetermineResult();

		// Podium slot i stands at x = 34 - 3i, so first place is at x 34 and fourth at x 25; -1
		// marks the player's slot, and opponent indices past the opponents array are skipped.
		for (int i = 0; i < 4; i++) {
			int winner = tournamentHandler.winners[i];
			if (winner == -1) {
				Vector2[] pos = new Vector2[1];
				pos[0].x = 34 - i * 3;
				pos[0].y = 18;
				gameHandler.SpawnPlayers(pos);
				// The single spawned player is index 0, turned to face right.
				gameHandler.GetPlayer(0).GetComponent<MotionScript>().faceDirection = Vector2.right;
			}
			else if (winner < tournamentHandler.opponents.Length) {
				gameHandler.PlaceTournamentOpponent(winner, 34 - i * 3, 18, 1);
			}
		}

		if (tournamentHandler.playerPlace == 0) {
			Instantiate(youWinObj);
			StartCoroutine(CreateTournamentComplete());
		}
		else {
			StartCoroutine(CanExit());
		}
	}

	void SpawnBattleWinners() {
		Vector2[] pos = new Vector2[4];
		for (int i = 0; i < 4; i++) {
			// Each player's x comes from its win place, with the same 3-unit spacing as the
			// tournament podium.
			pos[i].x = 34 - gameHandler.playerBattleWinPlaces[i] * 3;
			pos[i].y = 18;
			gameHandler.SpawnPlayers(pos);
			if (gameHandler.GetAmountPlayers() > i) {
				gameHandler.GetPlayer(i).GetComponent<MotionScript>().faceDirection = Vector2.right;
			}
		}

		StartCoroutine(CanExit());
	}

	void Update () {
		if (canExit) {
			if (PressButton()) {
				if (gameHandler.gameState == GameState.TOURNAMENT_CEREMONY) {
					if (tournamentComplete) {
						Destroy(tournamentComplete);
						Time.timeScale = 1;
					}
					gameHandler.StartLoadScene("StartScreen", GameState.MENU);
				}
				else if (gameHandler.gameState == GameState.BATTLE_CEREMONY) {
					gameHandler.StartLoadScene("RematchScreen", GameState.MENU);
				}
			}
		}
	}

	/// <summary>
	/// Rewards the first part in tournamentRewards whose prefab name is not yet in the collection,
	/// or a random one if all are owned. The screen is spawned far below the scene, at y -100000,
	/// and exit is allowed only once it exists.
	/// </summary>
	public IEnumerator CreateTournamentComplete() {
		yield return new WaitForSeconds(3.0f);
		GameObject tournamentReward = null;
		PartCollection collection = SaveScript.LoadCollection();
		for (int i = 0; i < tournamentRewards.Length; i++) {
			if (!SaveScript.HasPart(tournamentRewards[i].name, ref collection)) {
				tournamentReward = tournamentRewards[i];
				break;
			}
		}
		if (tournamentReward == null) {
			tournamentReward = tournamentRewards[Random.Range(0, tournamentRewards.Length)];
		}
		tournamentComplete = ((GameObject)Instantiate(tournamentCompletePrefab, Vector3.down * 100000, Quaternion.identity)).GetComponent<LevelCompleteGUIScript>();
		tournamentComplete.InitLevelComplete(tournamentReward, tournamentRewardMat, false);
		canExit = true;
	}

	IEnumerator CanExit() {
		yield return new WaitForSeconds(2.0f);
		canExit = true;
	}

	/// <summary>
	/// Any player's jump or attack, or a Return or Escape press, counts; with no players the loop
	/// never runs, so the keyboard keys are ignored too.
	/// </summary>
	bool PressButton() {
		bool output = false;
		for (int i = 0; i < GameHandler.Instance.GetAmountPlayers(); i++) {
			if (Controls.GetButton(i, Button.jump) || Controls.GetButton(i, Button.attack) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape)) {
				output = true;
				break;
			}
		}
		return output;
	}
}
