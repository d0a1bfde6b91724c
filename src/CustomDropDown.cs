/*
 * A dropdown built from a ScrollRect list and a caption Text. Clicking opens the list. Choosing an
 * element copies that element's "Text" child label into the caption and sets isValueSelected. The
 * list and hideButton are always shown or hidden together, and the list starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomDropDown : Selectable, IPointerClickHandler
{
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Text captionText;
    [SerializeField]
    private GameObject hideButton;
    public bool isValueSelected;

    [SerializeField]
    public string DEFAULT_CAPTION_TEXT;

    void Start () {
        ToggleDropDown(false);
    }

    public void SetCaptionText(string valueToSet)
    {
        captionText.text = valueToSet;
    }

    public void HideScrollBar()
    {
        if(scrollRect.gameObject.activeInHierarchy)
        {
            ToggleDropDown(false);
        }
    }

    /// <summary>
    /// Returns the caption even when nothing has been chosen. That is DEFAULT_CAPTION_TEXT after a
    /// reset. It returns an empty string only when no caption is assigned.
    /// </summary>
    public string GetSelectedValue()
    {
        if(captionText != null)    
            return captionText.text;
        return "";
    }

    public void ResetScrollPos()
    {
        // A vertical normalized position of 1 is the top of the list.
        scrollRect.verticalNormalizedPosition = 1;
    }

    public void ResetSelectedValue()
    {
        isValueSelected = false;
        captionText.text = DEFAULT_CAPTION_TEXT;
        ToggleDropDown(false);
    }

    public void ToggleDropDown(bool isShow)
    {
        scrollRect.gameObject.SetActive(isShow);
        hideButton.SetActive(isShow);

        if (isShow)
        {
            ResetScrollPos();
        }
    }

    public void OnClickOnElement(GameObject element)
    {
        // A null element just closes the list and keeps the current selection.
        if (element != null)
        {
            captionText.text = element.transform.Find("Text").GetComponent<Text>().text;
            isValueSelected = true;
        }
        ToggleDropDown(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Clicks while the list is open do nothing; it closes through an element choice or the
            // hide calls.
            if (!scrollRect.gameObject.activeInHierarchy)
            {
                ToggleDropDown(true);                
            }
        }
    }
}
