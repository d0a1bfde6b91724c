using System;

/// <summary>
/// A player's prize in SocketMessages' AllPlayersPrizes; no member is read.
/// </summary>
[Serializable]
public class PlayerPrize
{
}
