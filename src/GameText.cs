/*
 * Central store of display text and key strings, grouped into nested structs that act only as name
 * scopes, plus one shared static TournamentMasterData object. Every member except that object is a
 * const, so the compiler copies each value into the code that uses it, and changing a value means
 * rebuilding whatever references it. Many messages are fragments that callers finish by appending
 * a number, name or time, so trailing spaces and punctuation in those values are part of the
 * layout.
 */
using BestHTTP.SocketIO;
using Newtonsoft.Json;
using UnityEngine;
using BestHTTP.SocketIO.Events;
using UnityEngine.UI;

public static class GameText
{
    /// <summary>
    /// The one mutable member is a single instance created when GameText is first touched and
    /// shared by every reader. Assigning a new object here changes what every later read of the
    /// field returns.
    /// </summary>
    public static TournamentMasterData tournamentMasterData = new TournamentMasterData();

    /// <summary>
    /// The withdrawal limit messages in Validations write the same sign into their own text, so
    /// changing this constant leaves those two strings as they are.
    /// </summary>
    public const string RUPESS_SIGN = "₹";
	/// <summary>
	/// These are plain labels, and nothing in this class picks between them.
	/// </summary>
	public const string STAGING = "STAGING";
	public const string PRODUCTION = "PRODUCTION";
    /// <summary>
    /// Labels for card group kinds; the member Sequene holds the text "Sequence".
    /// </summary>
    public struct Cards
    {
        public const string Pure_Sequence = "Pure Sequence";
        public const string Sequene = "Sequence";
        public const string Set = "Set";
        public const string Invalid = "Invalid";
        public const string Jokers = "Jokers";
    }

    public struct GamePlay
    {
        public const string PointValue	= "Point Value";
        public const string EntryFee = "Entry Fee";
        public const string MinEntry = "Min Entry";
        public const string Prize = "Prize";
        public const string Free = "Free";
        public const string Winnings = "Winnings";
        public const string Point = "Point";
        public const string Pool = "Pool";
        public const string Deal = "Deal";
        public const string Score = "Score";
        /// <summary>
        /// Both OTP prefixes open a parenthesis and end in a space without closing it, so the code
        /// that appends the number or address must also add the closing parenthesis.
        /// </summary>
        public const string OTP_Sent_To_Mobile = "(OTP sent to your mobile number : ";
        public const string OTP_Sent_To_Email = "(OTP sent to your mail: ";
    }
    /// <summary>
    /// Help texts describing the three wallet balances and the bonus restriction.
    /// </summary>
    public struct General
    {
        public const string depositInfo = "Money added by you which can be used to join any contests or challenges.  You cannot withdraw this.";
        public const string winningInfo = "Money you can instantly withdraw or use to join any contests or challenges.";
        public const string bonusInfo = "Money you can use to join any Public contests or challenges. You cannot withdraw this.";
        public const string telmeNexFantasy = "Bonus earned from TelmeNexFantasy cannot be used on this app.";
    }
    /// <summary>
    /// Each value equals its member name, ribbonURL included with its lower-case start, so these
    /// read as lookup keys rather than on-screen text. Changing a value changes the key; renaming
    /// the member does not.
    /// </summary>
    public struct ImageUrlType
    {
        public const string MainMenuBannerURL = "MainMenuBannerURL";
        public const string PopupURL = "PopupURL";
        public const string RegistrationBannerURL = "RegistrationBannerURL";
        public const string LoginBannerURL = "LoginBannerURL";
        public const string ribbonURL = "ribbonURL";
    }
    /// <summary>
    /// Headings and verification status labels; the text of UnVerified is "Unverified" with a
    /// lower-case v.
    /// </summary>
    public struct KYC
    {
        public const string kycDetails = "KYC Details";
        public const string phoneDetails = "Phone Details";
        public const string mailDetails = "Mail Details";
        public const string PanDetails = "Pan Details";
        public const string BankDetails = "Bank Details";
        public const string Change = "Change";
        public const string Verified = "Verified";
        public const string UnVerified = "Unverified";
        public const string Verify = "Verify";
    }
    
