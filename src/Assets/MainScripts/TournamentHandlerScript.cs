/*
 * Keeps a single tournament alive across scene loads. The first instance survives loads, resets
 * GameHandler's tournament progress, and draws eight distinct random opponents from
 * tournamentFighters. After the matches, DetermineResult turns that progress into the player's
 * place and a four-slot podium, which the win ceremony reads to place fighters.
 */
using UnityEngine;

public class TournamentHandlerScript : MonoBehaviour {

	private static TournamentHandlerScript instance;
	private GameHandler gameHandler;
	[System.Serializable]
	public class TournamentFighter {
		public GameObject prefab;
		[HideInInspector]
		public bool used;
	}
	public TournamentFighter[] tournamentFighters;
	public GameObject[] roundPrefabs;
	[HideInInspector]
	public int[] winners = new int[4];
	[HideInInspector]
	public int rounds;
	[HideInInspector]
	public int[] opponents;
	[HideInInspector]
	public int lastLvl = -1;
	[HideInInspector]
	public float lastMatchDamage;
	[HideInInspector]
	public int playerPlace;

	public static TournamentHandlerScript Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Any later copy destroys itself and returns before touching state, so the first instance's
	/// opponents persist.
	/// </summary>
	void Awake () {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		else {
			instance = this;
		}

		gameHandler = GameHandler.Instance;
		gameHandler.tournamentProgress = 0;
		DontDestroyOnLoad(gameObject);

		rounds = 8;
		lastMatchDamage = 0.0f;
		opponents = new int[rounds];
		for (int i = 0; i < opponents.Length; i++) {
			int num;
			// Rerolls until it draws an unused fighter, so tournamentFighters needs at least
			// rounds (8) entries or this loop never ends.
			while (true) {
				num = Random.Range(0, tournamentFighters.Length);
				if (!tournamentFighters[num].used) {
					tournamentFighters[num].used = true;
					opponents[i] = num;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Place is rounds minus progress, so winning all 8 rounds gives place 0. The slot at the
	/// player's place holds -1 and the others hold opponent indices counting down from the last,
	/// e.g. place 1 gives {7, -1, 6, 5}. A place of 4 or more fills all four slots with 7, 6, 5, 4.
	/// </summary>
	public void DetermineResult() {
		playerPlace = rounds - gameHandler.tournamentProgress;
		switch(playerPlace) {
		case 0:
			winners[0] = -1;
			winners[1] = rounds - 1;
			winners[2] = rounds - 2;
			winners[3] = rounds - 3;
			break;
		case 1:
			winners[0] = rounds - 1;
			winners[1] = -1;
			winners[2] = rounds - 2;
			winners[3] = rounds - 3;
			break;
		case 2:
			winners[0] = rounds - 1;
			winners[1] = rounds - 2;
			winners[2] = -1;
			winners[3] = rounds - 3;
			break;
		case 3:
			winners[0] = rounds - 1;
			winners[1] = rounds - 2;
			winners[2] = rounds - 3;
			winners[3] = -1;
			break;
		default:
			winners[0] = rounds - 1;
			winners[1] = rounds - 2;
			winners[2] = rounds - 3;
			winners[3] = rounds - 4;
			break;
		}
	}
	
	public GameObject GetTournamentOpponent(int num) {
		return tournamentFighters[opponents[num]].prefab;
	}
}
