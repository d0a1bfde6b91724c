/*
 * Holds tournament message texts and one wait timer. Each is a read/write property whose getter
 * returns a built-in default when nothing usable has been stored. Every backing field starts at
 * its type default (null or 0), so a new instance already returns all default messages and a timer
 * of 30. Assigning a value stores it, and later reads return it. Assigning null, or 0 for the
 * timer, brings the default back. No property reads another, so the fields can be filled in any
 * order or only in part.
 */
using System;

/// <summary>
/// Defaults live in the getters rather than in the fields, so serializers that honor this attribute
/// can store the fields without extra handling.
/// </summary>
[Serializable]
public class TournamentMasterData
{
    /// <summary>
    /// Null in any string field means "not set", and only null triggers the fallback. An empty
    /// string assigned to a property is returned as an empty message, not replaced by the default.
    /// </summary>
    private string _joinTournament;
    private string _waitList;
    private string _joinedWaitList;
    private string _unsufficientFundMessage;
    private string _withdrawTournament;
    private string _the_tournament_has_already_started;
    private string _please_wait_for_all_players_to_declare;
    private string _you_have_qualified_for_the_next;
    private string _not_qualified_for_next_round;
    private string _please_wait_for_other_to_join;
    private string _won_message;
    private string _runner_up;
    private string _tournamentInitiatingMessage;
    private string _tournamentCancelMessage;
    /// <summary>
    /// Zero is this field's "not set" marker and matches the int default, so tournamentWaitTimer
    /// can never read as 0.
    /// </summary>
    private int _tournamentWaitTimer;
    private string _tournamentComSoonListMsg;
    private string _tournamentRegOpenListMsg;
    private string _tournamentRegisteredListMsg;
    /// <summary>
    /// Example: after joinTournament = null the getter returns the default question. After
    /// joinTournament = "" it returns the empty string unchanged.
    /// </summary>
    public string joinTournament
    {
        set { _joinTournament = value; }
        get
        {
            if (_joinTournament == null)
            {
                return "How would you like to join this Tournament?";
            }

            return _joinTournament;
        }
    }

    public string waitList
    {
        set { _waitList = value; }
        get
        {
            if (_waitList == null)
            {
                return "You are in WaitList. Do you want to join?";
            }

            return _waitList;
        }
    }

    public string joinedWaitList
    {
        set { _joinedWaitList = value; }
        get
        {
            if (_joinedWaitList == null)
            {
                return "You have joined the WaitList.";
            }

            return _joinedWaitList;
        }
    }

    public string unsufficientFundMessage
    {
        set { _unsufficientFundMessage = value; }
        get
        {
            if (_unsufficientFundMessage == null)
            {
                return "Insufficient Fund";
            }

            return _unsufficientFundMessage;
        }
    }

    public string withdrawTournament
    {
        set { _withdrawTournament = value; }
        get
        {
            if (_withdrawTournament == null)
            {
                return "Are you sure you want to Withdraw this Tournament?";
            }

            return _withdrawTournament;
        }
    }

    public string the_tournament_has_already_started
    {
        set { _the_tournament_has_already_started = value; }
        get
        {
            if (_the_tournament_has_already_started == null)
            {
                // The embedded newline puts the explanation and the closing confirmation question
                // on separate lines wherever line breaks are rendered.
                return "The tournament has already started. If you leave now you will be automatically dropped in the remaining games. You will able to join the table by clicking on Take Seat Button.\nAre you sure you want to leave the table?";
            }

            return _the_tournament_has_already_started;
        }
    }

    public string please_wait_for_all_players_to_declare
    {
        set { _please_wait_for_all_players_to_declare = value; }
        get
        {
            if (_please_wait_for_all_players_to_declare == null)
            {
                return "Please wait for all the players to declare.";
            }

            return _please_wait_for_all_players_to_declare;
        }
    }

    public string you_have_qualified_for_the_next
    {
        get
        {
            if (_you_have_qualified_for_the_next == null)
            {
                return "You have qualified for the next round";
            }

            return _you_have_qualified_for_the_next;
        }
        set { _you_have_qualified_for_the_next = value; }
    }

    public string not_qualified_for_next_round
    {
        get
        {
            if (_not_qualified_for_next_round == null)
            {
                return "You have not qualified for the next round";
            }

            return _not_qualified_for_next_round;
        }
        set { _not_qualified_for_next_round = value; }
    }

    public string please_wait_for_other_to_join
    {
        get
        {
            if (_please_wait_for_other_to_join == null)
            {
                // The default ends with "= " followed by a space, so a value concatenated after
                // it, such as an estimated time, reads straight on. A replacement text set here
                // needs a similar ending if it is joined the same way.
                return "Please wait for other to join you on this table.\n Estimated time for next round to start = ";
            }

            return _please_wait_for_other_to_join;
        }
        set { _please_wait_for_other_to_join = value; }
    }

    public string won_message
    {
        get
        {
            if (_won_message == null)
            {
                return "Congratulations, You have Won.";
            }

            return _won_message;
        }
        set { _won_message = value; }
    }

    public string runner_up
    {
        get
        {
            if (_runner_up == null)
            {
                // Unlike the default of please_wait_for_other_to_join, this default has no
                // trailing space or separator. Anything appended to it, such as a rank number,
                // must supply its own spacing.
                return "You have finished with Rank";
            }

            return _runner_up;
        }
        set { _runner_up = value; }
    }

    public string tournamentInitiatingMessage
    {
        get
        {
            if (_tournamentInitiatingMessage == null)
            {
                return "Tournament is about to start. Please take seat again.";
            }

            return _tournamentInitiatingMessage;
        }
        set { _tournamentInitiatingMessage = value; }
    }

    public string tournamentCancelMessage
    {
        get
        {
            if (_tournamentCancelMessage == null)
            {
                return "Tournament is cancelled. Please join another tournament.";
            }

            return _tournamentCancelMessage;
        }
        set { _tournamentCancelMessage = value; }
    }

    public int tournamentWaitTimer
    {
        get
        {
            // Example: a stored 45 reads as 45, and a stored 0 reads as 30. Negative values are
            // not checked and are returned as stored.
            if (_tournamentWaitTimer == 0)
            {
                return 30;
            }

            return _tournamentWaitTimer;
        }
        set { _tournamentWaitTimer = value; }
    }

    public string tournamentComSoonListMsg
    {
        get
        {
            // The three list messages share the same default text but have separate fields.
            // Overriding one list's empty-state message leaves the other two at "No tournament
            // found!".
            if (_tournamentComSoonListMsg == null)
            {
                return "No tournament found!";
            }

            return _tournamentComSoonListMsg;
        }
        set { _tournamentComSoonListMsg = value; }
    }

    public string tournamentRegOpenListMsg
    {
        get
        {
            // Independent of tournamentComSoonListMsg and tournamentRegisteredListMsg. Setting
            // this one to null restores only its own default.
            if (_tournamentRegOpenListMsg == null)
            {
                return "No tournament found!";
            }

            return _tournamentRegOpenListMsg;
        }
        set { _tournamentRegOpenListMsg = value; }
    }

    public string tournamentRegisteredListMsg
    {
        get
        {
            // Same null fallback as the other two list messages. An empty string stored here is
            // shown as blank text rather than the default.
            if (_tournamentRegisteredListMsg == null)
            {
                return "No tournament found!";
            }

            return _tournamentRegisteredListMsg;
        }
        set { _tournamentRegisteredListMsg = value; }
    }
}
