/*
 * Sends left clicks on an interactable button to the nearest ClickListner on this object or its
 * parents, passing the button's configured ClickEvents value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class ButtonScript : Selectable, IPointerClickHandler
{
    [SerializeField]
    private ClickListner clickListner;
    [SerializeField]
    private ClickEvents buttonEvents;

    void Reset()
    {
        LoadListner();
    }

    public void LoadListner()
    {
        clickListner = GetComponentInParent<ClickListner>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsInteractable() && eventData.button == PointerEventData.InputButton.Left)
        {
            // If no listener was found when Reset ran, it is looked up again on click. The click
            // is dropped if there is still none.
            if (clickListner == null)
                LoadListner();

            if (clickListner != null)
                clickListner.OnClickOnButton(buttonEvents);
        }
    }
}
