/*
 * Runs the right-side menu, showing the balance and app version and routing each click to another
 * screen, the lobby or an external page. Actions that change screens also destroy the menu through
 * OnCloseBtnClicked, while external links leave it open.
 */
using UnityEngine;
using UnityEngine.UI;

public class RightSideMenuUiManager : ClickListner
{
    [SerializeField]Text availableBalance;
    [SerializeField] Text versionNumber;

    void Start()
    {
        // Uses default double formatting, so 150.5 shows as "₹150.5" rather than with two
        // decimals.
        availableBalance.text = "₹" + PlayerDataManager.GetPlayerData().availableTotalBalance.ToString();
        versionNumber.text = "Version: " + Application.version;
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.HowToPlay:
                LobbyUIManager.instance.HowToPlayClicked();
                OnCloseBtnClicked();
                break;

            // A withdrawal needs KYC first, then a positive winnings wallet; with winWallet at 0
            // the player only sees a message. Without KYC, the message's single button opens the
            // KYC screen marked as coming from this menu. The menu closes in every branch.
            case ClickEvents.Withdraw:

                if (PlayerDataManager.GetKYCDetails().IsKYCVerified())
                {
                    
                    if (PlayerDataManager.GetPlayerData().winWallet > 0)
                    {
                        MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.WithdrawCash);
                    }
                    else
                    {
                        MainMenuController.instance.ShowMessage(new MessageParameters("You don't have amount to withdraw", null, "Ok"));
                    }
                }
                else
                {
                    MainMenuController.instance.ShowMessage(MessageParameters.SingleButton("You need KYC approval to initiate withdrawals.",
                        delegate
                        {
                            KycParameters kycParameters = new KycParameters();
                            kycParameters.comingFromScreen = GameConstants.ScreenName.MainMenu.RightSideMenu;
                            MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.KYC, kycParameters);

                        }, "Verify KYC"));
                }           

                OnCloseBtnClicked();
                break;

            case ClickEvents.MyTransactions:
                // Runs GameManager's up-to-date check before opening the transactions screen.
                GameManager.instance.CheckIfAppIsUpToDate();
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.MyTransactions);
                OnCloseBtnClicked();                
                break;

            // The link cases open an external page and leave the menu open.
            case ClickEvents.FAQ:
                Application.OpenURL("https://www.rummy-game.example/how-to-play/");                
                break;            

            case ClickEvents.ReferAFriend:

                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.ReferAFriend);
                OnCloseBtnClicked();
                break;

            case ClickEvents.Back:
                OnCloseBtnClicked();
                break;

            case ClickEvents.Tournament:
                   
                // Asks the lobby to open tournaments only when no tournament manager exists yet;
                // the menu closes either way.
                if(TournamentUiManager.Instance() == null)
                    LobbyUIManager.instance.OnClickOnButton(ClickEvents.Tournament);

                OnCloseBtnClicked();
                break;

            case ClickEvents.ConnectPostman:
                Application.OpenURL("https://t.me/examplegameapp");                
                break;
            case ClickEvents.ConnectWhatsapp:
                Application.OpenURL("https://api.whatsapp.com/send?phone=910000000000");
                break;
            case ClickEvents.ConnectInstagram:                
                Application.OpenURL("https://www.instagram.com/examplegame/");
                break;
            case ClickEvents.ConnectFacebook:
                Application.OpenURL("https://www.facebook.com/examplegame");                
                break;
            case ClickEvents.ConnectTwitter:
                Application.OpenURL("https://twitter.com/examplegame");                
                break;
        }
    }

    void OnCloseBtnClicked()
    {
        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.RightSideMenu);
    }    
}

/// <summary>
/// Screen parameters that carry the screen the menu was opened from.
/// </summary>
public class RightSideMenuParameters
{
    public GameConstants.ScreenName.MainMenu comingFromScreen;
}
