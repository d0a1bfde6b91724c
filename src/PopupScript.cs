/*
 * Handles taps on a promotional popup, driven by GameManager.instance.popupDetails. A promo tap
 * either routes to an in-app screen or opens a web link, and a close tap destroys the popup
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupScript : ClickListner
{
    #region SetUp 
    [SerializeField] private Image popupImage;

    /// <summary>
    /// Both checks run independently, and a single event matches at most one of them.
    /// </summary>
    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        if (clickEvents == ClickEvents.PopupPromo)
        {
            PopupClickRedirection();
        }

        if (clickEvents == ClickEvents.PopupClose)
        {
            OnCloseBtnClicked();
        }
    }

    #endregion

    #region Private Functions
    private void PopupClickRedirection()
    {
        // A value of "false" means screen names an in-app screen, and unknown names do nothing.
        // With that value the link branch below is skipped even if screen holds a URL.
        if (GameManager.instance.popupDetails?.value?.Equals("false") == true)
        {
            switch (GameManager.instance.popupDetails?.screen)
            {
                case "Profile":
                    MainMenuController.instance.OnClickOnButton(ClickEvents.Profile);
                    break;
                case "AddCash":
                    MainMenuController.instance.OnClickOnButton(ClickEvents.AddCash);
                    break;
                case "ReferAFriend":
                    MainMenuController.instance.OnClickOnButton(ClickEvents.ReferAFriend);
                    break;
                case "RightSideMenu":
                    MainMenuController.instance.OnClickOnButton(ClickEvents.RightSideMenu);
                    break;
                case "MyTransactions":
                    MainMenuController.instance.OnClickOnButton(ClickEvents.MyTransactions);
                    break;
            }

        }
        else if (GameManager.instance.popupDetails?.screen?.Contains("http://") == true || GameManager.instance.popupDetails?.screen?.Contains("https://") == true)
        {
            Application.OpenURL(GameManager.instance.popupDetails?.screen);
        }
        // Closes for any screen that is not exactly empty, including a null screen or null
        // popupDetails, since null is not equal to string.Empty. Only an empty screen leaves the
        // popup open.
        if (GameManager.instance.popupDetails?.screen != string.Empty)
        {
            OnCloseBtnClicked();
        }

    }
    public void ShowPopupImage(Sprite sprite)
    {
        popupImage.sprite = sprite;
    }
    private void OnCloseBtnClicked()
    {
        Destroy(gameObject);

    }
    #endregion
}
