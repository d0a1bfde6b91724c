/*
 * Drives one card slot on the game table, and how it behaves depends on tableCardType. The
 * Discards slot keeps one earlier card in _oldCardData so that Pick can reveal it. The Discards
 * and Finish slots swap the card background for emptyObject when they hold no card.
 * OnClickThroughButton lets the local player pick only during a PickCard turn with time left, and
 * only while the glow is active. Otherwise it shows the JokerPick notice and hides it five seconds
 * later. ToggleGlow therefore decides whether the slot can be picked.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableCards : Card
{
    [SerializeField]
    private GameInstance _gameInstances = default;

    public TableCardType tableCardType;
    public GameObject emptyObject;
    public GameObject imageParent;
    [SerializeField]
    private GameObject glowEffect;
    [SerializeField]
    private GameObject discardHistoryButton;
    [SerializeField]
    private Card highLighEffect;
    [SerializeField]
    private GameObject JokerPick;

    /// <summary>
    /// Captured once in Awake from world position, local scale and rotation; the Get methods return
    /// these, not the current transform.
    /// </summary>
    private Vector3 _initialPos, _initialScale;
    private Quaternion _initialRotation;
    /// <summary>
    /// Card lying beneath the top discard; Pick puts it back on the slot and clears it, so only one
    /// level of history is kept.
    /// </summary>
    private CardData _oldCardData = null;
    /// <summary>
    /// Glow scale as authored, kept so ToggleGlowEffectScale can restore it after shrinking it to
    /// zero.
    /// </summary>
    private Vector3 _glowEffectScale;
    private bool _isShowingEmptyCard = false;

    private void Awake()
    {
        this._initialPos = transform.position;
        this._initialScale = transform.localScale;
        this._initialRotation = transform.rotation;

        if (glowEffect != null)
        {
            _glowEffectScale = glowEffect.transform.localScale;
        }

        SetRectTransform(GetComponent<RectTransform>());
        if (JokerPick != null)
        {
            JokerPick?.SetActive(false);
        }
        // Passing false skips the Discards branch, so the glow simply starts off.
        ToggleGlow(false);
    }

    /// <summary>
    /// Hides the glow by scaling it to zero instead of deactivating it, so activeInHierarchy, which
    /// gates picking, stays as it was.
    /// </summary>
    public void ToggleGlowEffectScale(bool isShow)
    {
        if (glowEffect != null)
        {
            if (isShow)
            {
                glowEffect.transform.localScale = _glowEffectScale;
            }
            else
            {
                glowEffect.transform.localScale = Vector3.zero;
            }
        }
    }

    public void ToggleGlow(bool isShow, int totalTurnCount = -1, CardData dropCardData = null)
    {
        if (glowEffect != null)
        {
            // On Discards the glow depends on the card, which defaults to this slot's card; with
            // no card the glow stays off, and a wild joker glows only when totalTurnCount is 0, so
            // ToggleGlow(true, 3, joker) and the default -1 both leave it dark.
            if (tableCardType == TableCardType.Discards && isShow)
            {
                if (dropCardData == null)
                {
                    dropCardData = GetCardData();
                }
                if (dropCardData != null)
                {
                    if (!UtilityScript.IsJokerCard(dropCardData, this._gameInstances.InGame.inGameManager.GetWildJoker().rank))
                    {
                        glowEffect.SetActive(isShow);
                    }
                    else
                    {
                        glowEffect.SetActive(totalTurnCount == 0);
                    }
                }
                else
                {
                    glowEffect.SetActive(false);
                }

            }
            else
            {
                glowEffect.SetActive(isShow);
            }
        }
    }
    /// <summary>
    /// Activates the highlight copy and, when shown, fills it with card and fades its text alpha to
    /// 0.39.
    /// </summary>
    public void ToggleHighLightEffect(bool isShow, CardData card = null)
    {
        if (highLighEffect != null)
        {
            highLighEffect.gameObject.SetActive(isShow);
            if (isShow)
            {
                highLighEffect.SetCardData(card, true, false);
                highLighEffect.GetChildCardData().text.color = UtilityScript.ChangeAlpha(highLighEffect.GetChildCardData().text.color, 0.39f);
            }
        }
    }
    public override void UpdateWildJoker(Rank wildJokerRank, bool isGameInitialized)
    {
        UpdateWildJokerRank(wildJokerRank);
        // Joker visuals refresh only once the game is initialized and the child has both a joker
        // icon and a background; the highlight copy is updated either way.
        if (isGameInitialized && GetChildCardData() != null && GetChildCardData().jokerIcon != null && GetChildCardData().bg != null)
        {
            ShowJokerCards(CardProperties.GetCardProperties);
        }
        if (highLighEffect != null)
        {
            highLighEffect.UpdateWildJoker(wildJokerRank, isGameInitialized);
        }
    }

    public void OnClickThroughButton()
    {
        SoundController.PlaySound(SoundType.Click);
        if (_gameInstances.InGame.inGameManager.GetCurrentPlayer() != null &&
           _gameInstances.InGame.inGameManager.GetCurrentPlayer().IsMe() &&
            _gameInstances.InGame.inGameManager.GetCurrentPlayer().GetPlayerAction() == PlayerAction.PickCard &&
            _gameInstances.InGame.inGameManager.GetCurrentPlayer().IsTimeAvailableToPlayTurn())
        {
            // A dark glow blocks the pick and shows the notice instead; the hide is scheduled
            // through Invoke by method name, so renaming HideJokerPickText stops it from running.
            if (glowEffect != null && glowEffect.activeInHierarchy)
            {
                _gameInstances.InGame.inGameManager.GetCurrentPlayer().PickCard(Pick(), transform, tableCardType);
            }
            else {
                if (JokerPick != null)
                {
                    JokerPick?.SetActive(true);
                }
                Invoke("HideJokerPickText", 5f);
            }
        }
    }
    public void HideJokerPickText (){
        if (JokerPick != null)
        {
            JokerPick?.SetActive(false);
        }
    }

    public void SetOldCardData(CardData cardData)
    {
        _oldCardData = cardData;
    }
    public CardData GetOldCard()
    {
        return _oldCardData;
    }
    public void SetCard(CardData cardData)
    {
        // Only the Deck slot gets false for the second SetCardData argument; every other type
        // gets true.
        this.SetCardData(cardData, (this.tableCardType != TableCardType.Deck), false);

        // Only Discards and Finish show the empty placeholder; other slot types keep whatever
        // SetCardData displays for null.
        if (tableCardType == TableCardType.Discards || tableCardType == TableCardType.Finish)
        {
            if (cardData == null)
            {
                ShowEmptyCard();
            }
            else
            {
                HideEmptyCard();
            }
        }
    }
    /// <summary>
    /// Returns a clone of the current card, or null when the slot is empty. On Discards it reveals
    /// _oldCardData and clears it, so a second Pick returns that revealed card and leaves the slot
    /// empty.
    /// </summary>
    public CardData Pick()
    {
        CardData card = GetCardData();
        if (tableCardType == TableCardType.Discards)
        {
            SetCardData(_oldCardData, true, false);
            if (_oldCardData == null)
            {
                ShowEmptyCard();
            }
            else
            {
                HideEmptyCard();
            }
            _oldCardData = null;
        }
        return card == null ? card : card.Clone();
    }

    public void ToggleCard(bool isShow)
    {
        imageParent.SetActive(isShow);
    }

    /// <summary>
    /// Shows the card with the joker icon forced on and both suit icons hidden.
    /// </summary>
    public void SetWildJokerCard(CardData cardData)
    {
        this.SetCardData(cardData, true, false);

        CardChildData childCardData = GetChildCardData();
        if (childCardData != null)
        {

            childCardData.jokerIcon.SetActive(true);
            childCardData.icon.gameObject.SetActive(false);
            childCardData.bigIcon.gameObject.SetActive(false);
        }
    }

    public Vector3 GetInitialPos()
    {
        return _initialPos;
    }

    public Vector3 GetInitialScale()
    {
        return _initialScale;
    }

    public Quaternion GetInitialRotation()
    {
        return _initialRotation;
    }

    /// <summary>
    /// These two swap the background and emptyObject as a pair and do nothing when either one is
    /// missing.
    /// </summary>
    public void ShowEmptyCard()
    {
        if (GetChildCardData().bg != null && this.emptyObject != null)
        {
            GetChildCardData().bg.gameObject.SetActive(false);
            this.emptyObject.SetActive(true);
        }
    }

    public void HideEmptyCard()
    {
        if (GetChildCardData().bg != null && this.emptyObject != null)
        {
            GetChildCardData().bg.gameObject.SetActive(true);
            this.emptyObject.SetActive(false);
        }
    }
    public void ToggleDiscardHistory(bool isShow)
    {
        if (this.discardHistoryButton != null)
        {
            this.discardHistoryButton.SetActive(isShow);
        }
    }
    public void OnClickOnDiscardHistory()
    {
        // Opens the discard history screen without passing any data.
        _gameInstances.InGame.inGameUiManager.LoadScreen(GameConstants.ScreenName.InGame.OpenDeckHistory, null);
    }
}
