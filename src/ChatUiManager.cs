/*
 * Drives the in-game chat panel. Start wires each preset message button and emoji button to send
 * its own text or sprite. A send spawns the item on the chat layer at the local player's UI and
 * scales it up from zero while it rises 10% of the screen height. It is destroyed after the
 * animation plus a hold, its ChatParameters are posted as JSON to the socket server for the
 * current table, and then the chat screen closes. The back and close buttons only close the
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class ChatUiManager : MonoBehaviour
{
    public const float    ANIMATION_DURATION = 0.5f;
    public const float    DURATION_TO_STAY_ON_SCREEN_AFTER_ANIMATION = 1f;

    [SerializeField]
    private Transform     messageParent;
    [SerializeField]
    private Transform     emojiParent;

    /// <summary>
    /// Read once in Start from the ParametersHolder on this object; every send and close goes
    /// through it.
    /// </summary>
    private GameInstance  _gameInstances;

    private void Start()
    {
        _gameInstances = GetComponent<ParametersHolder>().GetParameters()._gameInstances;
        for(int i=0;i<messageParent.childCount;i++)
        {
            // Read into a local inside the loop so each listener captures its own text instead of
            // the shared counter i.
            string message = messageParent.GetChild(i).Find("Text").GetComponent<Text>().text;
            messageParent.GetChild(i).gameObject.GetComponent<Button>().onClick.AddListener(() => { OnClickOnSendMessage(message);});
        }

        for(int i=0;i<emojiParent.childCount;i++)
        {
            // Captured per button the same way; the emoji travels to the server by this sprite's
            // name.
            Sprite sprite = emojiParent.GetChild(i).GetComponent<Image>().sprite;
            emojiParent.GetChild(i).gameObject.GetComponent<Button>().onClick.AddListener(() => { OnClickOnSendEmoji(sprite); });
        }
    }

    private void OnClickOnSendEmoji(Sprite sprite)
    {
        GameObject emojiObject = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.EmojiPrefab, _gameInstances.InGame.inGameUiManager.GetAllGameLayers().emojiAndMessageLayer);
        emojiObject.GetComponent<Image>().sprite = sprite;

        Vector3 positionToAppear = _gameInstances.InGame.inGameManager.MyPlayer.GetUiManager().transform.position;

        emojiObject.transform.localScale = Vector3.zero;
        emojiObject.transform.position = positionToAppear;

        emojiObject.transform.DOMove(positionToAppear + new Vector3(0, Screen.height * 0.10f, 0), ANIMATION_DURATION);
        emojiObject.transform.DOScale(1, ANIMATION_DURATION);

        // Removed 0.5 + 1 = 1.5 s after spawning.
        Destroy(emojiObject, DURATION_TO_STAY_ON_SCREEN_AFTER_ANIMATION + ANIMATION_DURATION);


        _gameInstances.InGame.socketController.SendToSocketServer(GameConstants.Socket.GetRequestEvent(RequestEvents.SEND_MESSAGE), UtilityScript.ConvertToJson(new ChatParameters(_gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId(), sprite.name, ChatParameters.ChatType.Emoji)));
        CloseScreen();
    }

    private void OnClickOnSendMessage(string message)
    {
        GameObject messageObject = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.ChatMessage, _gameInstances.InGame.inGameUiManager.GetAllGameLayers().emojiAndMessageLayer);
        messageObject.transform.Find("Text").GetComponent<Text>().text = message;

        Vector3 positionToAppear = _gameInstances.InGame.inGameManager.MyPlayer.GetUiManager().transform.position;

        messageObject.transform.position = positionToAppear;
        messageObject.transform.localScale = Vector3.zero;

        messageObject.transform.DOMove(positionToAppear + new Vector3(0,Screen.height * 0.10f, 0), ANIMATION_DURATION);
        messageObject.transform.DOScale(1, ANIMATION_DURATION);

        Destroy(messageObject, DURATION_TO_STAY_ON_SCREEN_AFTER_ANIMATION + ANIMATION_DURATION);


        _gameInstances.InGame.socketController.SendToSocketServer(GameConstants.Socket.GetRequestEvent(RequestEvents.SEND_MESSAGE), UtilityScript.ConvertToJson(new ChatParameters(_gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId(),message, ChatParameters.ChatType.Message)));
        CloseScreen();
    }

    public void OnClickOnBackButton()
    {
        OnClickOnClose();
    }

    public void OnClickOnClose()
    {
        CloseScreen();
    }


    /// <summary>
    /// Asks the UI manager to destroy the Chat screen, which removes this panel.
    /// </summary>
    private void CloseScreen()
    {
        _gameInstances.InGame.inGameUiManager.DestroyScreen(GameConstants.ScreenName.InGame.Chat);
    }
}
