using System;

/// <summary>
/// One row of a tournament round's standings: the position and the prize shown for it. The field
/// names follow the server's spelling.
/// </summary>
[Serializable]
public class PositionData
{
    public int postion;
    public string prize;
}
