/*
 * Popup view that, in Start, takes the MessageParameters stored as the first parameter of the
 * sibling ParametersHolder, shows its text and picks one of three button layouts. Every button
 * plays a click sound, runs the matching callback if one is set, then destroys the popup. The back
 * key maps to Ok or No, and the Enter key maps to Ok or Yes, depending on the single-button flag.
 * ParametersHolder must already hold the parameters when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageScript : MonoBehaviour
{
    [SerializeField] private Text _descText;
    [SerializeField] private Text _yesButtonText;
    [SerializeField] private Text _noButtonText;
    [SerializeField] private Text _okButtonText;
    private MessageParameters _messageParameters;
    public GameObject yesButton;

    public GameObject noButton;

    public GameObject okButton;
    public GameObject closeButton;

    private float heightWithButtons;
    private float heightWithoutButtons;
    // Start is called before the first frame update
    void Start()
    {
        // Throws if no parameters were set or if the first element is not a MessageParameters.
        _messageParameters = (MessageParameters) GetComponent<ParametersHolder>().GetParameters().parameters[0];
        _descText.text = _messageParameters.messageToShow;
        heightWithButtons = 661.4f;
        // The no-button layout gets the taller text area, taking the room the button row would
        // otherwise use.
        heightWithoutButtons = 905f;
        // This is tested first, so a no-button popup hides every button even if the single-button
        // flag is also set.
        if (_messageParameters.isNoButtonPopUp)
        {
            yesButton.SetActive(false);
            noButton.SetActive(false);
            okButton.SetActive(false);
            _descText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightWithoutButtons);
        }
        else if(_messageParameters.isShowingSingleButtonPopUp)
        {
            yesButton.SetActive(false);
            noButton.SetActive(false);
            okButton.SetActive(true);
            _okButtonText.text = _messageParameters.okButtonText;
            _descText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightWithButtons);
        }
        else
        {
            yesButton.SetActive(true);
            noButton.SetActive(true);
            okButton.SetActive(false);
            _yesButtonText.text = _messageParameters.yesButtonText;
            _noButtonText.text = _messageParameters.noButtonText;
            _descText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightWithButtons);
        }
        
    }

    public void OnClickOnOk()
    {
        SoundController.PlaySound(SoundType.Click);
        if (_messageParameters != null && _messageParameters.onClickOnOk != null)
        {
            _messageParameters.onClickOnOk();
        }
        DestroyScreen();
    }
    
    public void OnClickOnYes()
    {
        SoundController.PlaySound(SoundType.Click);
        if (_messageParameters != null && _messageParameters.onClickOnYes != null)
        {
            _messageParameters.onClickOnYes();
        }
        DestroyScreen();
    }

    public void OnClickOnNo()
    {
        SoundController.PlaySound(SoundType.Click);
        if (_messageParameters != null && _messageParameters.onClickOnNo != null)
        {
            _messageParameters.onClickOnNo();
        }
        DestroyScreen();
    }

    public void OnClickOnClose()
    {
        // Closing counts as declining, so it runs the No callback.
        SoundController.PlaySound(SoundType.Click);
        if (_messageParameters != null && _messageParameters.onClickOnNo != null)
        {
            _messageParameters.onClickOnNo();
        }
        DestroyScreen();
    }

    private void DestroyScreen()
    {
        Destroy(gameObject);
    }
    
    public void OnClickOnBackButton()
    {
        // For a no-button popup this flag is false, so Back goes through OnClickOnNo. That
        // callback is null there, so the popup only closes.
        if (_messageParameters.isShowingSingleButtonPopUp)
        {
            OnClickOnOk();
        }
        else
        {
            OnClickOnNo();
        }
    }
    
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
