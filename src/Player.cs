using System;

/// <summary>
/// A ranked player in SocketMessages' result messages; no member is read.
/// </summary>
[Serializable]
public class Player
{
}
