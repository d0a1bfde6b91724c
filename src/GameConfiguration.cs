/*
 * Defines the data shapes for the login response, the remote game configuration and a state
 * record, plus the component that turns a room into a running game screen. ParseLoginData fills
 * ServerResponseData, and its UserDetails feed both PlayerPersonalData and the KYC snapshot.
 * UpdateGameConfig replaces GameConfig as a whole. Its capitalised getters substitute fixed
 * defaults whenever the server sends zero, negative or empty values. SceneManager keeps one static
 * instance, looks up scene prefabs by integer id, and hands a GameData object to each spawned
 * screen through its ParametersHolder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class ServerResponseData
{
    #region Enums

    /// <summary>
    /// Null marks a successful parse: ParseLoginData sets it only when the response code is "0" and
    /// data is present. Other covers every failure, including a missing response.
    /// </summary>
    public enum ErrorType
    {
        Other,
        Null
    }

    [System.Serializable]
    public enum KYCStatus
    {
        NotVerified,
        Verified
    }
        #endregion

    #region SetUp 
    /// <summary>
    /// Starts as Other, the first enum member, so a fresh ServerResponseData reads as a failure
    /// until ParseLoginData reports success.
    /// </summary>
    public ErrorType errorType;
    /// <summary>
    /// Assigned only on the success path and stays null on every failure, so read it only after
    /// checking errorType.
    /// </summary>
    public UserDetails userData = null;
    public string messageText;

    #endregion

    #region Inner Classes 
    /// <summary>
    /// StoreServerResponseData copies these balances across: depositBalance to mainWallet,
    /// withdrawableBalance to winWallet, rummyBonusBalance to bonus, bonusBalance to telmeNexBonus,
    /// and availableBalance to availableTotalBalance, which GetTotalBalance returns.
    /// </summary>
    [System.Serializable]
    public class Wallet
    {
        public double availableBalance;
        public double withdrawableBalance;
        public double depositBalance;
        public double bonusBalance;
        public double rummyBonusBalance;
    }

    [System.Serializable]
    public class MailDetails
    {
        public string userEmail;
        /// <summary>
        /// StoreServerResponseData reads only the Plain variants of the email and phone fields.
        /// </summary>
        public string userEmailPlain;
        public KYCStatus verifyStatus;
    }

    [System.Serializable]
    public class PhoneDetails
    {
        public string userPhoneNumber;
        public string userPhoneNumberPlain;
        public KYCStatus verifyStatus;
    }

    [System.Serializable]
    public  class PanDetails
    {
        public string fullNameOnPan;
        public string panNumber;
        public string panNumberPlain;
        public string stateOnPan;
        public string dobOnPan;
        public KYCStatus verifyStatus;
    }

    [System.Serializable]
    public class BankDetails
    {
        public string fullName;
        public string accNumber;
        public string accNumberPlain;
        public string IFSCCode;
        public KYCStatus verifyStatus;
    }

    [System.Serializable]
    public  class UserDetails
    {
        public string id;
        public string userName;
        public string displayName;
        public string authToken;
        public Wallet wallet;
        public string imageProfile;
        public MailDetails mailDetails;
        public PhoneDetails phoneDetails;
        public PanDetails panDetails;
        public BankDetails bankDetails;
        public string rummyUserSegmentationCarousalBanner;
        /// <summary>
        /// Copies the four detail references into a new KYCDetails without cloning them, so a
        /// status change made through either object shows in both. UpdateUserDetails stores the
        /// result with SetKycDetails.
        /// </summary>
        public KYCDetails GetKycDetails()
        {
            KYCDetails kycDetails = new KYCDetails();
            kycDetails.mailDetails = mailDetails;
            kycDetails.phoneDetails = phoneDetails;
            kycDetails.panDetails = panDetails;
            kycDetails.bankDetails = bankDetails;
            return kycDetails;
        }
    }

    [System.Serializable]
    public  class KYCDetails
    {
        public MailDetails mailDetails;
        public PhoneDetails phoneDetails;
        public PanDetails panDetails;
        public BankDetails bankDetails;

        /// <summary>
        /// True only when all four checks are Verified; for example, bank still NotVerified with
        /// the other three verified gives false. All four detail objects must be set before this is
        /// called.
        /// </summary>
        public bool IsKYCVerified()
        {
            return mailDetails.verifyStatus == KYCStatus.Verified &&
                   phoneDetails.verifyStatus == KYCStatus.Verified &&
                      panDetails.verifyStatus == KYCStatus.Verified &&
                      bankDetails.verifyStatus == KYCStatus.Verified;
        }
    }

    #endregion
}

[System.Serializable]

public class GameConfig
{
    /// <summary>
    /// Raw values from the server config. Callers read the capitalised getters below, which replace
    /// zero, negative or empty values with defaults.
    /// </summary>
    public int minDepositRummy = 25;
    public string minDepositLabelRummy = "";
    public int maxDeposit = 1000000;
    public string maxDepositLabel = "";
    public int depositBoxVal = 100;
    /// <summary>
    /// Both auto-properties and plain fields are filled by the Newtonsoft deserialization in
    /// UpdateGameConfig. The initializers apply only when the JSON omits the key.
    /// </summary>
    public string kycCheckPendingMsg { get; set; } = "";
    public string kycCheckCompletedMsg { get; set; } = "";
    public string withdrawalConfirmationMessage { get; set; } = "";
    public string withdrawalConfirmationNote { get; set; } = "";
    public string stateSelectionMessageRummy ;
    public string depositNotAllowedStateMsg { get; set; } = "";
    public NormalPayout normalPayout;
    public int minDeposit { get; set; } = 1;
    public bool showQuickKYCEmail = true;
    public string dummyEmailForPayment = "";
    public bool showPaytmGateway { get; set; }
    public bool showCashfreeGateway { get; set; }
    public bool showGoKwikGateway { get; set; }
    public string showRummyGoKwikGateway { get; set; }
    #region PayoutFilterData
    public List<UPIAppsData> packageList;
    public string rummyBannedStateAttention = "";
    public string rummyTransactionPendingMessage = "";
    public string rummyTransactionSuccessMessage = "";
    public string rummyTransactionFailedMessage = "";
    public string upiNotFoundMessage = "No UPI apps found on your device.";
    public string phonepeHeading;
    public string cashfreeHeading;
    public string cashfreeSubheading;
    public string paytmHeading;
    public string paytmSubheading;
    #endregion
    public string hourlyTimeData;
    public string tournamentMasterData;
    
    /// <summary>
    /// Example: a minDepositRummy of 0 or -5 yields 25, while 50 yields 50.
    /// </summary>
    public int MinDepositRummy
    {
        get
        {
            if (minDepositRummy <= 0)
            {
                return 25;
            }
            return minDepositRummy;
        }
    }
    /// <summary>
    /// An empty or missing label falls back to fixed text naming the same 25 default, whatever
    /// minimum is configured.
    /// </summary>
    public string MinDepositLabelRummy
    {
        get
        {
            if (!string.IsNullOrEmpty(minDepositLabelRummy))
            {
                return minDepositLabelRummy;
            }

            return "Amount to deposit(Min ₹25)";
        }
    }

    /// <summary>
    /// Example: a maxDeposit of 0 gives 1000000, while 5000 stays 5000.
    /// </summary>
    public int MaxDeposit
    {
        get
        {
            if (maxDeposit <= 0)
            {
                return 1000000;
                       
            }
            return maxDeposit;
        }
    }
    public string MaxDepositLabel
    {
        get
        {
            if (!string.IsNullOrEmpty(maxDepositLabel))
            {
                return maxDepositLabel;
            }

            return $"Amount to deposit (Max ₹1000000)";
        }
    }
    /// <summary>
    /// Preset amount for the deposit box; any non-positive value becomes 100.
    /// </summary>
    public int DepositBoxVal
    {
        get
        {
            if (depositBoxVal <= 0)
            {
                return 100;
            }
            return depositBoxVal;
        }
    }

    /// <summary>
    /// Replaces every occurrence of both placeholders literally; for example, "Withdraw
    /// {currency}{amount}?" with 500 becomes "Withdraw ₹500?". The message must not be null, and
    /// its empty initializer simply yields an empty result.
    /// </summary>
    public string BuildWithdrawalConfirmationMessage(int mAmount)
    {
        
        return withdrawalConfirmationMessage.Replace("{currency}", "₹").Replace("{amount}", mAmount.ToString());
    }
    [Serializable]
    public class NormalPayout
    {
        public string title;
        public string subtitle;
        public string description;
        public int minDirectAmount;
        public string minAmountErrorMessage;
        public string maxAmountErrorMessage;
        public string confirmationBoxMessage;
    }
    public class UPIAppsData
    {
        public string name;
        public string package;
        public int sortOrder;
    }
}

public class StateData
{
    public int id { get; set; }
    public string name { get; set; }
    public int active { get; set; }
    public int rummyActive { get; set; }
    public string ansiAbbreviation { get; set; }
    public string isoAbbreviation { get; set; }
}

public class SceneManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake without a duplicate check, so the most recently awakened SceneManager is the
    /// one callers reach.
    /// </summary>
    public static SceneManager instance;
    [SerializeField] private List<GameScenes> gameScenes;

    #region  MonoBehaviour Called Functions 

    private void Awake()
    {
        instance = this;
        // Overwrites any list assigned in the inspector with the scenes from the shared prefab
        // container.
        gameScenes = PrefabsContainer.Prefabs.gameScene.GetPrefabsAsScenen();
    }

    #endregion

    #region Public Functions 

    /// <summary>
    /// Logs analytics events for the table join, then hides running games and spawns the in-game
    /// screen with a new GameData. A non-empty privateTableRoomCode logs the create-table event and
    /// becomes the socket table id; an empty one logs the join event.
    /// </summary>
    public void StartNewGame(RoomData roomData, string privateTableRoomCode="")
    {
        // This default stands for every non-cash mode, since only the Cash branch below reassigns
        // it.
        string eventName = "Points_Cash_Game_Initiated";
        if (roomData.gameMode == GameMode.Cash)
        {
            if (roomData.type == GameType.Point)
            {
                eventName = "Points_Cash_Game_Initiated";
            }
            else if (roomData.type == GameType.Deal)
            {
                eventName = "Deal_Cash_Game_Initiated";
            }
            else if (roomData.type == GameType.Pool)
            {
                eventName = "Pool_Cash_Game_Initiated";
            }
        }
        
        #region AppsFlyer Event Integration
        Dictionary<string, string> eventParameters = new Dictionary<string, string>
        {
            { "userId", PlayerDataManager.GetPlayerData().userId },
            { "userName", PlayerDataManager.GetPlayerData().userName },
            { "mode", roomData.gameMode+" "+roomData.gameOrpoint },
            { "type", roomData.type+" "+roomData.gameOrpoint },
            { "entry", UtilityScript.GetRound(roomData.entryFee) },
            { "players", roomData.players.ToString() },
        };
        AppsFlyerIntegration.instance.LogEvent("Table_Join", eventParameters);

        #endregion
        // True when the lobby's selected mode is not Practice and the total balance is below the
        // room's entry; for example, balance 40 against entry 50 gives true. It reads the lobby
        // selection, not roomData.gameMode.
        bool mIsPlayNotInitiated = LobbyUIManager.instance.GetSelectedMode() != GameMode.Practice && PlayerDataManager.GetPlayerData().GetTotalBalance() < roomData.GetEntryAmount()?true:false;
        #region Clevertap Event Integration 
        // Only cash point games and private tables get this second event; every other mode logs
        // Table_Join alone.
        if (roomData.gameMode == GameMode.Cash && roomData.type == GameType.Point)
        {
            Dictionary<string, string> eventDetails = new Dictionary<string, string>();
            eventDetails.Add("Identity",PlayerDataManager.GetPlayerData().userId);
            eventDetails.Add("Name",PlayerDataManager.GetPlayerData().userName);
            eventDetails.Add("Max_Players",roomData.players.ToString());
            eventDetails.Add("Point_Value",roomData.GetPointOrEntry().ToString());
            eventDetails.Add("Min_Entry",roomData.GetEntryAmount().ToString());
            eventDetails.Add("Play_Not_Initiated",mIsPlayNotInitiated?"Insufficient_balance" :"" );
            eventDetails.Add("Added_Game","No");
            CleverTapUnity.SharedInstance.LogEvent(eventName,eventDetails);
        }       
        else if (roomData.gameMode == GameMode.PrivateTable )
        {
            Dictionary<string, string> eventDetails = new Dictionary<string, string>();
            eventDetails.Add("Identity",PlayerDataManager.GetPlayerData().userId);
            eventDetails.Add("Name",PlayerDataManager.GetPlayerData().userName);
            eventDetails.Add("Max_Players",roomData.players.ToString());
            eventDetails.Add("Point_Value",roomData.GetPointOrEntry().ToString());
            eventDetails.Add("Min_Entry",roomData.GetEntryAmount().ToString());
            eventDetails.Add("Type_of_Game",roomData.type.ToString());
            eventDetails.Add("Play_Not_Initiated",mIsPlayNotInitiated?"Insufficient_balance" :"" );
            eventDetails.Add("Added_Game","No");
            // An empty room code logs the join event, and any non-empty code logs the create
            // event.
            CleverTapUnity.SharedInstance.LogEvent(
            string.IsNullOrEmpty(privateTableRoomCode)
                ? "Join_Private_Table"
                : "Create_Private_Table", eventDetails);
            
        }

        #endregion
        // Current games are hidden before the new in-game screen is spawned.
        GameManager.instance.HideAllGames();
        GameData gameData = new GameData( roomData);
        if (!string.IsNullOrEmpty(privateTableRoomCode))
        {
            gameData.SetSocketTableId(privateTableRoomCode);
        }

        gameData.isTableVisible = true;
        LoadScene((int)GameConstants.ScreenName.Scenes.InGame, new object[] { gameData });
    }
    /// <summary>
    /// Tournament entry skips analytics and table codes; the tour data goes into GameData alongside
    /// the room.
    /// </summary>
    public void StartNewTournament(RoomData roomData, TourData _tourData)
    {
        GameManager.instance.HideAllGames();
        GameData gameData = new GameData(roomData, _tourData);
        gameData.isTableVisible = true;
        LoadScene((int)GameConstants.ScreenName.Scenes.InGame, new object[] { gameData });
    }
    /// <summary>
    /// Calling LoadScene(id) with no extra arguments passes an empty array, not null, so the else
    /// branch runs only when null is passed explicitly. Any array, even an empty one, goes through
    /// CreateParameterObject.
    /// </summary>
    public void LoadScene(int id, params object[] parameters)
    {
        if (parameters != null)
        {
            SpawnScreen(id, UtilityScript.CreateParameterObject(parameters, null));
        }
        else
        {
            SpawnScreen(id, new ScreenParameters());
        }
    }

    #endregion

    #region Private Functions 

    /// <summary>
    /// Takes the first scene whose id matches. An unknown id spawns nothing and reports nothing.
    /// The prefab root must carry a ParametersHolder, because its parameters are set right after
    /// instantiation at the origin.
    /// </summary>
    private void SpawnScreen(int id, ScreenParameters parameters)
    {
        GameScenes gameScene = gameScenes.Find(o => o.id == id);
        if (gameScene != null)
        {
            GameObject.Instantiate(gameScene.scene, Vector3.zero, Quaternion.identity)
                .GetComponent<ParametersHolder>().SetParameters(parameters);
        }
    }

    #endregion
}

[System.Serializable]
public class GameScenes
{
    #region Fields

    public string gameId;
    public int id;
    public GameObject scene;

    #endregion

    #region Constructors

    public GameScenes()
    {
    }

    public GameScenes(int id, GameObject scene)
    {
        this.id = id;
        this.scene = scene;
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// The new object points at the same prefab; no GameObject is duplicated.
    /// </summary>
    public GameScenes Clone()
    {
        return new GameScenes {gameId = gameId, id = id, scene = scene};
    }

    #endregion
}
