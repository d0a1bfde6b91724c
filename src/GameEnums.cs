/*
 * Declares the shared enums and one two-callback interface used across the game for networking,
 * screen clicks, game modes, cards and web requests. Every enum except OtpScreenType is numbered
 * implicitly from 0 in declaration order. Inserting or reordering members therefore changes the
 * integer value of every later member wherever those values are stored, compared or sent.
 */
using System;

public enum ADDRESSFAM
{
    IPv4,
    IPv6
}

/// <summary>
/// Null is member 0, so an unset BetType field reads as Null rather than a real bet size.
/// </summary>
public enum BetType
{
    Null,
    Small,
    Medium,
    High
}

[Serializable]
public enum CardGroupType
{
    PureSequence,
    ImpureSequence,
    Set,
    Invalid
}

public enum ClickEvents
{
    Back,
    Profile,
    Withdraw,
    AddCash,
    Adhar,
    Pan,
    Bank,
    Points,
    Pool,
    Deal,
    HowToPlay,
    Filter,
    CashGame,
    PrivateTable,
    Tournament,
    ShareReferralCode,
    LoginWithFacebook,
    ChnagePassword,
    KYC,
    Logout,
    ChangeProfilePicture,
    Login,
    Register,
    ForgotPassword,
    Submit,
    ReSend,
    SFX,
    Vibrations,
    Group,
    Discard,
    Show,
    Drop,
    Sort,
    Settings,
    AddGame,
    LeaveTable,
    Practice,
    CreateRoom,
    JoinRoom,
    ChangeNumber,
    LoginViaOTP,
    LoginViaPassword,
    LoginWithGoogle,
    LogoutFacebook,
    LogoutGoogle,
    PrivacyPolicy,
    Email,
    Phone,
    ChooseImageFromGallary,
    MyTransactions,
    DOB,
    Share,
    Chat,
    AppleLogin,
    Notification,
    RightSideMenu,
    FAQ,
    ReferAFriend,
    ConnectPostman,
    ConnectWhatsapp,
    ConnectInstagram,
    ConnectFacebook,
    ConnectTwitter,
    CopyCodeBtn,
    InviteYourFriendsbtn,
    Notifications,
    MessageOk,
    Banner,
    PopupPromo,
    PayTM,
    CashFree,
    Gokwik,
    Wallet,
    DepositInfo,
    WinningInfo,
    BonusInfo,
    TelmeNexBonusInfo,
    EnterCode,
    UPI,
    Cross,
    ComingSoon,
    RegistrationOpen,
    Registered,
    PopupClose
}

/// <summary>
/// Medium is declared before Small, giving Medium 2, Small 3 and High 4, so comparing these values
/// as integers does not rank fees by size.
/// </summary>
public enum EntryFeeFilterType
{
    No,
    Free,
    Medium,
    Small,
    High,
    ALL
}

[Serializable]
public enum GameCategory
{
    Private,
    Online,
    Both
}

/// <summary>
/// Null is declared last, with value 4, so an uninitialised GameMode field defaults to Cash, not
/// Null.
/// </summary>
[Serializable]
public enum GameMode
{
    Cash,
    Practice,
    PrivateTable,
    Tournament,
    Null
}

/// <summary>
/// None has value 3, so a default GameType is Point.
/// </summary>
[Serializable]
public enum GameType
{
    Point,
    Pool,
    Deal,
    None
}

/// <summary>
/// An implementer must supply both parameterless callbacks.
/// </summary>
public interface NavigationClickListner
{
    void OnTabKeyDown();
    void OnEnterKeyDown();
}

/// <summary>
/// This is the only enum with explicit values, so Registration is 4 and Login is 5. An int 0 cast
/// to this type matches neither member.
/// </summary>
public enum OtpScreenType
{
    Registration = 4,
    Login = 5
}

/// <summary>
/// Null is value 2, so an unset PlayerAction reads as PickCard.
/// </summary>
[Serializable]
public enum PlayerAction
{
    PickCard,
    Discard,
    Null
}

public enum PrizesFilterType
{
    Cash,
    TicketCash
}

public enum RegistrationType
{
    standard,
    facebook,
    google,
    apple
}

public enum RequestEvents
{
    JOIN_ROOM,
    PICK_CARD,
    DISCARD,
    LEAVE_TABLE,
    SHOW_CARD,
    SUBMIT_ALL_CARDS,
    DROP_GAME,
    GET_DISCARDED_CARD_DETAILS,
    SEND_REJOIN_REQUEST,
    SEND_MESSAGE,
    TAKE_SEAT
}

