/*
 * Resizes a RectTransform to fit its children and lays them out in one row or column.
 * AdjustContents must be called after children change. Start stores the original size for
 * comparisons. AdjustContents computes the new size from the first child's size, spacing and
 * padding. It then passes the first child's position to AdjustChilds, which steps through every
 * child.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ContentFitter : MonoBehaviour 
{
    [System.Serializable]
    public enum LayoutType
    {
        Vertical,
        Horizontal,
    }

    [SerializeField]
    private LayoutType layoutType;

    [SerializeField]
    private float spacing;

    /// <summary>
    /// When set, the rect only grows along the layout axis and is never shrunk below its size at
    /// Start.
    /// </summary>
    [SerializeField]
    private bool isMaintainOriginalSize;

    [SerializeField]
    private Vector2 padding;
    private Vector2 originalSize;

    private Canvas _canvas;
    void Start()
    {
        _canvas = FindObjectOfType<Canvas>();
        originalSize = GetComponent<RectTransform>().sizeDelta;
    }

    public void AdjustContents()
    {
        int childCount = transform.childCount;

        if(childCount > 0)
        {
            // All children are assumed to share the first child's size.
            Vector2 childSize = UtilityScript.GetSize(transform.GetChild(0).GetComponent<RectTransform>());
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector2 size = UtilityScript.GetSize(rectTransform);
            Vector2 localspawnPos = Vector2.zero;

            if (layoutType == LayoutType.Vertical)
            {
                // Spacing sits only between children, e.g. three 50-high children with spacing 10
                // give (60)*3-10 = 170.
                size.y = (childSize.y + spacing) * childCount + -spacing;
            }
            else if(layoutType == LayoutType.Horizontal)
            {
                size.x = (childSize.x + spacing) * childCount + -spacing;
            }

            // If the content fits within the original size, sizeDelta stays unchanged and the
            // children are laid out inside the existing rect.
            if (isMaintainOriginalSize)
            {
                if (layoutType == LayoutType.Vertical)
                {
                    if (originalSize.y < size.y)
                    {
                        rectTransform.sizeDelta = size + padding;
                    }
                }
                else if(layoutType == LayoutType.Horizontal)
                {
                    if(originalSize.x < size.x)
                    {
                        rectTransform.sizeDelta = size + padding;
                    }
                }
            }
            else
            {
                rectTransform.sizeDelta = size + padding;
            }

            // Re-read so positions use the size actually applied.
            size = rectTransform.sizeDelta;

            if (layoutType == LayoutType.Vertical)
            {
                // Centres the first child half a child and half the padding below the top edge,
                // e.g. height 190 with child 50 and padding 20 gives 95-25-10 = 60.
                localspawnPos.y = (size.y / 2) + (-childSize.y / 2) + (-padding.y / 2);
            }
            else if(layoutType == LayoutType.Horizontal)
            {
                localspawnPos.x = -(size.x / 2) + (childSize.x / 2) + (padding.x / 2);
            }

            AdjustChilds(localspawnPos, childSize);
        }
    }

    void AdjustChilds(Vector2 localSpawnPos, Vector2 childSize)
    {
        int childCount = transform.childCount;
        Vector2 spacingToTake = Vector2.zero;

        if(layoutType == LayoutType.Vertical)
        {
            // Vertical lists step downward by child height plus spacing, e.g. 60, 0, -60 for the
            // example above. Any other layout steps rightward.
            spacingToTake.y = spacing * -1;
            spacingToTake.y += childSize.y * -1;
        }
        else
        {
            spacingToTake.x = spacing;
            spacingToTake.x += childSize.x;
        }

        for (int i = 0; i < childCount; i++)
        {
            // Assigning a Vector2 sets the local z position to zero.
            transform.GetChild(i).localPosition = localSpawnPos;
            localSpawnPos += spacingToTake;
        }
    }

}
