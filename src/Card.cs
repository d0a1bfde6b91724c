/*
 * A single card view in a player's hand: it stores the card's data, its owning player and the
 * current wild joker rank, and draws its face or back from CardProperties. It animates itself with
 * DOTween; move, rotate and scale tweens are tagged with a letter plus the instance ID, so
 * starting a new one first completes and kills the previous one of that kind. Selection lifts the
 * background image 70 units. Clicks, drag start, drag and drag end are forwarded to the owning
 * PlayerScript and used to highlight the table's discard and show areas. Init must supply a player
 * before selection or dragging, since those paths call it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Card : CardDragController
{
    /// <summary>
    /// Inspector-assigned child images and text that every sprite and selection method writes to.
    /// </summary>
    [SerializeField]    private CardChildData _childObjects;
    [SerializeField]    private CardData _cardData;
    /// <summary>
    /// Owning player; set by Init and called without a null check by the selection and drag
    /// callbacks.
    /// </summary>
    private PlayerScript _player;
    private bool _isSelected;
    [SerializeField]
    private int _groupID = 0;

    [SerializeField]    private Rank _wildJokerRank;
    /// <summary>
    /// Discard and show areas taken from the player's game in Init; stays null when Init gets no
    /// player.
    /// </summary>
    private Table_Cards _tableCards;
    private RectTransform _rectTransform;
    private bool _isDragging;
    /// <summary>
    /// Destination of the running Move tween, returned by GetTargetPos while that tween is active.
    /// </summary>
    Vector3 moveTargetPos;
    /// <summary>
    /// Position captured when a drag starts and passed to the player when the drag ends.
    /// </summary>
    private Vector3 _initialPosBeforeStartingDrag;

    #region Card Methods

    //called by unity when script is initialized
    private void Awake()
    {
        SetRectTransform(GetComponent<RectTransform>());
    }

    public void SetRectTransform(RectTransform rectToAssign)
    {
        _rectTransform = rectToAssign;
    }

    /// <summary>
    /// Fetches the component lazily if it is still null, which covers calls made before Awake has
    /// run.
    /// </summary>
    public RectTransform GetRectTransform()
    {
        if (_rectTransform == null)
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        return _rectTransform;
    }

    /// <summary>
    /// Stores the data, player and wild joker rank; without a player the table areas stay unset.
    /// Sprites are drawn only when isLoadSprites is true.
    /// </summary>
    public void Init(CardData cardData, PlayerScript player, Rank wildJoker, bool isLoadSprites = false)
    {
        _cardData = cardData;
        _player = player;
        _wildJokerRank = wildJoker;

        if (player != null)
        {
            _tableCards = player.GetGameInstance().InGame.inGameUiManager.GetTableCards();
        }
        
        if (isLoadSprites)
        {
            LoadCardSprites(CardProperties.GetCardProperties);
        }
    }

    public void UpdateWildJokerRank(Rank wildJokerRank)
    {
        _wildJokerRank = wildJokerRank;
    }


    /// <summary>
    /// Always records the new rank, but recolours the card only once the game is initialised and
    /// the joker icon and background are assigned; otherwise the colour changes on the next sprite
    /// load.
    /// </summary>
    public virtual void UpdateWildJoker(Rank wildJokerRank,bool isGameInitialized)
    {
        _wildJokerRank = wildJokerRank;
        if (isGameInitialized)
        {
            if (_childObjects != null && _childObjects.jokerIcon != null && _childObjects.bg != null)
            {
                ShowJokerCards(CardProperties.GetCardProperties);
            }
        }
    }

    /// <summary>
    /// Null data is still stored but skips drawing, leaving the previous face on screen.
    /// </summary>
    public void SetCardData(CardData cardData, bool isLoadSprites, bool isHideJoker = false)
    {
        _cardData = cardData;

        if (cardData != null && isLoadSprites)
        {
            LoadCardSprites(CardProperties.GetCardProperties, isHideJoker);
        }
    }

    public CardChildData GetChildCardData()
    {
        return _childObjects;
    }

    public CardData GetCardData()
    {
        return _cardData;
    }

    /// <summary>
    /// Reports where the card will rest rather than where it is now: the pending Move destination
    /// while a move tween runs, the pre-drag position while dragging, otherwise the current
    /// position. A card halfway through a move to (100, 0, 0) therefore already returns (100, 0,
    /// 0).
    /// </summary>
    public Vector3 GetTargetPos()
    {
        if (DOTween.IsTweening("M" + GetInstanceID()))
        {
            return moveTargetPos;
        }

        if (IsDragging())
        {
            return _initialPosBeforeStartingDrag;
        }

        return transform.position;
    }

    #endregion

    #region Animation

    /// <summary>
    /// Moves card at certain location
    /// </summary>
    /// <param name="targetPos">target position</param>
    public void Move(Vector3 targetPos,float duration = 0.3f, Action callBack = null)
    {
        // Killing with complete set to true snaps any running move to its end before the new tween
        // starts; OutBack overshoots slightly before settling.
        moveTargetPos = targetPos;
        DOTween.Kill("M" + GetInstanceID(), true);
        transform.DOMove(targetPos, duration).SetEase(Ease.OutBack).SetId("M" + GetInstanceID()).OnComplete(() =>
        {
            callBack?.Invoke();
        });
    }

    /// <summary>
    /// Rotates card at certain rotation with ease
    /// </summary>
    /// <param name="targetRotation">target rotation</param>
    public void Rotate(Vector3 targetRotation,bool isApplyEase,float duration = 0.3f)
    {
        // LocalAxisAdd treats the vector as an offset added to the current local rotation, so
        // passing (0, 0, 10) twice turns the card 20 degrees in total. Any earlier rotate tween is
        // completed first.
        DOTween.Kill("R" + GetInstanceID(), true);
        if (isApplyEase)
        {
            transform.DORotate(targetRotation, duration, RotateMode.LocalAxisAdd).SetEase(Ease.OutBack).SetId("R" + GetInstanceID()).SetEase(Ease.OutBack);
        }
        else
        {
            transform.DORotate(targetRotation, duration, RotateMode.LocalAxisAdd).SetId("R" + GetInstanceID());
        }

    }

    /// <summary>
    /// Rotates card at certain rotation with ease
    /// </summary>
    /// <param name="targetRotation">target rotation</param>
    public void Rotate(Quaternion targetRotation, bool isApplyEase, float duration = 0.3f)
    {
        // Unlike the vector overload, this one tweens to the given rotation itself rather than
        // adding to the current one.
        DOTween.Kill("R" + GetInstanceID(), true);
        if (isApplyEase)
        {
            transform.DORotateQuaternion(targetRotation, duration).SetEase(Ease.OutBack).SetId("R" + GetInstanceID()).SetEase(Ease.OutBack);
        }
        else
        {
            transform.DORotateQuaternion(targetRotation, duration).SetId("R" + GetInstanceID());
        }

    }

    /// <summary>
    /// Scales card to certain scale
    /// </summary>
    /// <param name="targetScale">target scale</param>
    public void Scale(Vector3 targetScale, float duration = 0.3f)
    {
        // Completes any running scale tween before starting the new one, under its own id so move
        // and rotate tweens are untouched.
        DOTween.Kill("S" + GetInstanceID(), true);
        transform.DOScale(targetScale, duration).SetEase(Ease.OutBack).SetId("S" + GetInstanceID());
    }

    /// <summary>
    /// Get card group ID for identifying card group 
    /// </summary>
    /// <returns></returns>
    public int GetGroupId()
    {
        return _groupID;
    }

    public void SetGroupId(int groupId)
    {
        _groupID = groupId;
    }

    public override void OnClickOnCard()
    {
        // Clicks are ignored while any tween targeting the card's transform (move, rotate or
        // scale) is running; the background lift tween targets another transform and does not
        // block.
        if (!DOTween.IsTweening(transform))
        {
            ToggleCardSelection(!_isSelected);
        }
        else
        {
            Debug.LogError("Card animation is runniing");
        }
    }

    public bool IsSelected()
    {
        return _isSelected;
    }

    public bool IsDragging()
    {
        return _isDragging;
    }

    /// <summary>
    /// Select and deselect card
    /// </summary>
    /// <param name="isShow">true if select card, false if deselect card</param>
    public void ToggleCardSelection(bool isShow)
    {
        _isSelected = isShow;

        // Completes any running lift tween so repeated clicks start from a settled position. The
        // lift is absolute: selected puts the background at local (0, 70, 0), deselected at (0, 0,
        // 0).
        DOTween.Kill(_childObjects.bg.transform, true);
        if (_isSelected)
        {
            Vector3 targetPos = Vector3.zero;
            targetPos.y += 70f;
            _childObjects.bg.transform.DOLocalMove(targetPos, 0.3f).SetEase(Ease.OutBack);
        }
        else
        {
            Vector3 targetPos = Vector3.zero;
            _childObjects.bg.transform.DOLocalMove(targetPos, 0.3f).SetEase(Ease.OutBack);
        }

       
        // The player is told after the flag changes, so it sees the new selection state.
        _player.CheckSelectedCards();
    }

    #endregion

    #region Card Drag

    public override void OnDragStarted()
    {
        _isDragging = true;
        // Captured before notifying the player, so GetTargetPos already returns this position
        // during the player's callback.
        _initialPosBeforeStartingDrag = transform.position;
        _player.OnCardDraggingStarted(this);
    }

    public override void OnDraggingEnded()
    {
        // The player is told first, while IsDragging is still true and with the captured start
        // position; only then are the highlights cleared and the flag reset.
        _player.OnCardDraggingEnded(this, _initialPosBeforeStartingDrag);
        if (_tableCards != null)
        {
            _tableCards.discards.ToggleHighLightEffect(false, null);
            _tableCards.show.ToggleHighLightEffect(false, null);
        }
        

        _isDragging = false;
    }

    #endregion

    #region SPRITES

    //Shows joker icon when this card is the wild joker
    public void ShowJokerCards(CardProperties cardProperties)
    {
        // Only toggles the joker icon and background tint; the face sprites are left as they are.
        if (UtilityScript.IsWildJoker(_cardData, _wildJokerRank))
        {
            _childObjects.jokerIcon.gameObject.SetActive(true);
            _childObjects.bg.color = cardProperties.cardColor.wildJokerColor;
        }
        else
        {
            _childObjects.jokerIcon.gameObject.SetActive(false);
            _childObjects.bg.color = cardProperties.cardColor.normalCardColor;
        }
    }

    #region LoadCardSprites
    /// <summary>
    /// Load back side sprites
    /// </summary>
    /// <param name="cardProperties">cardProperties Object</param>
    public void LoadBackSideSprite(CardProperties cardProperties)
    {
        // Shows the back sprite and hides every face element, resetting the tint to the normal
        // colour so a former wild joker does not stay tinted.
        if (_childObjects != null && _childObjects.bg != null)
        {
            _childObjects.bg.gameObject.SetActive(true);
            _childObjects.bg.sprite = cardProperties.cardIconSprites.backCardSprite;
            _childObjects.bg.color = cardProperties.cardColor.normalCardColor;
            _childObjects.jokerIcon.gameObject.SetActive(false);

            _childObjects.icon.gameObject.SetActive(false);
            _childObjects.smallIcon.gameObject.SetActive(false);
            _childObjects.bigIcon.gameObject.SetActive(false);
            _childObjects.text.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Load Card sprites for card based on card type
    /// </summary>
    /// <param name="cardProperties">cardProperties Object</param>
    public void LoadCardSprites(CardProperties cardProperties,bool isHideJokerIcon = false)
    {
        // Does nothing without data or children. Starts from the front sprite with the joker icon
        // hidden; the wild joker check then sets the icon and tint unless isHideJokerIcon is set,
        // in which case the background keeps whatever colour it had.
        if (_cardData != null && _childObjects != null)
        {

            _childObjects.bg.gameObject.SetActive(true);
            _childObjects.bg.sprite = cardProperties.cardIconSprites.frontSideSprite;

            _childObjects.jokerIcon.gameObject.SetActive(false);

            if (!isHideJokerIcon)
            {
                _childObjects.jokerIcon.gameObject.SetActive(UtilityScript.IsWildJoker(_cardData, _wildJokerRank));

                if (UtilityScript.IsWildJoker(_cardData, _wildJokerRank))
                {
                    _childObjects.bg.color = cardProperties.cardColor.wildJokerColor;
                }
                else
                {
                    _childObjects.bg.color = cardProperties.cardColor.normalCardColor;
                }
            }
            
            // Diamonds and hearts use the red text colour, all other suits the black one.
            if (_cardData.suit == Suit.Diamond || _cardData.suit == Suit.Heart)
            {
                _childObjects.text.color = cardProperties.cardColor.redColor;
            }
            else
            {
                _childObjects.text.color = cardProperties.cardColor.blackColor;
            }

            // Ranks after Ten in the enum other than Ace take the picture path (face cards and the
            // joker); Ace and the number cards take the pip path with a big suit icon.
            if (_cardData.rank > Rank.Ten && _cardData.rank != Rank.Ace)
            {
                if (_cardData.rank == Rank.Joker)
                {
                    // The joker is drawn entirely by its background sprite, so every other
                    // element, including the wild joker icon, is hidden.
                    _childObjects.bg.sprite = cardProperties.cardIconSprites.joker;
                    _childObjects.jokerIcon.gameObject.SetActive(false);
                    _childObjects.icon.gameObject.SetActive(false);
                    _childObjects.smallIcon.gameObject.SetActive(false);
                    _childObjects.bigIcon.gameObject.SetActive(false);
                    _childObjects.text.gameObject.SetActive(false);
                }
                else
                {
                    _childObjects.bigIcon.gameObject.SetActive(false);
                    _childObjects.icon.gameObject.SetActive(true);
                    _childObjects.smallIcon.gameObject.SetActive(true);
                    _childObjects.text.gameObject.SetActive(true);

                    if (_cardData.rank == Rank.King)
                    {
                        _childObjects.icon.sprite = cardProperties.cardIconSprites.king;
                        _childObjects.text.text = "K";
                    }
                    else if (_cardData.rank == Rank.Queen)
                    {
                        _childObjects.icon.sprite = cardProperties.cardIconSprites.queen;
                        _childObjects.text.text = "Q";
                    }
                    else if (_cardData.rank == Rank.Jack)
                    {
                        _childObjects.icon.sprite = cardProperties.cardIconSprites.jack;
                        _childObjects.text.text = "J";
                    }

                    if (_cardData.suit == Suit.Club)
                    {
                        _childObjects.smallIcon.sprite = cardProperties.cardIconSprites.club;
                    }
                    else if (_cardData.suit == Suit.Diamond)
                    {
                        _childObjects.smallIcon.sprite = cardProperties.cardIconSprites.diamond;
                    }
                    else if (_cardData.suit == Suit.Spade)
                    {
                        _childObjects.smallIcon.sprite = cardProperties.cardIconSprites.spade;
                    }
                    else if (_cardData.suit == Suit.Heart)
                    {
                        _childObjects.smallIcon.sprite = cardProperties.cardIconSprites.heart;
                    }
                }
            }
            else
            {
                _childObjects.icon.gameObject.SetActive(false);
                _childObjects.bigIcon.gameObject.SetActive(true);
                _childObjects.smallIcon.gameObject.SetActive(true);
                _childObjects.text.gameObject.SetActive(true);

                if (_cardData.rank == Rank.Ace)
                {
                    _childObjects.text.text = "A";
                }
                else
                {
                    // Rank values sit two below the printed number: CardData maps server number 7
                    // to rank value 5, which prints as 7 here.
                    _childObjects.text.text = ((int)_cardData.rank + 2) + "";
                }
                
                if (_cardData.suit == Suit.Club)
                {
                    _childObjects.smallIcon.sprite = cardProperties.cardIconSprites.club;
                    _childObjects.bigIcon.sprite = cardProperties.cardIconSprites.club;
                }
                else if (_cardData.suit == Suit.Diamond)
                {
                    _childObjects.smallIcon.sprite = cardProperties.cardIconSprites.diamond;
                    _childObjects.bigIcon.sprite = cardProperties.cardIconSprites.diamond;
                }
                else if (_cardData.suit == Suit.Spade)
                {
                    _childObjects.smallIcon.sprite = cardProperties.cardIconSprites.spade;
                    _childObjects.bigIcon.sprite = cardProperties.cardIconSprites.spade;
                }
                else if (_cardData.suit == Suit.Heart)
                {
                    _childObjects.smallIcon.sprite = cardProperties.cardIconSprites.heart;
                    _childObjects.bigIcon.sprite = cardProperties.cardIconSprites.heart;
                }
            }
        }
    }
	#endregion
	
    #endregion 
    
    public override void OnDrag()
    {
        // Highlighting happens only for the local player while it is in the discard action. The
        // discard area takes priority, and the show area lights only when the card is not over the
        // discard area.
        if (_player.IsMe() && _player.GetPlayerAction() == PlayerAction.Discard)
        {
            if (UtilityScript.IsOverlapping(_rectTransform, _tableCards.discards.GetRectTransform()))
            {
                _tableCards.show.ToggleHighLightEffect(false, null);
                _tableCards.discards.ToggleHighLightEffect(true, GetCardData());
            }
            else
            {
                _tableCards.discards.ToggleHighLightEffect(false, null);
                _tableCards.show.ToggleHighLightEffect(UtilityScript.IsOverlapping(_rectTransform, _tableCards.show.GetRectTransform()), GetCardData());
            }
        }
        else
        {
            // In any other state, both highlights are switched off on each drag update.
            if (_tableCards != null)
            {
                _tableCards.discards.ToggleHighLightEffect(false, null);
                _tableCards.show.ToggleHighLightEffect(false, null);
            }
        }
        
    }

}

/// <summary>
/// Serializable holder for the card's child UI references, so they can be assigned in the
/// inspector.
/// </summary>
[Serializable]
public class CardChildData
{
    public Text text;
    public Image bg;
    public Image icon;
    public Image bigIcon;
    public Image smallIcon;
    public GameObject jokerIcon;
}
