/*
 * Holds the UI references for one leaderboard row and has no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardContent : MonoBehaviour {

	public Image profilePicture;

	public Text txtXP;

	public Text txtRank;

	public Text txtUserName;

	public Text txtGamesWon;

	public Text txtGamesLost;
}
