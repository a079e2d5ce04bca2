using UnityEngine;

/// <summary>
/// The local player's state at the table.
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    public static PlayerInfo instance;

    public PlayerClass thisPlayer;
    public bool isLeader;
    public bool isAutomaticCallDone;
    public bool isAutomaticTurnDone;
    public bool isPlayerTurnDone;
    public int tournamentPayOutChips;

    private bool isMyTurn;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The start of the local player's turn opens it again. A blind posted in an earlier turn of
    /// this hand frees a blind seat to act.
    /// </summary>
    public bool IsMyTurn
    {
        get { return isMyTurn; }
        set
        {
            isMyTurn = value;
            if (value)
            {
                isPlayerTurnDone = false;
                ActionManager actionManager = thisPlayer.GetComponent<ActionManager>();
                if (actionManager.hasBetSmallBlind || actionManager.hasRaisedBigBlind)
                {
                    isAutomaticTurnDone = true;
                }
            }
        }
    }
}
