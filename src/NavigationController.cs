using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves keyboard focus through a screen's input fields in list order. Tab goes from the focused
/// field (or the last one selected) to the next, and from the last field back to the first. With
/// no fields listed nothing is selected.
/// </summary>
public class NavigationController : MonoBehaviour
{
    [SerializeField] private List<InputField> inputFields = new List<InputField>();
    private int currentIndex = 0;

    public void SelectDefault()
    {
        Select(0);
    }

    public void SelectNext()
    {
        int focusedIndex = inputFields.FindIndex(o => o.isFocused);
        if (focusedIndex >= 0)
        {
            currentIndex = focusedIndex;
        }
        Select(currentIndex + 1);
    }

    /// <summary>
    /// Ends editing on the field that had the focus before focusing the new one.
    /// </summary>
    private void Select(int index)
    {
        if (inputFields.Count == 0) return;
        inputFields[currentIndex].DeactivateInputField();
        currentIndex = index % inputFields.Count;
        inputFields[currentIndex].ActivateInputField();
    }
}
