/*
 * Drives one seat's avatar panel: name, score, photo, message bubble, and the turn and bonus
 * countdowns. SetData attaches a player record, and Init sets up the score area for the room's
 * game type. SetCountDown is called on each tick of this seat's turn, and ResetTurn clears the
 * timers afterwards. isMe switches the score text between a bare value and a "Score : " prefix.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUiManager : MonoBehaviour
{
    [Serializable]
    public class PlayerUIData
    {
        public GameObject blankUI;
        public GameObject activeUI;
        public Image timeBar;
        public RawImage photo;
        public Text score;
        public Text name;
        public Text scoreLabel;
        public Text messageText;
        public Text bonusTimeText;
        public Text normalTimeText;
        public RectTransform tossCardTransform;
        public Texture2D defaultPhoto;

        public GameObject scoreBg;
        public GameObject messageBg;
        public GameObject bonusTimeBg;
        public GameObject normalTimeBg;
    }

    [SerializeField]
    private PlayerUIData _playerUiData;

    private PlayerData _playerData;

    /// <summary>
    /// Set in the inspector; it changes how ShowScore and SetData format the score text.
    /// </summary>
    [SerializeField]
    private bool isMe;

    private void Start()
    {
        // Starts with the timers hidden and the blank placeholder shown until Init and ToggleUI
        // are called.
        ResetTurn();
        ToggleUI(false);
    }

    public void Init(GameType gameType)
    {
        // Deal and Pool rooms show the score area starting at "0". Point rooms show it only in
        // Tournament mode; otherwise they hide it and clear the text.
        if (gameType != GameType.Point)
        {
            //by default deal and pool modes need to show score background
            ToggleScoreBg(true);
            ShowScore("0");
        }
        else
        {
            if (InGameManager.Instance.GetGameData().roomData.gameMode == GameMode.Tournament)
            {
                ToggleScoreBg(true);
            }
            else
            {
                ToggleScoreBg(false);
                ShowScore("");
            }
        }

        ToggleMessageText(false);
        ResetTurn();
    }

    /// <summary>
    /// Sets the profile Pic to the UI
    /// </summary>
    /// <param name="texture2D"></param>
    public void SetProfilePicture(Texture2D texture2D)
    {
        // A null texture falls back to defaultPhoto; if that is also null, the current texture is
        // left unchanged.
        if (_playerUiData.photo != null)
        {
            if (texture2D != null)
            {
                 _playerUiData.photo.texture = texture2D;
            }
            else if (_playerUiData.defaultPhoto != null)
            {
                _playerUiData.photo.texture = _playerUiData.defaultPhoto;
            }
        }
    }

    public void ToggleScoreBg(bool isShow)
    {
        if (_playerUiData.scoreBg != null) _playerUiData.scoreBg.SetActive(isShow);
        if (_playerUiData.scoreLabel != null) _playerUiData.scoreLabel.gameObject.SetActive(isShow);
    }

    public void ShowScore(string score)
    {
        if (_playerUiData.score != null)
        {
            if (isMe)
            {
                _playerUiData.score.text = $"{score}";
            }
            else
            {
                _playerUiData.score.text = $"Score : {score}";
            }
        }
    }

    public void ToggleMessageText(bool isShow, string message = "")
    {
        if (_playerUiData.messageBg != null) _playerUiData.messageBg.SetActive(isShow);

        if (_playerUiData.messageText != null) _playerUiData.messageText.text = message;
    }

    /// <summary>
    /// Sets the player Data to the UI
    /// </summary>
    /// <param name="playerData"></param>
    public void SetData(PlayerData playerData)
    {
        // The score is blanked for the isMe seat and set from totalPoints for the others, for
        // example "Score : 120". Both are skipped when the name field is unassigned.
        _playerData = playerData;
        if (_playerUiData.name != null)
        {
            _playerUiData.name.text = playerData.userName;
            if (isMe)
            {
                _playerUiData.score.text = "";
            }
            else
            {
                _playerUiData.score.text = $"Score : { playerData.totalPoints.ToString()}";
            }
        }
    }

    public void ResetTurn()
    {
        // SetCountDown turns both timer backgrounds on, so they are switched off after it. The
        // call still zeroes the fill bar and writes "00" to both texts.
        SetCountDown(0, isBonusTime: false);
        _playerUiData.normalTimeBg.SetActive(false);
        _playerUiData.bonusTimeBg.SetActive(false);
    }

    /// <summary>
    /// The fill bar is remainingTime / maxTime, so 30 of 45 gives 0.667. In bonus time the turn
    /// text shows "00" and the bonus text counts remainingTime. Otherwise the turn text counts down
    /// and the bonus text shows the bonus still left, clamped at zero.
    /// </summary>
    public void SetCountDown(int remainingTime, int maxTime = 45, bool isBonusTime = false, int remainingBonusTime = 0)
    {
        // safety check
        if (remainingBonusTime < 0)
        {
            remainingBonusTime = 0;
        }
      
        // set timer bar
        if (_playerUiData.timeBar != null) _playerUiData.timeBar.fillAmount = remainingTime / (float)maxTime;

        // turnon turn timmer bg
        if (_playerUiData.normalTimeBg != null) _playerUiData.normalTimeBg.SetActive(true);

        // turnon bonus timmer bg
        if (_playerUiData.bonusTimeBg != null) _playerUiData.bonusTimeBg.SetActive(true);
        // set text
        if (isBonusTime)
        {
            // deactivate turn timer
            _playerUiData.normalTimeText.text = $"00";
            // set as bonus time
            _playerUiData.bonusTimeText.text = $"{remainingTime.ToString("00")}";
            // if timer is not on top
            if (_playerUiData.bonusTimeBg.transform.GetSiblingIndex() == 0)
            {
                // Moving the bonus background from index 0 to index 1 draws it after its sibling,
                // so it appears on top. The punch of half its scale over one second marks the
                // switch and runs only when the order actually changes.
                _playerUiData.bonusTimeBg.transform.SetSiblingIndex(1);
                _playerUiData.bonusTimeBg.transform.DOPunchScale(_playerUiData.bonusTimeBg.transform.localScale * 0.5f, 1, 10, 1);
            }
        }
        else
        {
            // show turn timer
            _playerUiData.normalTimeText.text = $"{remainingTime:00}";
            // show bonus timer
            _playerUiData.bonusTimeText.text = $"{remainingBonusTime.ToString("00")}";
            // if timer is not on top
            if (_playerUiData.normalTimeBg.transform.GetSiblingIndex() == 0)
            {
                // Same reordering for the turn timer, needed once the bonus background had been
                // brought to the top.
                _playerUiData.normalTimeBg.transform.SetSiblingIndex(1);
                _playerUiData.normalTimeBg.transform.DOPunchScale(_playerUiData.normalTimeBg.transform.localScale * 0.5f, 1, 10, 1);
            }
        }
    }

    public string GetPlayerName()
    {
        // Returns an empty string before SetData has been called.
        if (_playerData != null)
        {
            return _playerData.userName;
        }
        return "";
    }

    public Transform GetTossCard()
    {
        return _playerUiData.tossCardTransform;
    }

    public void ToggleUI(bool isShow)
    {
        // activeUI and blankUI are shown as alternatives; HideAllUI turns both off instead.
        if (isShow)
        {
            _playerUiData.activeUI.SetActive(true);
            _playerUiData.blankUI.SetActive(false);
        }
        else
        {
            _playerUiData.activeUI.SetActive(false);
            _playerUiData.blankUI.SetActive(true);
        }
    }

    /// <summary>
    /// Hides all the UI
    /// </summary>
    public void HideAllUI()
    {
        _playerUiData.activeUI.SetActive(false);
        _playerUiData.blankUI.SetActive(false);
    }

    /// <summary>
    /// Clears the name and score and restores defaultPhoto, even when that is null.
    /// </summary>
    public void ResetData()
    {
        if (_playerUiData.name != null)
        {
            _playerUiData.name.text = "";
        }
        if (_playerUiData.score != null)
        {
            _playerUiData.score.text = "";
        }
        // Set default profile pic
        _playerUiData.photo.texture = _playerUiData.defaultPhoto;
    }
}
