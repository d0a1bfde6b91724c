/*
 * Holds analytics event names and property keys as string constants. Event names sit at class
 * level, and the keys that go with them are grouped into nested structs such as Payment, User,
 * Wallet, Game and Room. The structs hold nothing but constants, so they act only as name groups,
 * read as CT_Event.User.Email. Renaming a constant only affects callers, while changing its string
 * changes the name that gets recorded.
 */
using UnityEngine;

public class CT_Event
{
    //Clever Tap

    //Registration Events
    public const string Login = "Login";
    public const string Logout = "Logout";

    public const string Logout_Time = "Logout_Time";
    public const string SignUp = "SignUp";

    public const string STATE_UPDATED = "State_Updated";

    //Payment Success Events
    public const string ADD_CASH_INITIATED = "Add_Cash_Initiated";
    public const string ADD_CASH_SUCCESSFUL = "Add_Cash_Successful";
    public const string ADD_CASH_PENDING = "Add_Cash_Pending";
    public const string ADD_CASH_FAILED = "Add_Cash_Failed";
    public const string ADD_CASH_WITH_DETAILS = "Add_Cash_With_Details";

    public struct Payment
    {
        public const string PackageName = "PackageName";
        public const string Amount = "Amount";
        public const string PromoCode = "PromoCode";

        public const string PaymentMethod = "Payment_Method";
    }


    //User
    public struct User
    {
        /// <summary>
        /// Keys here mix casing styles (Name, firstName, Last_Login). Each string is sent exactly
        /// as written, so its casing has to be kept when adding or matching keys.
        /// </summary>
        public const string Identity = "Identity";
        public const string Name = "Name";
        public const string firstName = "firstName";
        public const string lastName = "lastName";
        public const string Email = "Email";
        public const string Phone = "Phone";
        public const string LoginType = "LoginType";
        public const string RegistrationType = "RegistrationType";
        public const string Gender = "Gender";
        public const string DOB = "DOB";
        public const string Country = "Country";
        public const string State = "State";
        public const string Last_Login = "Last_Login";
        public const string panNumber = "Pan_Numnber";
    }


    //User Wallet Event
    public struct Wallet
    {
        public const string Available_Balance = "Available_Balance";
        public const string Withdrawal_Balance = "Withdrawal_Balance";
        public const string Deposit_Balance = "Deposit_Balance";
        public const string Bonus_Balance = "Bonus_Balance";
        public const string TelmeNex_Bonus_Balance = "TelmeNex_Bonus_Balance";
    }


    //Game Entry Events
    public const string POINTS_CASH_GAME_INITIATED = "Points_Cash_Game_Initiated";
    public const string POOL_CASH_GAME_INITIATED = "Pool_Cash_Game_Initiated";
    public const string DEAL_CASH_GAME_INITIATED = "Deal_Cash_Game_Initiated";


    //Game Exit Events
    public const string POINTS_CASH_GAME_COMPLETED = "Points_Cash_Game_Completed";
    public const string POOL_CASH_GAME_COMPLETED = "Pool_Cash_Game_Completed";
    public const string DEAL_CASH_GAME_COMPLETED = "Deal_Cash_Game_Completed";
    public const string PRACTICE_GAME_COMPLETED = "Practice_Game_Completed";
    /// <summary>
    /// Unlike its neighbours, this value is upper case and matches the constant name exactly.
    /// </summary>
    public const string PRIVATE_TABLE_COMPLETED = "PRIVATE_TABLE_COMPLETED";

    public const string CREATE_PRIVATE_TABLE = "Create_Private_Table";
    public const string JOIN_PRIVATE_TABLE = "Join_Private_Table";

    //How To Play Screen
    public const string HOW_TO_PLAY = "How_To_Play";

    //User Verification Events
    public const string VERIFY_EMAIL_INITIATED = "Verify_Email_Initiated";
    public const string VERIFY_EMAIL_COMPLETE = "Verify_Email_Complete";

    /// <summary>
    /// A nested type can't share a member's name in the same class, so this constant rules out a
    /// struct called KYC; the matching detail keys live in KYC_Detail.
    /// </summary>
    public const string KYC = "KYC";

    //Main Menu Banners
    public const string BANNER_CLICKED = "Banner_Clicked";

    //User Game View
    public struct Game
    {
        public const string Table_Dropped = "Table_Dropped";
        public const string Player_Status = "Player_Status";

        public const string Amount_Won = "Amount_Won";
        public const string Amount_Lost = "Amount_Lost";

        public const string Added_Game = "Added_Game";

        public const string Round = "Round";

    }


    //Room Creation Details
    public struct Room
    {
        public const string MaxPlayers = "Max_Players";
        public const string PointValue = "Point_Value";
        public const string MinEntry = "Min_Entry";


        public const string Play_Not_Initiated = "Play_Not_Initiated";
        public const string Insufficient_balance = "Insufficient_balance";

        public const string Type_of_Game = "Type_of_Game";

    }

    //Main Menu Screen
    public struct Screen
    {
        /// <summary>
        /// Inside CT_Event the name Screen resolves to this struct rather than UnityEngine.Screen,
        /// so any code added here must spell out UnityEngine.Screen. How_To_Play and Refer_Now hold
        /// the same strings as HOW_TO_PLAY and REFER_NOW.
        /// </summary>
        public const string Clicked = "Clicked";
        public const string How_To_Play = "How_To_Play";
        public const string Refer_Now = "Refer_Now";
    }

    //Withdraw
    public struct Withdrawal
    {
        /// <summary>
        /// These keys are all lower case, unlike most keys in the other groups.
        /// </summary>
        public const string amount = "amount";
        public const string is_success = "is_success";
        public const string date = "date";
        public const string method = "method";
    }

    public const string REFER_NOW = "Refer_Now";

    public struct Banner
    {
        public const string click_link = "click_link";
    }

    //KYC Events

    public const string WITHDRAW_MADE = "Withdraw_Made";


    public struct KYC_Detail
    {
        public const string Email_Verification_Status = "Email_Verification_Status";
        public const string Pan_Verification_Status = "Pan_Verification_Status";
        public const string Bank_Verification_Status = "Bank_Verification_Status";
        public const string is_KYC_All_Complete = "is_KYC_All_Complete";
    }


    /// <summary>
    /// The three mini KYC names and EVENT_NAME use spaces where the other values use underscores.
    /// </summary>
    public const string MINI_KYC_INITIATED = "Mini Kyc Initiated";
    public const string MINI_KYC_TERMINATED = "Mini Kyc Terminated";
    public const string MINI_KYC_COMPLETED = "Mini Kyc Completed";

    public const string EVENT_NAME = "Event Name";


}
