/*
 * Shows the player's wallet balances and routes wallet actions. Awake asks the server for the
 * current user's wallet, and Start then renders the locally cached balances at once. When the
 * response arrives, the callback copies five balances into the shared player data and renders
 * again. Clicks open the add-cash, transactions, withdrawal, KYC or refer-a-friend screens, each
 * told it came from the wallet. The info buttons flash a tooltip object for two seconds.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class WalletUiManager : ClickListner
{
    /// <summary>
    /// Serialized group of balance labels and info tooltips, filled in the inspector.
    /// </summary>
    [SerializeField]
    PlayerWalletData _playerWalletData;

    private void Awake()
    {
        // The user id is passed as a request parameter rather than in a body, matching the GET
        // method.
        string playerId = PlayerDataManager.GetPlayerData().userId;

        RequestParameters requestParameters = new RequestParameters()
                                        .SetRequestKey(WebRequestKey.GetWalletData)
                                        .SetParam(playerId)
                                        .SetMethodType(WebRequestMethod.Get)
                                        .SetCallBack(OnServerResponse);
        WebServices.instance.SendWebRequest(requestParameters);
    }

    private void Start()
    {
        _playerWalletData.ShowWalletData(PlayerDataManager.GetPlayerData());
    }

    void OnServerResponse(ResponseData responseData)
    {
        // On an error the message is shown, and the labels keep the cached values that Start
        // rendered.
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
            return;
        }

        JsonData properties = JsonMapper.ToObject(responseData.response);

        Debug.Log(properties);

        // Balances are replaced only on code "0" with data. availableBalance maps to the total,
        // depositBalance to main, withdrawableBalance to win, rummyBonusBalance to bonus, and
        // bonusBalance to the second bonus field.
        if (properties["code"].ToString() == "0" && properties["data"] != null)
        {
            PlayerDataManager.GetPlayerData().availableTotalBalance = double.Parse(properties["data"]["availableBalance"].ToString());
            PlayerDataManager.GetPlayerData().mainWallet = double.Parse(properties["data"]["depositBalance"].ToString());
            PlayerDataManager.GetPlayerData().winWallet = double.Parse(properties["data"]["withdrawableBalance"].ToString());
            PlayerDataManager.GetPlayerData().bonus = double.Parse(properties["data"]["rummyBonusBalance"].ToString());
            PlayerDataManager.GetPlayerData().telmeNexBonus = double.Parse(properties["data"]["bonusBalance"].ToString());
        }

        // Rendering runs even when the code check fails, in which case the labels show the cached
        // values again.
        _playerWalletData.ShowWalletData(PlayerDataManager.GetPlayerData());
        Debug.Log("Response:- " + responseData);
    }

    private void ShowWalletDetails()
    {
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnClickOnClose();
                break;

            case ClickEvents.AddCash:
                AddCashParameters _addCashParameters           = new AddCashParameters();
                                  _addCashParameters.comingFromScreen = GameConstants.ScreenName.MainMenu.Wallet;
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.AddCash, _addCashParameters);
                break;

            case ClickEvents.MyTransactions:
                MyTransactionParameters _myTransactionParameters                    = new MyTransactionParameters();
                                        _myTransactionParameters.comingFromScreen   = GameConstants.ScreenName.MainMenu.Wallet;
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.MyTransactions, _myTransactionParameters);
                break;

            case ClickEvents.Withdraw:

                // Uses the cached KYC details without refreshing them. A verified player with a
                // win balance of 0 or less gets a message, and an unverified player is offered a
                // button that opens KYC.
                if (PlayerDataManager.GetKYCDetails().IsKYCVerified())
                {
                    if(PlayerDataManager.GetPlayerData().winWallet > 0)
                        MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.WithdrawCash, null);
                    else
                        MainMenuController.instance.ShowMessage(new MessageParameters("You don't have amount to withdraw", null, "Ok"));

                }
                else
                    MainMenuController.instance.ShowMessage(new MessageParameters("You need KYC approval to initiate withdrawals.", () =>
                    {
                        KycParameters _kycParameters = new KycParameters();
                        _kycParameters.comingFromScreen = GameConstants.ScreenName.MainMenu.Wallet;
                        MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.KYC, _kycParameters);
                    }, "Verify KYC"));

                break;

            case ClickEvents.ReferAFriend:
                ReferAFriendParameters _referAFriendParameters                      = new ReferAFriendParameters();
                                       _referAFriendParameters.comingFromScreen     = GameConstants.ScreenName.MainMenu.Wallet;
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.ReferAFriend, _referAFriendParameters);
                break;

            ///////// Info Buttons/////////
            case ClickEvents.DepositInfo:
                // Each click starts its own coroutine. After clicks at 0 s and 1 s, the tooltip
                // hides at 2 s, and the later hide at 3 s has no visible effect.
                StartCoroutine(ShowInfo(_playerWalletData.depositInfo, 2));
                break;
            case ClickEvents.WinningInfo:
                StartCoroutine(ShowInfo(_playerWalletData.winningInfo, 2));
                break;
            case ClickEvents.BonusInfo:
                StartCoroutine(ShowInfo(_playerWalletData.bonusInfo, 2));
                break;
            case ClickEvents.TelmeNexBonusInfo:
                StartCoroutine(ShowInfo(_playerWalletData.telmenexBonusInfo, 2));
                break;
        }
    }

    /// <summary>
    /// Shows the object, waits the given seconds of scaled game time, then hides it.
    /// </summary>
    IEnumerator ShowInfo(GameObject infoObj, float time)
    {
        infoObj.SetActive(true);
        yield return new WaitForSeconds(time);
        infoObj.SetActive(false);
    }

    private void OnClickOnClose()
    {
        MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.AddCash, null);
    }


}
/// <summary>
/// Serializable holder for the wallet labels and their tooltip objects, so the manager can expose
/// them as one inspector field.
/// </summary>
[System.Serializable]
public class PlayerWalletData
{
    public Text totalBalance;
    public Text depositWallet;
    public Text winningWallet;
    public Text bonusWallet;
    public Text telmenexBonus;

    public GameObject depositInfo;
    public GameObject winningInfo;
    public GameObject bonusInfo;
    public GameObject telmenexBonusInfo;

    /// <summary>
    /// Each label is the rupee sign followed by UtilityScript.GetRound of the matching balance. The
    /// total is shown as the server sent it, not summed here.
    /// </summary>
    public void ShowWalletData(PlayerPersonalData playerData)
    {
        totalBalance.text = "₹"+ UtilityScript.GetRound(playerData.availableTotalBalance);
        depositWallet.text = "₹"+ UtilityScript.GetRound(playerData.mainWallet);
        winningWallet.text = "₹"+ UtilityScript.GetRound(playerData.winWallet);
        bonusWallet.text = "₹" + UtilityScript.GetRound(playerData.bonus);
        telmenexBonus.text = "₹"+ UtilityScript.GetRound(playerData.telmeNexBonus);
    }
}
