using System;

/// <summary>
/// One card of a hand in SocketMessages' JSON, keyed like the table's card object.
/// </summary>
[Serializable]
public class CardNode : ServerCardObject
{
}
