/*
 * Closes the notifications screen: a Back click plays the click sound and asks MainMenuController
 * to destroy the Notifications screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationUiManager : ClickListner
{
    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnCloseBtnClicked();
                break;
        }
    }
    private void OnCloseBtnClicked()
    {
        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.Notifications);
    }
}
