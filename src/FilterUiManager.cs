/*
 * Runs the lobby filter screen, a set of radio-style check-mark groups for player count, pool
 * value, deal value and bet size, and the settings those groups produce. Awake wires each FilterUI
 * to OnClickOnElement and selects each "all" option, and a click only moves the check marks.
 * OnClickOnApply is the only place the marks are copied into _filterParameters, and it then calls
 * the registered callback. ActivateScreen redraws the marks from those saved settings, so
 * unapplied clicks are thrown away. OnScreenChanged records the current game type, dims the pool
 * or deal group that doesn't apply to it, and clears all settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A value of -1 or BetType.Null means that criterion does not filter.
/// </summary>
[System.Serializable]
public class LobbyFilterParameters
{
    /// <summary>
    /// Bet size thresholds of the lobby's bet filter (LobbyUIManager.ShowRooms).
    /// </summary>
    public const int SMALL_BET = 100, MEDIUM_BET = 1000;
    public int playersCount, poolValue, dealValue;
    public BetType betType;
    public LobbyFilterParameters()
    {
        playersCount = poolValue = dealValue = -1;
        betType = BetType.Null;
    }
}

public class FilterUiManager : MonoBehaviour
{
    #region Class & Enum region
    public enum FilterType
    {
        Players, PoolType, DealType, Bet
    }
    /// <summary>
    /// One check-mark option; whether it is selected lives only in which sprite its check mark
    /// shows.
    /// </summary>
    [System.Serializable]
    public class FilterUI
    {
        Image checkMark;
        Text text;
        public Transform parent;
        /// <summary>
        /// Shared by every option and set in Awake before any LoadUI, because LoadUI's Reset needs
        /// deactiveIcon.
        /// </summary>
        public static Sprite activeIcon, deactiveIcon;
        public FilterType filterType;
        /// <summary>
        /// When false the option ignores clicks, though code can still select it.
        /// </summary>
        bool isActive = true;
        System.Action<FilterUI> callBackMethod;
        public int filterValue;
        /// <summary>
        /// Selects this option first, then lets the manager clear its group and select it again.
        /// </summary>
        public void OnClick()
        {
            if (isActive)
            {
                Select();
                callBackMethod?.Invoke(this);
            }
        }
        public void Select()
        {
            checkMark.sprite = activeIcon;
        }
        public void LoadUI(FilterType m_filterType, int m_filter_value, System.Action<FilterUI> callBack)
        {
            filterValue = m_filter_value;
            filterType = m_filterType;
            callBackMethod = callBack;
            // The null check makes the Find lookups and the click listener happen once, so loading
            // the option again only changes its value, type and callback.
            if (parent != null && checkMark == null)
            {
                checkMark = parent.Find("CheckMark").GetComponent<Image>();
                text = parent.Find("Text").GetComponent<Text>();
                parent.GetComponent<Button>().onClick.AddListener(OnClick);
            }
            Reset();
        }
        /// <summary>
        /// Disabled options are dimmed to half alpha and stop reacting to clicks.
        /// </summary>
        public void ToggleUI(bool isShow)
        {
            isActive = isShow;
            if (isShow)
            {
                text.color = UtilityScript.ChangeAlpha(text.color, 1f);
            }
            else
            {
                text.color = UtilityScript.ChangeAlpha(text.color, .5f);
            }
        }

        public void Reset()
        {
            checkMark.sprite = deactiveIcon;
        }
        /// <summary>
        /// A never-loaded option with no check mark counts as not selected.
        /// </summary>
        public bool IsSelected()
        {
            return checkMark != null && checkMark.sprite == activeIcon;
        }
    }
    #endregion

    #region Serialized & Public region
    public FilterUI player2, player6, allPlayers;
    public FilterUI pool101, pool201, allPoolModes;
    public FilterUI deal2, deal3, allDealModes;
    public FilterUI smallBet, mediumBet, highBet, allBets;
    #endregion

    #region Private Variable region
    /// <summary>
    /// Decides which of the pool and deal groups OnClickOnApply reads and UpdateUI draws.
    /// </summary>
    private GameType _currentGameType = GameType.None;
    private LobbyFilterParameters _filterParameters = new LobbyFilterParameters();
    public GameObject filterScreen;
    public Sprite activeMark, deactiveMark;
    private System.Action callBackMethod;
    bool isInitialized = false;
    #endregion
    /// <summary>
    /// The bet options use 1, 2, 3 and 0 for "all", while the other groups use -1 for "all".
    /// </summary>
    private void Awake()
    {
        FilterUI.activeIcon = activeMark;
        FilterUI.deactiveIcon = deactiveMark;

        player2.LoadUI(FilterType.Players, 2, (r) => OnClickOnElement(r));
        player6.LoadUI(FilterType.Players, 6, (r) => OnClickOnElement(r));
        allPlayers.LoadUI(FilterType.Players, -1, (r) => OnClickOnElement(r));

        pool101.LoadUI(FilterType.PoolType, 101, (r) => OnClickOnElement(r));
        pool201.LoadUI(FilterType.PoolType, 201, (r) => OnClickOnElement(r));
        allPoolModes.LoadUI(FilterType.PoolType, -1, (r) => OnClickOnElement(r));

        deal2.LoadUI(FilterType.DealType, 2, (r) => OnClickOnElement(r));
        deal3.LoadUI(FilterType.DealType, 3, (r) => OnClickOnElement(r));
        allDealModes.LoadUI(FilterType.DealType, -1, (r) => OnClickOnElement(r));

        smallBet.LoadUI(FilterType.Bet, 1, (r) => OnClickOnElement(r));
        mediumBet.LoadUI(FilterType.Bet, 2, (r) => OnClickOnElement(r));
        highBet.LoadUI(FilterType.Bet, 3, (r) => OnClickOnElement(r));
        allBets.LoadUI(FilterType.Bet, 0, (r) => OnClickOnElement(r));
        // All four groups start on their "all" option, matching the defaults of a new
        // LobbyFilterParameters.
        allPlayers.Select();
        allPoolModes.Select();
        allDealModes.Select();
        allBets.Select();
        isInitialized = true;
    }

    /// <summary>
    /// UpdateUI waits for Awake, because it needs the check marks that LoadUI looks up.
    /// </summary>
    public void ActivateScreen()
    {
        filterScreen.SetActive(true);
        if (isInitialized)
            UpdateUI();
    }
    /// <summary>
    /// Draws the saved settings onto the marks: a value with no matching option falls back to
    /// "all", and a group that doesn't match the game type is left with nothing selected.
    /// </summary>
    void UpdateUI()
    {
        if (_filterParameters.playersCount == 2)
        {
            player2.Select();
            player6.Reset();
            allPlayers.Reset();
        }
        else if (_filterParameters.playersCount == 6)
        {
            player2.Reset();
            player6.Select();
            allPlayers.Reset();
        }
        else
        {
            player6.Reset();
            player2.Reset();
            allPlayers.Select();
        }

        if (_currentGameType == GameType.Pool)
        {
            if (_filterParameters.poolValue == 101)
            {
                pool101.Select();
                pool201.Reset();
                allPoolModes.Reset();
            }
            else if (_filterParameters.poolValue == 201)
            {
                pool101.Reset();
                pool201.Select();
                allPoolModes.Reset();
            }
            else
            {
                pool101.Reset();
                pool201.Reset();
                allPoolModes.Select();
            }

            deal2.Reset();
            deal3.Reset();
            allDealModes.Reset();
        }
        else if (_currentGameType == GameType.Deal)
        {
            if (_filterParameters.dealValue == 2)
            {
                deal2.Select();
                deal3.Reset();
                allDealModes.Reset();
            }
            else if (_filterParameters.dealValue == 3)
            {
                deal2.Reset();
                deal3.Select();
                allDealModes.Reset();
            }
            else
            {
                deal2.Reset();
                deal3.Reset();
                allDealModes.Select();
            }

            pool101.Reset();
            pool201.Reset();
            allPoolModes.Reset();
        }
        else
        {
            deal2.Reset();
            deal3.Reset();
            allDealModes.Reset();

            pool101.Reset();
            pool201.Reset();
            allPoolModes.Reset();
        }

        if (_filterParameters.betType == BetType.Small)
        {
            smallBet.Select();
            mediumBet.Reset();
            highBet.Reset();
            allBets.Reset();
        }
        else if (_filterParameters.betType == BetType.Medium)
        {
            smallBet.Reset();
            mediumBet.Select();
            highBet.Reset();
            allBets.Reset();
        }
        else if (_filterParameters.betType == BetType.High)
        {
            smallBet.Reset();
            mediumBet.Reset();
            highBet.Select();
            allBets.Reset();
        }
        else
        {
            smallBet.Reset();
            mediumBet.Reset();
            highBet.Reset();
            allBets.Select();
        }
    }
    /// <summary>
    /// The callback runs after each apply, before the screen closes.
    /// </summary>
    public void SetCallBackMethod(System.Action callBack)
    {
        callBackMethod = callBack;
    }
    /// <summary>
    /// Returns the live object, so the caller sees later applies and resets without asking again.
    /// </summary>
    public LobbyFilterParameters GetFilterParameters()
    {
        return _filterParameters;
    }
    #region UI Callback 
    /// <summary>
    /// Clears every option in the clicked group and then selects the clicked one; reversing the
    /// order would clear the new choice as well.
    /// </summary>
    public void OnClickOnElement(FilterUI filterUI)
    {
        if (filterUI.filterType == FilterType.Players)
        {
            player2.Reset();
            player6.Reset();
            allPlayers.Reset();
            filterUI.Select();
        }
        else if (filterUI.filterType == FilterType.PoolType)
        {
            pool101.Reset();
            pool201.Reset();
            allPoolModes.Reset();
            filterUI.Select();
        }
        else if (filterUI.filterType == FilterType.DealType)
        {
            deal2.Reset();
            deal3.Reset();
            allDealModes.Reset();
            filterUI.Select();
        }
        else if (filterUI.filterType == FilterType.Bet)
        {
            smallBet.Reset();
            mediumBet.Reset();
            highBet.Reset();
            allBets.Reset();
            filterUI.Select();
        }
    }

    /// <summary>
    /// Converts the current marks into settings; for example, with the game type Pool and pool201
    /// selected, poolValue becomes 201 and dealValue -1.
    /// </summary>
    public void OnClickOnApply()
    {

        if (player2.IsSelected())
        {
            _filterParameters.playersCount = 2;
        }
        else if (player6.IsSelected())
        {
            _filterParameters.playersCount = 6;
        }
        else
        {
            _filterParameters.playersCount = -1;
        }

        // Only the group for the current game type is read and the other is cleared; for any other
        // game type both values stay as they were.
        if (_currentGameType == GameType.Deal)
        {
            if (deal2.IsSelected())
            {
                _filterParameters.dealValue = 2;
            }
            else if (deal3.IsSelected())
            {
                _filterParameters.dealValue = 3;
            }
            else
            {
                _filterParameters.dealValue = -1;
            }
            _filterParameters.poolValue = -1;
        }
        else if (_currentGameType == GameType.Pool)
        {
            if (pool101.IsSelected())
                _filterParameters.poolValue = 101;
            else if (pool201.IsSelected())
                _filterParameters.poolValue = 201;
            else
                _filterParameters.poolValue = -1;

            _filterParameters.dealValue = -1;
        }
        else if (_currentGameType == GameType.None)
        {
            _filterParameters.dealValue = -1;
            _filterParameters.poolValue = -1;
        }

        if (smallBet.IsSelected())
            _filterParameters.betType = BetType.Small;
        else if (mediumBet.IsSelected())
            _filterParameters.betType = BetType.Medium;
        else if (highBet.IsSelected())
            _filterParameters.betType = BetType.High;
        else
            _filterParameters.betType = BetType.Null;

        // Runs before CloseScreen, so the callback sees the new settings while the screen is still
        // open.
        callBackMethod?.Invoke();
        CloseScreen();
    }

    public void CloseScreen()
    {
        if (filterScreen != null)
            filterScreen.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Changing the game type always clears the saved filters through ResetAll, so settings never
    /// carry over between game types.
    /// </summary>
    public void OnScreenChanged(GameType gameType)
    {
        _currentGameType = gameType;
        if (gameType == GameType.Deal)
        {
            deal2.ToggleUI(true);
            deal3.ToggleUI(true);
            allDealModes.ToggleUI(true);

            pool101.ToggleUI(false);
            pool201.ToggleUI(false);
            allPoolModes.ToggleUI(false);
        }
        else if (gameType == GameType.Pool)
        {
            deal2.ToggleUI(false);
            deal3.ToggleUI(false);
            allDealModes.ToggleUI(false);

            pool101.ToggleUI(true);
            pool201.ToggleUI(true);
            allPoolModes.ToggleUI(true);
        }
        else if (gameType == GameType.None)
        {
            deal2.ToggleUI(false);
            deal3.ToggleUI(false);
            allDealModes.ToggleUI(false);

            pool101.ToggleUI(false);
            pool201.ToggleUI(false);
            allPoolModes.ToggleUI(false);
        }
        ResetAll();
    }
    /// <summary>
    /// Clears the settings and redraws the marks but does not call the callback.
    /// </summary>
    public void ResetAll()
    {
        _filterParameters.dealValue = -1;
        _filterParameters.poolValue = -1;
        _filterParameters.playersCount = -1;
        _filterParameters.betType = BetType.Null;
        UpdateUI();
    }
}
