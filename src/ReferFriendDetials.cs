/*
 * Serializable bundle of refer-a-friend UI references. It shows the player's name, the state from
 * the PAN KYC details, the stored profile picture and the invite code, and moves the code through
 * the system clipboard with a "copied" indicator.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ReferFriendDetials
{
    public Text userName;
    public Text userState;    
    public Text inviteCode;    
    public Text earnedAmount;
    public Image profileImage;
    public GameObject codeCopied;

    public void UpdateInviteCode(string updated)
    {
        inviteCode.text = updated;
    }

    public void UpdatePlayerDetails(PlayerPersonalData playerData){
        userName.text = playerData.userName;
        userState.text = PlayerDataManager.GetKYCDetails().panDetails.stateOnPan;
        if(GameManager.userProfileImage != null){
            profileImage.sprite = GameManager.userProfileImage;
        }        
    }

    /// <summary>
    /// TextEditor is the route to the clipboard here; the indicator shown at the end is hidden
    /// later by the caller.
    /// </summary>
    public void CopyToClipboard()
    {
        TextEditor textEditor = new TextEditor();
        textEditor.text = inviteCode.text;
        textEditor.SelectAll();
        textEditor.Copy();
        SetCodeCopied(true);
    }

    public void PasteFromClipboard()
    {
        TextEditor textEditor = new TextEditor();
        textEditor.multiline = true;
        textEditor.Paste();
        inviteCode.text = textEditor.text;
    }

    public void SetCodeCopied(bool val)
    {
        codeCopied.SetActive(val);
    }
}
