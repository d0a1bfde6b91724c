/*
 * A plain holder for three tournament counts: coming soon, registration open and registered.
 */
using Newtonsoft.Json;
using UnityEngine;

public class TournamentCounters
{
    public int comingSoonCount;
    public int registerationOpenCount;
    public int registeredCount;
}
