/*
 * Builds a tournament popup from the TournamentMessageParameters stored in the same object's
 * ParametersHolder, picking one layout by checking its flags in a fixed order. Each button handler
 * runs its matching callback, if one is set, and then destroys the popup. The back and Enter
 * handlers map onto those button handlers. TournamentMessageParameters provides one constructor or
 * factory per layout, each setting the texts, the callbacks and the flag that selects the layout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TournamentMessageScript : MonoBehaviour
{
    [SerializeField] private Text _headingText;
    [SerializeField] private Text _questText;
    [SerializeField] private Text _yesButtonText;
    [SerializeField] private Text _noButtonText;
    [SerializeField] private Text _okButtonText;
    [SerializeField] private Text _descriptiontxt;

    private TournamentMessageParameters _messageParameters;

    public GameObject yesButton;
    public GameObject noButton;
    public GameObject okButton;
    public GameObject questObj;
    public GameObject toggle;
    private Text option1Text;
    private Text option2Text;
    private float oldHeight;
    private float newHeight;

    void Start()
    {
        // Only the first stored parameter is read, cast to TournamentMessageParameters.
        _messageParameters = GetComponent<ParametersHolder>()
            .GetParameters().parameters[0] as TournamentMessageParameters;
        _descriptiontxt.text = _messageParameters.desc;
        _questText.text = _messageParameters.messageToShow;
        _headingText.text = _messageParameters.headingtext;
        // Looked up before the toggle is hidden. Only the first option's label is written.
        option1Text = toggle.transform.Find("Option1/Text").GetComponent<Text>();
        // The toggle, question and description start hidden, so each branch below only has to show
        // what its own layout uses.
        toggle.SetActive(false);
        questObj.SetActive(false);
        _descriptiontxt.gameObject.SetActive(false);
        // Flags are tested in priority order: option, no-button, single button with description,
        // double button with description, single button, and otherwise the plain yes/no popup. If
        // several flags are set, the first one wins.
        if (_messageParameters.WithOptionAndMessage)
        {
            yesButton.SetActive(true);
            noButton.SetActive(true);
            okButton.SetActive(false);
            toggle.SetActive(true);
            questObj.SetActive(true);
            _yesButtonText.text = _messageParameters.yesButtonText;
            _noButtonText.text = _messageParameters.noButtonText;
            option1Text.text = _messageParameters.opt1txt;
        }
        else if (_messageParameters.isNoButtonPopUp)
        {
            // With no buttons shown, the only handlers left are back and Enter, which route to No
            // and Yes.
            yesButton.SetActive(false);
            noButton.SetActive(false);
            okButton.SetActive(false);
            toggle.SetActive(false);
            // The message is all this popup shows.
            questObj.SetActive(!string.IsNullOrEmpty(_messageParameters.messageToShow));
        }
        else if (_messageParameters.isSingleButtonWithDesc)
        {
            yesButton.SetActive(false);
            noButton.SetActive(false);
            okButton.SetActive(true);
            toggle.SetActive(false);
            questObj.SetActive(false);
            _descriptiontxt.gameObject.SetActive(true);
            _okButtonText.text = _messageParameters.okButtonText;
        }
        else if (_messageParameters.isDoubleButtonWithDesc)
        {
            yesButton.SetActive(true);
            noButton.SetActive(true);
            okButton.SetActive(false);
            toggle.SetActive(false);
            questObj.SetActive(false);
            _descriptiontxt.gameObject.SetActive(true);
            _yesButtonText.text = _messageParameters.yesButtonText;
            _noButtonText.text = _messageParameters.noButtonText;

        }
        else if (_messageParameters.isShowingSingleButtonPopUp)
        {
            yesButton.SetActive(false);
            noButton.SetActive(false);
            okButton.SetActive(true);
            _okButtonText.text = _messageParameters.okButtonText;
            toggle.SetActive(false);
            // The question block appears only when there is message text, so a popup with only a
            // heading shows no empty question area.
            questObj.SetActive(!string.IsNullOrEmpty(_messageParameters.messageToShow));
        }
        else
        {
            yesButton.SetActive(true);
            noButton.SetActive(true);
            okButton.SetActive(false);
            toggle.SetActive(false);
            _yesButtonText.text = _messageParameters.yesButtonText;
            _noButtonText.text = _messageParameters.noButtonText;
            questObj.SetActive(!string.IsNullOrEmpty(_messageParameters.messageToShow));
        }
    }

    /// <summary>
    /// The callback runs before the popup is destroyed. A null callback just closes the popup.
    /// </summary>
    public void OnClickOnOk()
    {
        SoundController.PlaySound(SoundType.Click);
        if (_messageParameters != null)
        {
            if (_messageParameters.onClickOnOk != null)
                _messageParameters.onClickOnOk();
        }

        DestroyScreen();
    }

    public void OnClickOnYes()
    {
        SoundController.PlaySound(SoundType.Click);
        if (_messageParameters != null)
        {
            if (_messageParameters.onClickOnYes != null)
                _messageParameters.onClickOnYes();
        }

        DestroyScreen();
    }

    public void OnClickOnNo()
    {
        SoundController.PlaySound(SoundType.Click);
        if (_messageParameters != null)
        {
            if (_messageParameters.onClickOnNo != null)
                _messageParameters.onClickOnNo();
        }

        DestroyScreen();
    }

    /// <summary>
    /// Closing counts as declining, so it runs the No callback.
    /// </summary>
    public void OnClickOnClose()
    {
        SoundController.PlaySound(SoundType.Click);
        if (_messageParameters != null)
        {
            if (_messageParameters.onClickOnNo != null)
                _messageParameters.onClickOnNo();
        }

        DestroyScreen();
    }

    private void DestroyScreen()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Only the single-button popup maps back to Ok. Every other layout, including the description
    /// layouts, maps back to No.
    /// </summary>
    public void OnClickOnBackButton()
    {
        if (_messageParameters.isShowingSingleButtonPopUp)
        {
            OnClickOnOk();
        }
        else
        {
            OnClickOnNo();
        }
    }

    /// <summary>
    /// Enter confirms: it chooses Ok for the single-button popup and Yes for every other layout,
    /// including layouts whose Yes button is hidden.
    /// </summary>
    public void OnEnterKeyDown()
    {
        if (_messageParameters.isShowingSingleButtonPopUp)
        {
            OnClickOnOk();
        }
        else
        {
            OnClickOnYes();
        }
    }
}

/// <summary>
/// Holds the texts, callbacks and layout flags that TournamentMessageScript.Start reads.
/// </summary>
public class TournamentMessageParameters
{
    public bool isShowSingleButton;
    public bool WithOptionAndMessage;
    public string headingtext;
    public string messageToShow;
    public string opt1txt;
    public string opt2txt;
    public string desc;
    public Action onClickOnYes;
    public Action onClickOnNo;
    public Action onClickOnOk;
    public bool isShowingSingleButtonPopUp;
    public bool isSingleButtonWithDesc;
    public bool isDoubleButtonWithDesc;
    public bool isNoButtonPopUp;
    public string yesButtonText;
    public string noButtonText;
    public string okButtonText;

    public TournamentMessageParameters()
    {
    }

    /// <summary>
    /// Popup with no buttons that shows only the message.
    /// </summary>
    public static TournamentMessageParameters NoButton(
        string str)
    {
        return new TournamentMessageParameters()
        {
            messageToShow = str,
            isNoButtonPopUp = true
        };
    }

    /// <summary>
    /// Yes/No popup with a heading, a question and an option toggle. The button labels default to
    /// Yes and No.
    /// </summary>
    public static TournamentMessageParameters JoinTournament(string heading, string quest, string opt1txt,
        string opt2txt,
        Action yesCallBack,
        Action noCallBack = null, string yesButtonTxt = "Yes", string noButtonTxt = "No")
    {
        return new TournamentMessageParameters()
        {
            onClickOnYes = yesCallBack,
            onClickOnNo = noCallBack,
            yesButtonText = yesButtonTxt,
            noButtonText = noButtonTxt,
            headingtext = heading,
            messageToShow = quest,
            opt1txt = opt1txt,
            opt2txt = opt2txt,
            WithOptionAndMessage = true
        };
    }

    /// <summary>
    /// Ok popup that shows the heading and the description instead of the question text.
    /// </summary>
    public static TournamentMessageParameters SingleButtonWithDesc(
        string heading, string desc,
        Action callBack, string okButtonTxt = "Ok")
    {
        return new TournamentMessageParameters()
        {
            headingtext = heading,
            desc = desc,
            isSingleButtonWithDesc = true,
            onClickOnOk = callBack,
            okButtonText = okButtonTxt
        };
    }

    /// <summary>
    /// Yes/No popup that shows the description. noCallBack defaults to null, so No and Close just
    /// dismiss it.
    /// </summary>
    public static TournamentMessageParameters DoubleButtonWithDesc(
        string heading, string desc,
        Action yesCallBack, Action noCallBack = null, string yesButtonTxt = "Yes", string noButtonTxt = "No")
    {
        return new TournamentMessageParameters()
        {
            headingtext = heading,
            desc = desc,
            isDoubleButtonWithDesc = true,
            onClickOnYes = yesCallBack,
            onClickOnNo = noCallBack,
            yesButtonText = yesButtonTxt,
            noButtonText = noButtonTxt
        };
    }

    /// <summary>
    /// Single Ok popup. Example: new TournamentMessageParameters(cb, "text") shows the heading
    /// Message above the text, with an Ok button that runs cb.
    /// </summary>
    public TournamentMessageParameters(Action callBack, string quest, string heading = "Message",
        string okButtonTxt = "Ok")
    {
        headingtext = heading;
        messageToShow = quest;
        isShowingSingleButtonPopUp = true;
        onClickOnOk = callBack;
        okButtonText = okButtonTxt;
    }

    /// <summary>
    /// Plain yes/no popup. It sets no layout flag, so Start reaches it through the final else
    /// branch.
    /// </summary>
    public TournamentMessageParameters(string heading, string quest = null, Action yesCallBack = null,
        Action noCallBack = null, string yesButtonTxt = "Yes", string noButtonTxt = "No")
    {
        headingtext = heading;
        messageToShow = quest;
        isShowingSingleButtonPopUp = false;
        onClickOnYes = yesCallBack;
        onClickOnNo = noCallBack;
        yesButtonText = yesButtonTxt;
        noButtonText = noButtonTxt;
    }
}
