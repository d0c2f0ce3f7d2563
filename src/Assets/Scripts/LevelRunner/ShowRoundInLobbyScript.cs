/*
 * On start, spawns the round prefab indexed by current tournament progress.
 */
using UnityEngine;

public class ShowRoundInLobbyScript : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		Instantiate(TournamentHandlerScript.Instance.roundPrefabs[GameHandler.Instance.tournamentProgress]);
	}
}
