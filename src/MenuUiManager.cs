/*
 * Handles button events for a menu panel whose ParametersHolder must exist in Start. "close"
 * destroys the panel, "editProfile" and "kyc" do nothing, and "logout" destroys the panel before
 * asking, through MainMenuController, whether to log out.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuUiManager : MonoBehaviour
{
    private GameInstance _gameInstances;

    void Start()
    {
        _gameInstances = GetComponent<ParametersHolder>().GetParameters()._gameInstances;
    }

    public void OnClickOnButton(string eventName)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (eventName)
        {
            case "close":
                Destroy(gameObject);
                break;
            case "editProfile" : case "kyc":
                break;
            case "logout":
                Destroy(gameObject);
                MainMenuController.instance.ShowMessage(new MessageParameters("Are you sure you want to logout?", () =>
                {
                    MainMenuController.instance.Logout();
                }, () =>
                {
                }, "Yes", "No"));
                break;
        }
    }
}
