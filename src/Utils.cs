/*
 * Shared enums and string constants for game state, player roles, cards, hand ranks, notification
 * events, RPC method names and action labels. Several strings must match text elsewhere exactly.
 * ActionManager sends "PlayerHasChecked" and the other command RPCs by literal names equal to the
 * RPC constants here. Its "Check", "Fold" and "Call" labels equal the action constants that
 * ShowCommand switches on.
 */
using UnityEngine;

public class Utils
{

    //GameState
    public enum GameStateMachine
    {
        MAIN_MENU,
        WAITING_FOR_OTHER_PLAYERS,
        GAME_STARTED,
        CARD_DISTRIBUTION_IN_PROGRESS,
        ROUND_IN_PROGRESS,
        GAME_OVER,
    }

    /// <summary>
    /// TurnManager picks the opening seat by SMALL_BLIND or DEALER.
    /// </summary>
    public enum PlayerRole
    {
        NONE,
        DEALER,
        SMALL_BLIND,
        BIG_BLIND
    }

    //Card
    public enum SUIT
    {
        HEARTS,
        SPADES,
        DIAMONDS,
        CLUBS,
    }

    /// <summary>
    /// The declared order is not the order of play: PREFLOP is 3, after RIVER, so comparing the
    /// numeric values does not follow the game's sequence.
    /// </summary>
    public enum Phase
    {
        FLOP,
        TURN,
        RIVER,
        PREFLOP,
        END
    }

    public const int MAX_CHAIR = 9;


    /// <summary>
    /// Each rank carries its face value, with ace high at 14, so casting to int orders cards
    /// directly: a ten is 10 and a king is 13.
    /// </summary>
    public enum VALUE
    {
        TWO = 2,
        THREE = 3,
        FOUR = 4,
        FIVE = 5,
        SIX = 6,
        SEVEN = 7,
        EIGHT = 8,
        NINE = 9,
        TEN = 10,
        JACK = 11,
        QUEEN = 12,
        KING = 13,
        ACE = 14
    }

    public const string PHASE_CARD_FLOP = "Flop";
    public const string PHASE_CARD_TURN = "Turn";
    public const string PHASE_CARD_RIVER = "River";

    //Game Hand Types
    public const string POKER_HAND_ROYALFLUSH = "ROYAL_FLUSH";
    public const string POKER_HAND_STRAIGHTFLUSH = "STRAIGHT_FLUSH";
    public const string POKER_HAND_FOUROFAKIND = "FOUR_OF_A_KIND";
    public const string POKER_HAND_FULLHOUSE = "FULL_HOUSE";
    public const string POKER_HAND_FLUSH = "FLUSH";
    public const string POKER_HAND_STRAIGHT = "STRAIGHT";
    public const string POKER_HAND_THREEOFAKIND = "THREE_OF_A_KIND";
    public const string POKER_HAND_TWOPAIR = "TWO_PAIR";
    public const string POKER_HAND_ONEPAIR = "ONE_PAIR";
    public const string POKER_HAND_NOHAND = "NO_HAND";

    /// <summary>
    /// Higher values are stronger hands, so two hands compare by their integer value: a full house
    /// (7) beats a flush (6).
    /// </summary>
    public enum PokerHands
    {
        STRAIGHT_FLUSH = 9,
        FOUR_OF_A_KIND = 8,
        FULL_HOUSE = 7,
        FLUSH = 6,
        STRAIGHT = 5,
        THREE_OF_A_KIND = 4,
        TWO_PAIR = 3,
        ONE_PAIR = 1,
        NO_HAND = 0,
    }

    //ID Defintion Section;
    public const string POKER_PLAYER_SEQUENCE_ID = "SequenceID";
    public const string POKER_PLAYER_ACCOUNT_ID = "AccountID";


    //Event Notification Defintion
    public const string POKER_NOT_EVENT_GAMESTART = "game_start_evnt";
    public const string POKER_NOT_EVENT_SHUFFLECARD_RECEIVED = "shuffle_cards_received_event";
    public const string POKER_NOT_EVENT_PLAYER_INITIALIZED = "all_player_props_initialized_event";
    public const string POKER_NOT_EVENT_ALLPLAYERS_GOT_CARDS = "all_player_got_cards";
    public const string POKER_NOT_EVENT_PREFLOP_SET = "PREFLOP";
    public const string POKER_NOT_EVENT_FLOP_SET = "FLOP";
    public const string POKER_NOT_EVENT_TURN_SET = "TURN";
    public const string POKER_NOT_EVENT_RIVER_SET = "RIVER";
    public const string POKER_NOT_EVENT_RESETTABLE = "reset_table_event";


    //RPC Command Defineition
    public const string POKER_RPC_NOTIFY_SERVER = "NotifyStatusToServer";
    public const string POKER_RPC_CREATE_NEW_POT = "CreateANewPotForAllPlayer";
    public const string POKER_RPC_ADDMETOPLAYERLIST = "AddMeToPlayerList";
    public const string POKER_RPC_CHANGESTATE_TO_GAMESTARTED = "GameStarted";
    public const string POKER_RPC_SEND_SHUFFLECARDS_TO_OTHERS = "SendShuffledCardsToOther";
    public const string POKER_RPC_INIT_ALLPLAYER_PROPERTY = "InitPlayerComponent";
    public const string POKER_RPC_DISTRIBUTE_CARDS = "StartDistributingCards";
    public const string POKER_RPC_PLAYER_TURN_COMPLETE = "PlayerTurnCompleted";
    public const string POKER_RPC_SEND_STARTTURN_COMMAND = "SendStartTurnCommandToAll";
    public const string POKER_RPC_SET_CURRENT_TURN_NUMBER = "SetCurrentTurnNumberForAll";
    public const string POKER_RPC_SEND_SHOWDOWN_ALL = "SendShowDownCommandToAll";
    public const string POKER_RPC_SEND_CURRENT_PAHSE = "SendReceiveCurrentPhase";
    public const string POKER_RPC_CHECK_COMMAND = "PlayerHasChecked";
    public const string POKER_RPC_FOLD_COMMAND = "PlayerHasFolded";
    public const string POKER_RPC_CALL_COMMAND = "PlayerHasCalled";
    public const string POKER_RPC_RAISE_COMMAND = "PlayerHasRaised";
    public const string POKER_RPC_REQUEST_GAME_DATA = "RequestGameDataFromServer";
    public const string POKER_RPC_SEND_GAMEDATA_TO_NEWPLAYER = "SendGameDataToNewPlayer";
    public const string POKER_RPC_NEW_MASTER_CLIENT = "NewMasterClientAssigned";

    //Action Buttons Name
    public const string POKER_ACTION_CHECK = "Check";
    /// <summary>
    /// These labels are both the text that ShowCommand displays and its switch keys. Bet, Raise and
    /// All In show yellow, Check, Call and Fold show green, the blinds show white, and Dealer hides
    /// the background.
    /// </summary>
    public const string POKER_ACTION_BET = "Bet";
    public const string POKER_ACTION_RAISE = "Raise";
    public const string POKER_ACTION_ALLIN = "All In";
    public const string POKER_ACTION_CALL = "Call";
    public const string POKER_ACTION_FOLD = "Fold";
    public const string POKER_ACTION_SBLIND = "SBlind";
    public const string POKER_ACTION_BBLIND = "BBlind";
    public const string POKER_ACTION_DEALER = "Dealer";
    public const string POKER_ACTION_SHOWORHIDE = "ShowOrHide";




}