    public struct Loading
    {
        /// <summary>
        /// This has the same text as Message.Connecting but is a separate constant, so editing one
        /// does not change the other.
        /// </summary>
        public const string Connecting = "Connecting...";
    }
    public struct Message
    {
        public const string Match_Details_not_Found = "This table is closed. Please join another game table from lobby";
        public const string Connecting = "Connecting...";
        /// <summary>
        /// The limits of 3 tables here, 5 minutes in the next line and 6 groups below are written
        /// into the text only. If the enforced limits change, these strings must be edited by hand
        /// to match.
        /// </summary>
        public const string You_cannot_Add_more_than_3_tables = "You cannot add more than 3 tables";
        public const string You_have_reach_maximum_number_of_Resend_Otp = "Your max attempts has reached. Please try again after 5 minutes";
        public const string Are_Sure_Exit = "Are you sure you want to exit?";
        public const string Are_Sure_You_Want_To_Leave = "Are you sure you want to leave this table?";
        public const string Are_Sure_To_Show = "Are you sure you want to show?";
        public const string Are_Sure_To_Drop = "Are you sure you want to drop this game?";
        public const string You_Cannot_Make_More_Than_6_Groups = "Sorry, you cannot have more than 6 groups";
        public const string Dont_Have_Sufficient_Coins = "Recharge your wallet now to play.";
        public const string Are_Sure_To_Logout = "Are you sure you want to logout?";
        public const string Connection_Lost_Do_Want_To_Re_connect = "Unable to connect Please check your internet connection and retry";
        public const string AuthonticationFailed = "Authentication failed please login again to continue";
        public const string You_Cannot_Initiate_Withdrawal_Until_KYC_Verified = "You need KYC approval to initiate withdrawals.";
        public const string You_dont_have_amount_to_withdraw = "You don't have amount to withdraw";
        /// <summary>
        /// Starts with a space, which is part of the displayed text.
        /// </summary>
        public const string Opponent_is_arranging_his_cards_to_declare_please_wait = " Opponent is arranging his cards to declare, please wait.";
        public const string Yes = "Yes";
        public const string No = "No";
        public const string Ok = "Ok";
        public const string Retry = "Retry";
        public const string Cancel = "Cancel";
        /// <summary>
        /// This button label has no space, unlike the other two-word labels here.
        /// </summary>
        public const string ContactUs = "ContactUs";
        public const string Login = "Login";
        public const string VerifyKyc = "Verify KYC";
        public const string AddCash = "ADD CASH";
        public const string JoinTournament = "How would you like to join this Tournament?";
        public const string WaitList = "You are in WaitList. Do you want to join?";
        public const string JoinedWaitList = "You have joined the WaitList.";
        public const string Exciting_Tournaments = "We're working on some exciting tournaments. Stay tuned!";
        public const string InsufficientFund = "Insufficient Fund";
        public const string WithdrawTournament = "Are you sure you want to Withdraw this Tournament?";
        /// <summary>
        /// The \n puts the closing question on its own line below the warning.
        /// </summary>
        public const string The_tournament_has_already_started = "The tournament has already started. If you leave now you will be automatically dropped in the remaining games. You will able to join the table by clicking on Take Seat Button.\nAre you sure you want to leave the table?";
        public const string Please_wait_for_all_players_to_declare = "Please wait for all the players to declare.";
        public const string You_have_qualified_for_the_next = "You have qualified for the next round";
        public const string Not_qualified_for_next_round = "You have not qualified for the next round";
        /// <summary>
        /// Ends with "= " so the estimated time can be appended directly.
        /// </summary>
        public const string Please_wait_for_other_to_join = "Please wait for other to join you on this table.\n Estimated time for next round to start = ";
        public const string won_message = "Congratulations, You have Won.";
        /// <summary>
        /// Has no trailing space or colon, so whoever appends the rank number supplies the
        /// separator.
        /// </summary>
        public const string runner_up = "You have finished with Rank";
        public const string tournamentInitiatingMessage = "Tournament is about to start. Please take seat again.";
        public const string tournamentCancelMessage = "Tournament is cancelled. Please join another tournament.";
        /// <summary>
        /// The only non-string member of Message; its unit is decided by the code that uses it.
        /// </summary>
        public const int tournamentWaitTimer = 30;
        public const string tournamentListMsg = "No tournament found!";
        
    }

