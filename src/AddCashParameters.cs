/*
 * Holds one main-menu screen name in comingFromScreen, with no other state or behaviour.
 */
using UnityEngine;
public class AddCashParameters
{
    public GameConstants.ScreenName.MainMenu comingFromScreen;
}
