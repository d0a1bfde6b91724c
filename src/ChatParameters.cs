/*
 * Serializable chat payload carrying the sender id, the text or emoji name, the table id and the
 * chat type kept as an int that GetChatType casts back.
 */
using System;


[Serializable]
public class ChatParameters
{
    [Serializable]
    public enum ChatType
    {
        Message,
        Emoji,

    }

    public string from;
    public string message;
    public string tableId;
    public int type;

    public ChatType GetChatType()
    {
        return (ChatType)(type);
    }

    public ChatParameters(string m_tableId, string m_message, ChatType m_chatType)
    {
        message = m_message;
        type = (int)m_chatType;
        // The sender is always the current player from PlayerDataManager, so player data must
        // exist before a message is built.
        from = PlayerDataManager.GetPlayerData().userId;
        tableId = m_tableId;
    }

    public ChatParameters()
    {
    }
}
