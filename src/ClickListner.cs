using UnityEngine;

/// <summary>
/// Base receiver for ButtonScript clicks. Subclasses override OnClickOnButton.
/// </summary>
public class ClickListner : MonoBehaviour
{
    public virtual void OnClickOnButton(ClickEvents eventType)
    {

    }
}
