/*
 * A coloured strip drawn under one group of cards in the hand, showing the group's description, an
 * add-here button and arrows for moving the group left or right. Its middle piece is sized and
 * centred from the outermost card positions, and the end caps are placed against its ends.
 * CreateStrip must run first, because it stores the card size, width factor and player that later
 * calls use. CardAnimationController creates strips, or reuses them by group id through UpdatePos.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class StripParameters {
    public GroupData groupData;
    public Vector2 cardSize;
    public float widthFactor;
    public GameInstance gameInstances;

    /// <summary>
    /// destPos and spacing are accepted but not stored.
    /// </summary>
    public StripParameters(GroupData groupData, Vector2 cardSize, float widthFactor, GameInstance gameInstances,Vector3 destPos,float spacing)
    {
        this.groupData = groupData;
        this.cardSize = cardSize;
        this.widthFactor = widthFactor;
        this.gameInstances = gameInstances;
    }
    public StripParameters() { }
        
    }

public class CardStripScript : MonoBehaviour
{
    [SerializeField]
    private Image leftImage,rightImage,middleImage;

    [SerializeField]
    private RectTransform leftRect, rightRect, middleRect;

    [SerializeField]
    private Text text;

    [SerializeField]
    private Image addHereButtonImage;

    [SerializeField]
    public GameObject leftChildArrow, rightChildArrow;
    private PlayerScript myPlayerObject;
    [SerializeField]
    private int cardsGroupId;
    private GroupData groupData = new GroupData();
    private float widthFactor;
    private Vector2 cardSize;

    public void CreateStrip(StripParameters stripParameters)
    {
        groupData = stripParameters.groupData;
        if (stripParameters.gameInstances != null)
        {
            myPlayerObject = stripParameters.gameInstances.InGame.inGameManager.MyPlayer;
        }
        widthFactor = stripParameters.widthFactor;
        cardSize = stripParameters.cardSize;
        // Only the width is scaled into canvas units; the height is kept as given.
        cardSize.x = cardSize.x * widthFactor;
        // The group must hold at least one card here, since cardsList[0] is read.
        cardsGroupId = groupData.cardsList[0].GetGroupId();
        UpdatePos(groupData, false);
    }

    public void UpdatePos(GroupData updatedGroupData,bool isAnimate = true)
    {
        groupData = updatedGroupData;
        Vector3[] leftAndRightCardPositions = UtilityScript.GetLeftAndRightSideCardInList(groupData.cardsList);
        Vector2 fillRectSize = UtilityScript.GetSize(middleRect);
        // The middle width is the world distance between the outer card centres. It is converted
        // by widthFactor, then widened by 0.6 card widths. Example: outer cards 300 apart, a
        // factor of 1 and cards 100 wide give 360, which overhangs each outer card centre by 30.
        float middleRectWidth = leftAndRightCardPositions[1].x - leftAndRightCardPositions[0].x;
        Vector3 destPos = leftAndRightCardPositions[0];
        destPos.x = destPos.x + (middleRectWidth / 2);
        // The strip is centred between the outer cards, half a card height below them.
        destPos.y = destPos.y - (cardSize.y * 0.5f);
        middleRectWidth = middleRectWidth * widthFactor;
        fillRectSize.x = middleRectWidth + (cardSize.x * 0.6f);
        middleRect.sizeDelta = fillRectSize;

        // Any running tween on the middle piece is completed before the new position is applied.
        DOTween.Kill(middleRect.transform , true);
        if (isAnimate)
        {
            middleRect.transform.DOMove(destPos, 0.3f).SetEase(Ease.OutBack);
        }
        else
        {
            middleRect.transform.position = destPos;
        }
        
        // The left cap's centre sits half the middle width plus half a cap width left of the local
        // origin, and the right cap mirrors it, so both caps sit flush against the middle piece.
        float rightLeftRectWidth = leftRect.rect.width;
        Vector3 initialRectPos = Vector3.zero;
        initialRectPos.x =  initialRectPos.x - (middleRect.rect.width / 2);
        initialRectPos.x = initialRectPos.x - (rightLeftRectWidth *0.5f);
        leftRect.localPosition = initialRectPos;
        initialRectPos.x = initialRectPos.x * -1;
        rightRect.localPosition = initialRectPos;

        middleImage.color =  groupData.stripColor;
        leftImage.color = groupData.stripColor;
        rightImage.color = groupData.stripColor;
        addHereButtonImage.color = groupData.stripColor;
        text.text = groupData.groupDesc;

        // Each arrow shows only when the player reports a group available on that side.
        if (myPlayerObject != null)
        {
            leftChildArrow.SetActive(myPlayerObject.IsGroupAvailableAt(true, groupData.cardsList[0].GetGroupId()));
            rightChildArrow.SetActive(myPlayerObject.IsGroupAvailableAt(false, groupData.cardsList[0].GetGroupId()));    
        }
    }

    /// <summary>
    /// Replaces the cards. An empty list keeps the old group id.
    /// </summary>
    public void UpdateCards(List<Card> updatedCard)
    {
        if(updatedCard.Count > 0)
        {
            cardsGroupId = updatedCard[0].GetGroupId();
        }

        groupData.cardsList = updatedCard;
    }

    public void MoveGroup(bool isMoveLeft)
    {
        
        if (isMoveLeft)
        {
            // A move goes through only while its arrow is active, so a hidden arrow blocks it.
            if (leftChildArrow.activeInHierarchy)
            {
                myPlayerObject.ChangeGroupOrder(cardsGroupId, isMoveLeft);
            }
        }
        else
        {
            if (rightChildArrow.activeInHierarchy)
            {
                myPlayerObject.ChangeGroupOrder(cardsGroupId, isMoveLeft);
            }
            
        }
        
    }

    public int GetGroupId()
    {
        return cardsGroupId;
    }

    /// <summary>
    /// Returns true when the counts differ, or when any card of currentList is missing from the
    /// stored list. Order is ignored, so the same cards reordered give false.
    /// </summary>
    public bool IsListUpdated(List<Card> currentList)
    {
        List<Card> listToCompare = groupData.cardsList;

        if (currentList.Count != listToCompare.Count)
        { 
            return true;
        }
        else
        {
            for (int i = 0; i < currentList.Count; i++)
            {
                bool isMatched = false;
                for (int j = 0; j < listToCompare.Count; j++)
                {
                    if(currentList[i] == listToCompare[j])
                    {
                        isMatched = true;
                        break;
                    }
                }

                if (!isMatched)
                {
                  return true;
                }
            }
        }

        return false;
    }

    public void ToggleAddHereButton(bool isShow)
    {
        if(addHereButtonImage != null)
        {
            addHereButtonImage.gameObject.SetActive(isShow);
        }
    }

    public void OnClickOnAddHere()
    {
        if (myPlayerObject != null)
        {
            myPlayerObject.AddSelectedCardsInGroup(GetGroupId());
        }
    }
}
