/*
 * A base component for a draggable card. It makes the card follow the pointer while dragging,
 * tells a tap from a drag, and calls virtual hooks that subclasses override. While dragging is
 * switched off, all handlers do nothing and no tap is reported.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class CardDragController : MonoBehaviour,IDragHandler,IBeginDragHandler,IEndDragHandler, IPointerUpHandler, IPointerDownHandler
{
    bool _isDraggingEnabled;

    private Vector3 dragStartPos;
    private float dragStartTime;
    /// <summary>
    /// Set when a drag begins and cleared on every pointer-up, so the release that ends a drag is
    /// not also reported as a tap by OnPointerUp.
    /// </summary>
    bool isDraggingMade;

    public void ToggleDragging(bool isEnabled)
    {
        _isDraggingEnabled = isEnabled;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Multi-touch begins are ignored, so a second finger cannot start a drag: clearing
        // pointerDrag cancels the drag, and the flag keeps its release from counting as a tap.
        if (Input.touchCount > 1)
        {
            isDraggingMade = true;
            eventData.pointerDrag = null;
            return;
        }

        if (_isDraggingEnabled)
        {
            OnDragStarted();

            isDraggingMade = true;

            // Completing any running tweens first stops a move tween from fighting the drag.
            transform.DOKill(true);

            dragStartTime = Time.time;
            dragStartPos = Input.mousePosition;
        }
    }


    public void OnDrag(PointerEventData eventData)
    {
        if (_isDraggingEnabled)
        {
            // The card's position is set straight to the pointer's screen position.
            transform.position = Input.mousePosition;

            OnDrag();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_isDraggingEnabled)
        {
            
            OnDraggingEnded();

            float dragTime = Time.time - dragStartTime;

            // A drag that stays under 10 pixels and 0.5 s counts as a click: a 6-pixel drag
            // lasting 0.3 s calls OnClickOnCard.
            if (Vector2.Distance(Input.mousePosition, dragStartPos) < 10.0f && dragTime < 0.5f)
            {
                OnClickOnCard();
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(_isDraggingEnabled && !isDraggingMade)
        {
            OnClickOnCard();
        }
        isDraggingMade = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public virtual void OnClickOnCard() { }

    public virtual void OnDragStarted()
    {

    }

    public virtual void OnDraggingEnded()
    {

    }

    public virtual void OnDrag() {
        
    }



}
