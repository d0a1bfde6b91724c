/*
 * Serializable header widgets; UpdateFields writes the player's name and rounded total balance.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PlayerUIFields 
{
    public Text userName;
    public Text balance;
    public Image profileImage;

    public void UpdateFields(PlayerPersonalData playerData)
    {
        userName.text = playerData.userName;
        balance.text = UtilityScript.GetRound(playerData.GetTotalBalance());
    }
}
