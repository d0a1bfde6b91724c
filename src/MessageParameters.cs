/*
 * Carries the text, button labels and callbacks that a MessageScript popup reads, in one of three
 * modes: no buttons (isNoButtonPopUp), a single Ok button (isShowingSingleButtonPopUp) or Yes/No.
 * MessageScript checks isNoButtonPopUp first and reads isShowingSingleButtonPopUp, not
 * isShowSingleButton.
 */
using System;

public class MessageParameters
{
    public bool isShowSingleButton;
    public string messageToShow;
    public Action onClickOnYes;
    public Action onClickOnNo;
    public Action onClickOnOk;
    public bool  isShowingSingleButtonPopUp;
    public bool isNoButtonPopUp;
    public string yesButtonText ;
    public string noButtonText ;
    public string okButtonText;
    
    public static MessageParameters NoButton(string str)
    {
        // No callbacks are set, so the back and Enter keys on such a popup just close it.
        return new MessageParameters{messageToShow = str, isNoButtonPopUp = true};
    }
    
    public static MessageParameters SingleButton(string str, Action callBack, string okButtonTxt = GameText.Message.Ok)
    {
        return new MessageParameters
            {messageToShow = str, isShowingSingleButtonPopUp = true, onClickOnOk = callBack, okButtonText = okButtonTxt};
    }

    public MessageParameters(string desc, Action callBack = null, string okButtonTxt = GameText.Message.Ok)
    {
        messageToShow = desc;
        onClickOnOk = callBack;
        isShowingSingleButtonPopUp = true;
        okButtonText = okButtonTxt;
    }

    public MessageParameters(string desc,Action yesCallBack, Action noCallBack = null, string yesButtonTxt = GameText.Message.Yes, string noButtonTxt = GameText.Message.No )
    {
        messageToShow = desc;
        isShowingSingleButtonPopUp = false;
        onClickOnYes = yesCallBack;
        onClickOnNo = noCallBack;
        yesButtonText = yesButtonTxt;
        noButtonText = noButtonTxt;
    }

    /// <summary>
    /// Needed by the object initializers in NoButton and SingleButton, because declaring the other
    /// constructors removes the implicit parameterless one.
    /// </summary>
    public MessageParameters()
    {
    }
}