    /// <summary>
    /// Key strings whose values differ from their member names; for example, Pan_Number holds
    /// "UserPanNumber". The value, not the name, is the key.
    /// </summary>
    public struct Pref
    {
        public const string Pan_Number = "UserPanNumber";
        public const string Bank_Acc_Number = "BankAccNumber";
    }
    public struct Result
    {
        /// <summary>
        /// Result labels: FirstDrop and MiddleDrop are written without spaces, while Droppped holds
        /// "Dropped".
        /// </summary>
        public const string WrongShow = "Wrong Show";
        public const string Win = "Win";
        public const string Lost = "Lost";
        public const string FirstDrop = "FirstDrop";
        public const string MiddleDrop = "MiddleDrop";
        public const string Droppped = "Dropped";
        /// <summary>
        /// These four countdown lead-ins have no trailing space or colon, so the caller adds the
        /// separator before the time.
        /// </summary>
        public const string NextMatchStartsIn = "Next match starting in";
        public const string NextRoundIn = "Next round will start in";
        public const string NextDealIn = "Next deal will start in";
        public const string GameOverIn = "Game will over in";
    }
    public struct TableText
    {
        public const string WaitingForOpponent = "Waiting for opponent";
        public const string ArrangeCards = "Arrange your cards in sequence";
        public const string OpponentNotFound = "Opponent not found";
        /// <summary>
        /// Starts in lower case without a subject, so it reads as the end of a sentence and needs a
        /// name placed before it.
        /// </summary>
        public const string WonToss = "has won toss and will play first";
    }
    public struct Tournament
    {
        /// <summary>
        /// Both registration prefixes end with a space for a time to be appended.
        /// Next_Round_Will_Start ends with "~", so the value follows the tilde directly.
        /// </summary>
        public const string RegistrationOpens = "Registration Opens at ";
        public const string RegistrationCloses = "Registration Closes at ";
        public const string Next_Round_Will_Start = "Next round will start in ~";
    }
    public struct UPIApps
    {
        /// <summary>
        /// Shown when the device offers no UPI payment app.
        /// </summary>
        public const string upiAppNotFound = "No UPI apps found on your device.";
    }
    public struct Validations
    {
        public const string All_Fields_Are_Require = "All fields are required";
        public const string Please_enter_valid_email = "Please enter valid email";
        public const string Please_enter_valid_mobile = "Please enter valid mobile no";
        public const string Password_must_be_atleast_8 = "Password must contains atleast 8 characters";
        public const string Password_does_not_matched = "Password does not matched";
        public const string Please_enter_OTP = "Please enter OTP";
        public const string Please_enter_valid_pan = "Please enter valid pan details";
        public const string Please_enter_valid_name = "Please enter valid name";
        public const string Please_enter_your_DOB = "Please enter your DOB";
        public const string Please_upload_pan_card_image = "Please upload pan card image";
        public const string Please_upload_document_image = "Please upload document image";
        public const string Please_select_Document_Type = "Please select document type";
        public const string Account_no_does_not_Matched = "Account no does not matched";
        public const string Please_Enter_Mobile_Email_and_Password = "Please enter mobile number,email and password";
        public const string Please_Enter_Mobile_and_Password = "Please enter mobile number and password";
        /// <summary>
        /// The 1 mb limit is stated in text only; changing the enforced size limit needs a matching
        /// edit here.
        /// </summary>
        public const string Image_Size_Should_Be_Less_Than_1Mb = "Image size should be less than 1 mb";
        public const string From_Date_Should_Be_Less_Than_To_Date = "From date should be lesss than to date";
        /// <summary>
        /// Both withdrawal limit messages end with the rupee sign and a space, so the amount is
        /// appended straight after.
        /// </summary>
        public const string Maximum_Withdrawal_is = "Maximum withdrawal amount is ₹ ";
        public const string Minimum_withdrawal_limit_is = "Minimum withdrawal limit is ₹ ";
        public const string Please_enter_amount_for_withdrawal = "Please enter amount for withdrawal";
        public const string Please_enter_room_code = "Please enter room code";
        public const string filename_cannot_have_multiple_extension = "Filename cannot have multiple extension";
    }
    public struct Web
    {
        /// <summary>
        /// Generic network error texts; Default_Error covers a missing server response.
        /// </summary>
        public const string No_Internet = "Internet connection not found";
        public const string Initialization_Error = "Initialization error";
        public const string Default_Error = "Server response not found";
    }
}
