/*
 * Holds a popup message string and a tournament-origin flag as plain public fields.
 */
using UnityEngine;

public class TournamentParameters
{
    public string popUpMessage;
    public bool isComingFromTournament;
}
