/*
 * A tournament record in which every value lives in a private nullable member and is read through
 * a public property that turns null into 0 or an empty string. The one exception is ribbonUrl,
 * which passes null through; Tournament.SetUI relies on that to hide the banner. Dates stay as
 * strings, and Tournament converts them from UTC to local time. Because the backing members are
 * private, Json.NET by default reads and writes only the public properties.
 */
using Newtonsoft.Json;


public class TournamentData
{
    string _registerationId;
    /// <summary>
    /// Private auto-properties act as backing stores. Nullable types let a missing value be told
    /// apart from an explicit zero until a public getter reads it.
    /// </summary>
    int? _tournamentId { set; get; }
    string _name { set; get; }
    int? _totalSpots { set; get; }
    int? _joinedSpots { set; get; }
    double? _entryFee { set; get; }
    double? _originalEntryFee { set; get; }
    double? _totalPrizeMoney { set; get; }
    double? _freeEntry { set; get; }
    int? _sortOrder { set; get; }
    string _tournamentStartDate { set; get; }
    string _registerationStartDate { set; get; }
    string _registerationCloseDate { set; get; }
    string _ribbonUrl { set; get; }

    #region ENCAPSULATED PARAMETERS

    public string registerationId
    {
        get { return _registerationId == null ? "" : _registerationId; }
        set { _registerationId = value; }
    }

    public int tournamentId
    {
        // A missing id reads as 0, so 0 cannot be told apart from an id that was never set.
        get { return (_tournamentId == null) ? 0 : (int)_tournamentId; }
        set { _tournamentId = value; }
    }

    public string name
    {
        get { return _name == null ? "" : _name; }
        set { _name = value; }
    }

    public int totalSpots
    {
        // Tournament divides joinedSpots by this value, so an unset value reads as 0 seats.
        get { return (_totalSpots == null) ? 0 : (int)_totalSpots; }
        set { _totalSpots = value; }
    }

    public int joinedSpots
    {
        get { return (_joinedSpots == null) ? 0 : (int)_joinedSpots; }
        set { _joinedSpots = value; }
    }

    public double totalPrizeMoney
    {
        get { return (_totalPrizeMoney == null) ? 0 : (double)_totalPrizeMoney; }
        set { _totalPrizeMoney = value; }
    }

    public int sortOrder
    {
        get { return (_sortOrder == null) ? 0 : (int)_sortOrder; }
        set { _sortOrder = value; }
    }

    public double freeEntry
    {
        get { return (_freeEntry == null) ? 0 : (double)_freeEntry; }
        set { _freeEntry = value; }
    }

    public double entryFee
    {
        get { return (_entryFee == null) ? 0 : (double)_entryFee; }
        set { _entryFee = value; }
    }



    public double originalEntryFee
    {
        get { return (_originalEntryFee == null) ? 0 : (double)_originalEntryFee; }
        set { _originalEntryFee = value; }
    }



    public string registerationStartDate
    {
        get { return _registerationStartDate == null ? "" : _registerationStartDate; }
        set { _registerationStartDate = value; }
    }

    public string registerationCloseDate
    {
        get { return _registerationCloseDate == null ? "" : _registerationCloseDate; }
        set { _registerationCloseDate = value; }
    }

    public string tournamentStartDate
    {
        // An unset date reads as an empty string rather than null before it reaches the UTC
        // conversion.
        get { return _tournamentStartDate == null ? "" : _tournamentStartDate; }
        set { _tournamentStartDate = value; }
    }

    public string ribbonUrl
    {
        // Unlike the other strings, null is passed through unchanged.
        get { return _ribbonUrl; }
        set { _ribbonUrl = value; }
    }
    #endregion  // End of ENCAPSULATED PARAMETERS
}
