/*
 * Flips an input field between masked and plain text and swaps the toggle icon to match.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShowPasswordScript : MonoBehaviour
{
    public Image iconImage;
    public InputField inputField;
    public Sprite showSprite;
    public Sprite hideSprite;
    private bool isShowPassword = false;


    public void ToggleShowPassword()
    {
        isShowPassword = !isShowPassword;
        if (isShowPassword)
        {
            iconImage.sprite = showSprite;
            inputField.contentType = InputField.ContentType.Standard;
        }
        else
        {
            iconImage.sprite = hideSprite;
            inputField.contentType = InputField.ContentType.Password;
        }

        StartCoroutine(RefreshInputField());
    }

    /// <summary>
    /// Setting the text to a different value and restoring it at the end of the frame makes the
    /// field redraw under its new content type without changing what was typed.
    /// </summary>
    IEnumerator RefreshInputField()
    {
        var originalText = inputField.text;
        inputField.text = originalText + " ";
        yield return new WaitForEndOfFrame();
        inputField.text = originalText;
    }
}