[Serializable]
public enum ScreenLayer
{
    Layer_1,
    Layer_2,
    Layer_3,
    Layer_4,
    Layer_5
}

/// <summary>
/// NULL is the last of 29 members, with value 28, so an unset SocketEvents field holds CONNECT (0),
/// not NULL.
/// </summary>
public enum SocketEvents
{
    CONNECT,
    DISCONNECT,
    PLAYER_OBJECT,
    ON_TURN_CHANGE,
    MATCH_MAKING_COUNT_DOWN,
    PLAYER_TURN_COUNT_DOWN,
    JOKER_CARD_DETAILS,
    SHOW_CARD_TIME,
    TABLE_RESULT,
    NEXT_ROUND_COUNT_DOWN,
    GAME_OVER_COUNT_DOWN,
    DISCARDED_CARD_DATA,
    BOTS_DETAILS,
    ON_RECONNECTED,
    TOSS_DATA,
    TOSS_TIMER,
    ON_CHAT_RESPONSE_FOUND,
    ON_RE_JOIN_SCCESS,
    ON_PRIVATE_ROOM_DETAILS_FOUND,
    ON_REMATCH_TIMER_FOUND,
    ON_REMATCH_DETAILS_FOUND,
    ON_FORCE_LEFT_RESPONSE_FOUND,
    ON_LAST_ROUND_RESULT_FOUND,
    CHECK_CORRECT_SHOW_COUNT_DOWN,
    JOIN_ROOM_MESSAGE_FOUND,
    MATCH_DETAILS_TEST,
    TOURNAMENT_START_TIMER,
    TOURNAMENT_ROUND_DETAILS,
    NULL
}

/// <summary>
/// NULL is value 5, so the default state is Connecting.
/// </summary>
[Serializable]
public enum SocketState
{
    Connecting,
    WaitingForOpponent,
    Game_Running,
    InitializingCards,
    ReConnecting,
    NULL
}

[Serializable]
public enum SoundType
{
    Click,
    CardMove,
    CardShuffle,
    TurnStart,
    TimeEnd
}

/// <summary>
/// Club is 0 and Spade is 3 here, while CardModel's JSON suit codes run Spade 1, Heart 2, Diamond
/// 3, Club 4. Casting a server code straight to Suit is therefore wrong: code 1 would give Diamond.
/// Joker (4) is never produced by that mapping.
/// </summary>
[Serializable]
public enum Suit
{
    Club,
    Diamond,
    Heart,
    Spade,
    Joker
}

public enum TableCardType
{
    Deck,
    Discards,
    Finish,
    WildJoker
}

public enum TournamentType
{
    ComingSoon,
    RegistrationOpen,
    Registered
}

[Serializable]
public enum WebRequestKey
{
    Registration,
    ResendOTP,
    ForgotPassword,
    ChangePassword,
    LoginViaPassword,
    LoginViaOTP,
    GenerateAPIToken,
    UpdateState,
    Logout,
    SetPlayerProgress,
    GetPlayerProgress,
    GetUserDetails,
    GetReferralCode,
    MyTransactions,
    UserProfileUpload,
    GetWalletData,
    GetRoomDetails,
    PromotionListing,
    ValidatePromotion,
    GetOrderIdPaytm,
    GetOrderIdCashfree,
    GetOrderIdGokwik,
    GetConfig,
    SessionValidation,
    WithdrawCash,
    WithdrawConfirmation,
    VerifyPaytmTxn,
    VerifyCashfreeTxn,
    VerifyGokwikTxn,
    GetSettings,
    PhonePe,
    VerifyPhonePe,
    ChangeVerifyEmailPhone,
    UploadPanDoc,
    UploadBankDoc,
    SubmitKycDetails,
    QuickKYC,
    LoginUsingDeepLinkToken,
    GetPermittedState,
    Tournaments,
    TournamentJoin,
    TournamentWithdraw,
    TakeSeat,
    Waitlist,
    TournamentStructure,
    TournamentJoinedPlayers,
    TournamentDetails,
    Deposit,
    DepositComplete
}

[Serializable]
public enum WebRequestMethod
{
    Get,
    Post,
    PostWithFormData,
    GetTexture
}
