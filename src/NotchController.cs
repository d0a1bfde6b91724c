/*
 * At Start, pulls one anchor edge inward by GameConstants.ResolutionDetails.SafeAreaFactor: the
 * top edge down when isChangeTop is set, otherwise the left edge right. A factor of 0.05 gives
 * anchorMax (1, 0.95) or anchorMin (0.05, 0); the other component is overwritten to 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class NotchController : MonoBehaviour
{
    [SerializeField] private RectTransform rect;
    public bool isChangeTop;
    /// <summary>
    /// Unity calls this in the editor when the component is added or reset, which fills rect.
    /// </summary>
    private void Reset()
    {
        rect = GetComponent<RectTransform>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        if (GameConstants.ResolutionDetails.SafeAreaFactor > 0)
        {
            if (isChangeTop)
            {
                rect.anchorMax = new Vector2(1f,1.0f - GameConstants.ResolutionDetails.SafeAreaFactor);
            }
            else
            {
                rect.anchorMin = new Vector2(GameConstants.ResolutionDetails.SafeAreaFactor, 0f);
            }
        }
    }
}
