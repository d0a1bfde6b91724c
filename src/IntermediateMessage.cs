/*
 * A TextMeshPro message reacts to left clicks by hit-testing the mouse position against the text's
 * link tags, and it only logs the ID of the link that was hit. Awake stores the component in a
 * static field, so that field holds whichever instance woke last.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class IntermediateMessage : ClickListner, IPointerClickHandler
{
    public static IntermediateMessage instance;
    public TextMeshProUGUI textMeshUi;
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshUi, Input.mousePosition, null);
            // FindIntersectingLink returns -1 when no link lies under the point.
            if (linkIndex > -1)
            {
                TMP_LinkInfo linkInfo = textMeshUi.textInfo.linkInfo[linkIndex];
                string linkId = linkInfo.GetLinkID();
                Debug.Log("linkId :-" + linkId);
            }
        }
    }
    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
    }
}

public class IntermediateMessageParameter
{
    public string textString;
}
