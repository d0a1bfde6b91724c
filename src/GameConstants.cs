/*
 * Central static holder for the client's shared settings and lookup tables: mutable global flags
 * and config objects, screen-scaling math, enums that number screens and scenes, maps from event
 * and request enums to socket message names, payment-callback parsing and URL builders, service
 * URLs, and fixed timing and gameplay limits. Most members are constants or pure switches. The
 * mutable state is the static fields, which any caller can read or overwrite at run time.
 * ResolutionDetails is the one part with a call order: LoadScreenFactors and UpdateSafeArea must
 * run before their outputs are read, or the defaults remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable IDE1006 // Naming Styles
public static class GameConstants
{
    /// <summary>
    /// Both config objects are created at type initialization, so they are non-null unless a caller
    /// assigns null. Loading code can either replace an instance or fill it in place.
    /// </summary>
    public static GameConfig GameConfig = new GameConfig();
    public static TournamentMasterData tournamentMasterData = new TournamentMasterData();
    /// <summary>
    /// Null until some caller assigns it, so readers should allow for null or empty.
    /// </summary>
    public static string ForceExitPopupMessage;
    public static bool isStaging = false;
    public static bool IsShowFakeOnlinePlayers = true;

    public static bool IsArrangeRoomsBasedOnOnlinePlayerCount = false;
    public static bool IsShowActivePlayersOnRooms = false;
    
    /// <summary>
    /// Holds the reference resolutions for landscape and portrait layouts and the values derived
    /// from the device screen. All fields here are static, so the results of one call are visible
    /// everywhere.
    /// </summary>
    public static class ResolutionDetails
    {
        public static Vector2 HORIZONTAL_BASE_RESOLUTION = new Vector2(2230f, 1080f);

        public static Vector2 VERTICAL_BASE_RESOLUTION = new Vector2(1080f, 2230f);

        /// <summary>
        /// Stays the zero vector until LoadScreenFactors runs. After that it is always stored with
        /// a width no smaller than its height.
        /// </summary>
        public static Vector2 HORIZONTAL_CURRENT_RESOLUTION;

        public static float VERTICAL_CANVAS_SCALER_VALUE = 0f;

        /// <summary>
        /// Unlike the vertical value, this is a const and cannot be changed at run time.
        /// </summary>
        public const float HORIZONTAL_CANVAS_SCALER_VALUE = 0f;

        /// <summary>
        /// Starts at 1 and is replaced only when UpdateSafeArea is called.
        /// </summary>
        public static float SafeAreaFactor = 1f;
        /// <summary>
        /// Takes the left inset of Screen.safeArea as a fraction of the screen width and halves it
        /// when positive. For a 2400-pixel-wide screen whose safe area starts at x = 120, the
        /// result is 120 / 2400 = 0.05, halved to 0.025. A device with no left inset gives 0, which
        /// is kept, so after the first call the default of 1 no longer applies.
        /// </summary>
        public static void UpdateSafeArea()
        {
            SafeAreaFactor = Screen.safeArea.x / Screen.width;
            if (SafeAreaFactor > 0)
            {
                SafeAreaFactor /= 2;
            }
        }
        /// <summary>
        /// Normalizes the given size to landscape and stores it. It then compares the size's
        /// height-to-width ratio with the 2230 by 1080 base ratio of about 0.484 to choose 1 or 0
        /// for the vertical scaler value.
        /// </summary>
        public static void LoadScreenFactors(Vector2 currentResolution)
        {
            // Swapping makes portrait input behave like its landscape form, so 1080 by 1920 is
            // treated as 1920 by 1080. The parameter is a struct copy, so the caller's value is
            // not changed.
            if (currentResolution.y > currentResolution.x)
            {
                var swap = currentResolution.x;
                currentResolution.x = currentResolution.y;
                currentResolution.y = swap;
            }
            HORIZONTAL_CURRENT_RESOLUTION = currentResolution;
            float baseRatio = HORIZONTAL_BASE_RESOLUTION.y / HORIZONTAL_BASE_RESOLUTION.x;
            float currentRatio = currentResolution.y / currentResolution.x;
            // A 1920 by 1080 screen gives 1080 / 1920 = 0.5625, which is above 0.484, so the value
            // becomes 1. A 2400 by 1080 screen gives 0.45, so it becomes 0. An exact tie also
            // falls to 0.
            if (currentRatio > baseRatio)
            {
                VERTICAL_CANVAS_SCALER_VALUE = 1f;
            }
            else
            {
                VERTICAL_CANVAS_SCALER_VALUE = 0f;
            }
        }
    }

    /// <summary>
    /// Every enum member has an explicit number, so reordering or inserting members does not change
    /// values already in use. MainMenu and InGame each have their own Message, Loading and
    /// TournamentMessage entries with different numbers.
    /// </summary>
    public class ScreenName
    {
        public enum InGame
        {
            Message = 0,
            Loading = 1,
            CardSubmission = 2,
            Result = 3,
            Settings = 4,
            OpenDeckHistory = 5,
            AddGame = 6,
            Chat = 7,
            IntermediateMessage = 8,
            TournamentStartScreen = 9,
            TournamentMessage = 10
        }

        public enum MainMenu
        {
            Lobby = 0,
            Registration = 1,
            Message = 2,
            PrivateTable = 3,
            Profile = 4,
            KYC = 5,
            AddCash = 6,
            WithdrawCash = 7,
            Loading = 8,
            MyTransactions = 9,
            ForceUpdate = 10,
            SelectYourState = 11,
            RightSideMenu = 12,
            ReferAFriend = 13,
            Notifications = 14,
            Wallet = 15,
            TournamentMessage = 16
        }

        public enum Registration
        {
            Register = 0,
            LoginViaPassword = 1,
            OTPVerification = 2,
            LoginViaOTP = 3,
            ForgotPassword = 4,
            SocialLogin = 5,
        }
        public enum Scenes
        {
            MainMenu = 0,
            InGame = 1,
        }
    }
    /// <summary>
    /// Two one-way maps from enum values to the string names used on the socket connection. Any
    /// value not listed in a switch yields an empty string rather than an error, so adding an enum
    /// member needs a matching case here.
    /// </summary>
    public struct Socket
    {
        /// <summary>
        /// Event names that are coming as data response from web socket server
        /// </summary>
        public static string GetEventName(SocketEvents eventName)
        {
            switch (eventName)
            {
                case SocketEvents.PLAYER_OBJECT:
                    return "playerObject";
                case SocketEvents.ON_TURN_CHANGE:
                    return "remainingCardsAndTurn";
                case SocketEvents.MATCH_MAKING_COUNT_DOWN:
                    return "waitingCountdown";
                case SocketEvents.PLAYER_TURN_COUNT_DOWN:
                    return "cardDropTimeCount";
                case SocketEvents.JOKER_CARD_DETAILS:
                    return "jocker";
                case SocketEvents.SHOW_CARD_TIME:
                    return "showCardTime";
                case SocketEvents.TABLE_RESULT:
                    return "tableResults";
                case SocketEvents.NEXT_ROUND_COUNT_DOWN:
                    return "nextRoundTime";
                case SocketEvents.GAME_OVER_COUNT_DOWN:
                    return "gameOverTime";
                // "getDiscardDetails" is also the request name for GET_DISCARDED_CARD_DETAILS, and
                // "sendMessage" appears in both maps. In each case the outgoing request and the
                // incoming reply share one event name.
                case SocketEvents.DISCARDED_CARD_DATA:
                    return "getDiscardDetails";
                case SocketEvents.BOTS_DETAILS:
                    return "getBotPoints";
                case SocketEvents.ON_RECONNECTED:
                    return "userReconnectMsg";
                case SocketEvents.TOSS_DATA:
                    return "tosData";
                case SocketEvents.TOSS_TIMER:
                    return "tosTimer";
                case SocketEvents.ON_CHAT_RESPONSE_FOUND:
                    return "sendMessage";
                case SocketEvents.ON_RE_JOIN_SCCESS:
                    return "userReJoin";
                case SocketEvents.ON_PRIVATE_ROOM_DETAILS_FOUND:
                    return "getPrivateRoomDetails";
                case SocketEvents.ON_REMATCH_TIMER_FOUND:
                    return "rematchTimer";
                case SocketEvents.ON_REMATCH_DETAILS_FOUND:
                    return "reMatchDetails";
                case SocketEvents.ON_FORCE_LEFT_RESPONSE_FOUND:
                    return "forceLeft";
                case SocketEvents.ON_LAST_ROUND_RESULT_FOUND:
                    return "oldMatchResult";
                case SocketEvents.CHECK_CORRECT_SHOW_COUNT_DOWN:
                    return "showTime";
                case SocketEvents.JOIN_ROOM_MESSAGE_FOUND:
                    return "joinRoomMessage";
                case SocketEvents.MATCH_DETAILS_TEST:
                    return "getMatchData";
                case SocketEvents.TOURNAMENT_START_TIMER:
                    return "tournamentStartTimer";
                case SocketEvents.TOURNAMENT_ROUND_DETAILS:
                    return "tournamentRoundDetails";
            }

            // Reached for any enum value that has no case above.
            return "";
        }

        /// <summary>
        /// Emit request event
        /// </summary>
        public static string GetRequestEvent(RequestEvents requestEvents)
        {
            switch (requestEvents)
            {
                case RequestEvents.JOIN_ROOM:
                    return "joinRoom";
                case RequestEvents.PICK_CARD:
                    return "getCard";
                case RequestEvents.DISCARD:
                    return "dropCard";
                case RequestEvents.LEAVE_TABLE:
                    return "leftFromTable";
                case RequestEvents.SHOW_CARD:
                    return "showCards";
                case RequestEvents.SUBMIT_ALL_CARDS:
                    return "sendShowCards";
                case RequestEvents.DROP_GAME:
                    return "dropRound";
                case RequestEvents.GET_DISCARDED_CARD_DETAILS:
                    return "getDiscardDetails";
                case RequestEvents.SEND_REJOIN_REQUEST:
                    return "userReconnect";
                case RequestEvents.SEND_MESSAGE:
                    return "sendMessage";
                case RequestEvents.TAKE_SEAT:
                    return "takeSeat";
            }

            return "";
        }
    }
    /// <summary>
    /// Reads gateway redirect URLs to decide success or failure, collects their status parameters,
    /// and builds the URLs that open each add-cash page. Each method branches on the ClickEvents
    /// value and falls through to a default for any other value.
    /// </summary>
    public struct AddCashConstants
    {
        private const string Paytm_TXN_FAIL = "TXN_FAILURE";
        private const string Gokwik_TXN_FAIL = "FAILED";
        public const string Generic_TXN_SUCCESS = "Transaction Successful!";
        public const string Generic_TXN_FAIL = "Transaction Failed!";
        private const string Paytm_TXN_SUCCESS = "TXN_SUCCESS";
        private const string Cashfree_TXN_SUCCESS = "SUCCESS";
        private const string Gokwik_TXN_SUCCESS = "SUCCESS";
        private const string UPI_STATUS = "Status";
        private const string UPI_SUCCESS = "SUCCESS";
        private const string UPI_PENDING = "PENDING";

        /// <summary>
        /// Success means the gateway's status parameter contains the success marker as a substring.
        /// Request types other than the three handled return false.
        /// </summary>
        public static bool IsTransacationSuccess(string url, ClickEvents requestType)
        {
            if (requestType == ClickEvents.PayTM)
            {
                return (UtilityScript.GetParamFromURL(url, "STATUS").Contains(Paytm_TXN_SUCCESS));
            }
            if (requestType == ClickEvents.CashFree)
            {
                return (UtilityScript.GetParamFromURL(url, "txStatus").Contains("SUCCESS"));
            }
            if (requestType == ClickEvents.Gokwik)
            {
                return (UtilityScript.GetParamFromURL(url, "status").Contains("SUCCESS"));
            }
            return false;
        }
        /// <summary>
        /// Failure is judged differently per gateway. In the first branch the status must contain
        /// the failure marker, while in the other two any non-empty status that lacks "SUCCESS"
        /// counts as failure. An empty or missing status returns false, so a URL can be reported as
        /// neither success nor failure.
        /// </summary>
        public static bool IsTransacationFailed(string url, ClickEvents requestType)
        {
            if (requestType == ClickEvents.PayTM)
            {
                string paytmTxnStatus = UtilityScript.GetParamFromURL(url, "STATUS");
                return (!string.IsNullOrEmpty(paytmTxnStatus) && paytmTxnStatus.Contains(Paytm_TXN_FAIL));
            }
            if (requestType == ClickEvents.CashFree)
            {
                string cashfreeTxnStatus = UtilityScript.GetParamFromURL(url, "txStatus");
                return (!string.IsNullOrEmpty(cashfreeTxnStatus) && !cashfreeTxnStatus.Contains("SUCCESS"));
            }
            if (requestType == ClickEvents.Gokwik)
            {
                string gokwikTxnStatus = UtilityScript.GetParamFromURL(url, "status");
                return (!string.IsNullOrEmpty(gokwikTxnStatus) && !gokwikTxnStatus.Contains("SUCCESS"));
            }
            return false;
        }
        public static string VALID_COUPON_KEY = "PROMOTION_CODE_VALID";
        public static int PAYTM_VERIFICATION_FAILED_CODE = 15001;
        public static string GetTxnFailMessage()
        {
            return Generic_TXN_FAIL;
        }
        /// <summary>
        /// Copies selected query parameters from the redirect URL into a dictionary keyed by the
        /// same names and returns it typed as object. An unhandled request type returns an empty
        /// dictionary. The keys within each branch are distinct, so Dictionary.Add never meets a
        /// duplicate.
        /// </summary>
        public static object GetPaymentStatusParams(string url, ClickEvents requestType)
        {
            Dictionary<string, string> __formData = new Dictionary<string, string>();
            if (requestType == ClickEvents.PayTM)
            {
                __formData.Add("ORDERID", UtilityScript.GetParamFromURL(url, "ORDERID"));
                __formData.Add("MID", UtilityScript.GetParamFromURL(url, "MID"));
                __formData.Add("TXNID", UtilityScript.GetParamFromURL(url, "TXNID"));
                __formData.Add("TXNAMOUNT", UtilityScript.GetParamFromURL(url, "TXNAMOUNT"));
                __formData.Add("CURRENCY", UtilityScript.GetParamFromURL(url, "CURRENCY"));
                __formData.Add("TXNDATE", UtilityScript.GetParamFromURL(url, "TXNDATE"));
                __formData.Add("STATUS", UtilityScript.GetParamFromURL(url, "STATUS"));
                __formData.Add("RESPCODE", UtilityScript.GetParamFromURL(url, "RESPCODE"));
                __formData.Add("RESPMSG", UtilityScript.GetParamFromURL(url, "RESPMSG"));
                __formData.Add("GATEWAYNAME", UtilityScript.GetParamFromURL(url, "GATEWAYNAME"));
                __formData.Add("BANKTXNID", UtilityScript.GetParamFromURL(url, "BANKTXNID"));
                // The bank name is the only field added just when present; every other field is
                // added even if its lookup comes back empty.
                var bankName = UtilityScript.GetParamFromURL(url, "BANKNAME");
                if (!string.IsNullOrEmpty(bankName))
                    __formData.Add("BANKNAME", bankName);
                __formData.Add("CHECKSUMHASH", UtilityScript.GetParamFromURL(url, "CHECKSUMHASH"));
                __formData.Add("PAYMENTMODE", UtilityScript.GetParamFromURL(url, "PAYMENTMODE"));
            } else if (requestType == ClickEvents.CashFree)
            {
                __formData.Add("txStatus", UtilityScript.GetParamFromURL(url, "txStatus"));
                // If the parameter reader decodes '+' as a space, as form-style decoding does,
                // this turns the spaces back into '+' so a signature containing plus signs is
                // restored.
                __formData.Add("signature", UtilityScript.GetParamFromURL(url, "signature").Replace(" ", "+"));
                __formData.Add("orderId", UtilityScript.GetParamFromURL(url, "orderId"));
                __formData.Add("orderAmount", UtilityScript.GetParamFromURL(url, "orderAmount"));
                __formData.Add("referenceId", UtilityScript.GetParamFromURL(url, "referenceId"));
                __formData.Add("txTime", UtilityScript.GetParamFromURL(url, "txTime"));
                __formData.Add("txMsg", UtilityScript.GetParamFromURL(url, "txMsg"));
                __formData.Add("paymentMode", UtilityScript.GetParamFromURL(url, "paymentMode"));
            } else if (requestType == ClickEvents.Gokwik)
            {
                __formData.Add("transaction_id", UtilityScript.GetParamFromURL(url, "transaction_id"));
                __formData.Add("request_id", UtilityScript.GetParamFromURL(url, "request_id"));
                __formData.Add("gokwik_oid", UtilityScript.GetParamFromURL(url, "gokwik_oid"));
            }
            return __formData;
        }

        /// <summary>
        /// Returns an anonymous object whose property names and most values are fixed here; only
        /// userId and AMOUNT come from the caller.
        /// </summary>
        public static object BuildRequestObject(string userId, int AMOUNT)
        {
            return new
            {
                MID = BaseURLS.PAYTM_MID,
                userId = userId,
                indWebsite = "WEB",
                AMOUNT = AMOUNT,
                CALLBACK_URL = BaseURLS.PAYTM_ORDER_CALL_BACK_URL,
                paymentMode = "DEFAULT",
                industryType = "Retail"
            };
        }
        /// <summary>
        /// Concatenates the query values as given and reads the user id from the current player
        /// data. A coupon is appended upper-cased, and only when non-empty, so "abc10" becomes
        /// "&amp;depositPromocode=ABC10".
        /// </summary>
        public static string BuildAddCashURLPaytm(string ORDER_ID, string CHECKSUMHASH, int AMOUNT, string COUPON)
        {
            string url = BaseURLS.ADD_CASH_BASE_URL + "/rummy-paytm?checkSum="+CHECKSUMHASH+"&amount="+AMOUNT+"&userId="+PlayerDataManager.GetPlayerData().userId+"&orderId="+ORDER_ID;
            if (!string.IsNullOrEmpty(COUPON))
            {
                url += "&depositPromocode=" + COUPON.ToUpper();
            }
            return url;
        }
        /// <summary>
        /// Takes the phone number without its country code, plus the email and user name, from the
        /// supplied player data.
        /// </summary>
        public static string BuildAddCashURLCashfree(string ORDER_ID, string amount, PlayerPersonalData playerData)
        {
            return BaseURLS.ADD_CASH_BASE_URL + "/rummy-cashfree?orderId=" + ORDER_ID + "&amount=" + amount + "&phone=" + playerData.GetMobileNoWithoutCountryCode() + "&email=" + playerData.email + "&displayName=" + playerData.userName;
        }
        public static string BuildAddCashURLGokwik(string MID, string amount, string MOID, string REQUEST_ID, string GOKWIK_OID)
        {
            return BaseURLS.ADD_CASH_BASE_URL + "/rummy-gokwik?mid=" + MID + "&amount=" + amount + "&moid=" + MOID + "&request_id=" + REQUEST_ID + "&gokwik_oid=" + GOKWIK_OID;
        }

    }

    public struct BaseURLS
    {
        public const string ADD_CASH_BASE_URL = "https://app.paysite.example";
        public const string TELMENEX_API_URL = "https://api.paysite.example/";
        public const string BASE_URL = "https://webapp.gamesite.example";
        public const string PAYTM_MID = "YOUR_PAYTM_MID";
        /// <summary>
        /// C# does not expand the ${orderId} text in a const string, so it stays literal. Any
        /// substitution has to be done by whatever consumes this URL.
        /// </summary>
        public const string PAYTM_ORDER_CALL_BACK_URL = "https://www.paysite.example/paytmhandler.php?ORDER_ID=${orderId}&redirectUrl=https://app.paysite.example/depositrummy";
        public const string Rummy_API_URL = "https://webapp.gamesite.example:3009/";
        public const string FORCE_UPDATE_API_BASE_URL = "https://webapp.gamesite.example:3009/";
        public const string PLATFORM = "PRODUCTION";
        public const string IOS_DOWNLOAD_LINK = "https://apps.apple.com/app/id0000000000";
        /// <summary>
        /// Unlike its neighbours, this is a static field rather than a const, so it can be
        /// reassigned at run time.
        /// </summary>
        public static string APP_DOWNLOAD_LINK = "https://gamesite.example/";
        public const string PRIVACY_POLICY_URL = "https://www.gamesite.example/";
    }

    /// <summary>
    /// Fixed request limits and delays, plus lookups from a game mode or request key to a server
    /// address.
    /// </summary>
    public struct Web
    {
        public const string X_API_KEY = "YOUR_API_KEY";
        public const int MY_TRANSACTION_PAGINATION_LIMIT = 20;

        public const int DATA_SEND_BUFFER_TIME = 3;
        public const int NUMBER_OF_TIME_RESEND_OTP_ALLOWED = 3;
        public const int MAX_API_WAITING_TIME = 10;
        public const int IMAGE_UPLOAD_WAITING_TIME = 600;
        public const int OTP_RESEND_DELAY = 20;
        public const int KYC_RESEND_OTP_DELAY = 200;
        public const int INTERNET_CHECK_DELAY = 2;

        /// <summary>
        /// Picks a server by game mode and appends the "socket.io/" path. Every mode other than the
        /// three listed goes to the default server. For GameMode.Tournament, the result is the 3008
        /// address followed by socket.io/.
        /// </summary>
        public static Uri Get_Socket_URL(GameMode mode)
        {
            string url = "";
            if (mode == GameMode.Practice)
            {
                url = "https://webapp.gamesite.example:3003/";
            }
            else if (mode == GameMode.PrivateTable)
            {
                url = "https://webapp.gamesite.example:3004/";
            }
            else if (mode == GameMode.Tournament)
            {
                url = "https://webapp.gamesite.example:3008/";
            }
            else
            {
                url = "https://webapp.gamesite.example:3002/";
            }
            return (new Uri(url + "socket.io/"));
        }
        /// <summary>
        /// Returns paths relative to a base address, for five keys only. Each path matches the path
        /// portion of the full URL that Get_API_URL gives for the same key. Any other key logs two
        /// errors and returns an empty string.
        /// </summary>
        public static string GetAPIEndPoint(WebRequestKey requestKey)
        {
            switch (requestKey)
            {
                case WebRequestKey.Registration: return "api/v1/user/otp/signup";
                case WebRequestKey.LoginViaPassword: return "api/v3/user/auth";
                case WebRequestKey.LoginViaOTP: return "api/user/otp/login";
                case WebRequestKey.ResendOTP: return "api/user/otp/resend";
                case WebRequestKey.ForgotPassword: return "api/v3/users/password/forgot";
            }
            Debug.LogError("Unhandled key found = " + requestKey.ToString());
            Debug.LogError("API end point not found");
            return "";
        }

        /// <summary>
        /// Returns full absolute URLs spread across two hosts. An unlisted key logs an error and
        /// returns an empty string, so callers must handle "" when new keys are added.
        /// </summary>
        public static string Get_API_URL(WebRequestKey requestKey)
        {
           
            switch (requestKey)
            {
                case WebRequestKey.Registration: return "https://api.paysite.example/api/v1/user/otp/signup";
                case WebRequestKey.UpdateState: return "https://api.paysite.example/api/v1/users/state/update";
                case WebRequestKey.ResendOTP: return "https://api.paysite.example/api/user/otp/resend";
                case WebRequestKey.ForgotPassword: return "https://api.paysite.example/api/v3/users/password/forgot";
                case WebRequestKey.ChangePassword: return "https://api.paysite.example/api/v3/users/password/update";

                case WebRequestKey.LoginViaPassword: return "https://api.paysite.example/api/v3/user/auth";
                case WebRequestKey.LoginViaOTP: return "https://api.paysite.example/api/user/otp/login";
                case WebRequestKey.GenerateAPIToken: return "https://webapp.gamesite.example:3009/api/login";
                case WebRequestKey.Logout: return "https://api.paysite.example/api/user/signout";

                case WebRequestKey.SetPlayerProgress: return "https://webapp.gamesite.example:3009/api/updatePlayerProgress";
                case WebRequestKey.GetPlayerProgress: return "https://webapp.gamesite.example:3009/api/getPlayerProgress";
                case WebRequestKey.GetUserDetails: return "https://api.paysite.example/api/users/details";
                case WebRequestKey.GetReferralCode: return "https://api.paysite.example/api/users/refer/friend";

                case WebRequestKey.MyTransactions: return "https://api.paysite.example/api/v1/users/wallet/transaction/search";
                case WebRequestKey.UserProfileUpload: return "https://api.paysite.example/api/users/profile/upload";
                case WebRequestKey.GetWalletData: return "https://api.paysite.example/api/users/wallet/";
                case WebRequestKey.GetRoomDetails: return "https://webapp.gamesite.example:3009/api/getRooms";
                case WebRequestKey.GetSettings: return "https://webapp.gamesite.example:3009/api/getSettings";
                case WebRequestKey.PromotionListing: return "https://api.paysite.example/api/promotional/getallvalidcoupons";
                case WebRequestKey.ValidatePromotion: return "https://api.paysite.example/api/promotional/validate";

                case WebRequestKey.GetOrderIdPaytm: return "https://api.paysite.example/api/v2/paytm/generate";
                case WebRequestKey.GetOrderIdCashfree: return "https://api.paysite.example/api/v2/cashfree/generate";
                case WebRequestKey.GetOrderIdGokwik: return "https://api.paysite.example/api/v2/gokwik/generate";
                case WebRequestKey.PhonePe: return "https://api.paysite.example/api/v2/phonepe/generate";
                case WebRequestKey.VerifyPhonePe: return "https://api.paysite.example/api/v2/phonepe/check/status";
                case WebRequestKey.ChangeVerifyEmailPhone: return "https://api.paysite.example/api/v2/users/kycemailphoneverify";
                // The two upload keys differ in their numeric path segment, and only this one adds
                // a docName query value.
                case WebRequestKey.UploadPanDoc: return "https://api.paysite.example/api/users/doc/upload/4?docName=pan";
                case WebRequestKey.UploadBankDoc: return "https://api.paysite.example/api/users/doc/upload/5";
                case WebRequestKey.GetConfig: return "https://api.paysite.example/api/config/search";
                case WebRequestKey.SessionValidation: return "https://api.paysite.example/api/user/validate/session";

                case WebRequestKey.WithdrawConfirmation: return "https://api.paysite.example/api/v1/payment/withdraw/confirmation";
                case WebRequestKey.WithdrawCash: return "https://api.paysite.example/api/v1/payment/withdraw";
                case WebRequestKey.VerifyPaytmTxn: return "https://api.paysite.example/api/v2/paytm/verify";
                case WebRequestKey.VerifyCashfreeTxn: return "https://api.paysite.example/api/v2/cashfree/verify";
                case WebRequestKey.VerifyGokwikTxn: return "https://api.paysite.example/api/v2/gokwik/verify";
                case WebRequestKey.SubmitKycDetails: return "https://api.paysite.example/api/users/kycdetails";
                case WebRequestKey.QuickKYC: return "https://api.paysite.example/api/users/quick/kyc/update";
                case WebRequestKey.LoginUsingDeepLinkToken: return "https://api.paysite.example/api/user/swap/token";
                // The country filter is fixed in the URL rather than passed by the caller.
                case WebRequestKey.GetPermittedState: return "https://api.paysite.example/api/us/states/permitted?countryId=101";
                case WebRequestKey.Tournaments: return "https://webapp.gamesite.example:3009/api/tournaments";
                case WebRequestKey.TournamentDetails: return "https://webapp.gamesite.example:3009/api/tournament/details";
                case WebRequestKey.TournamentJoin: return "https://webapp.gamesite.example:3009/api/tournament/join";
                case WebRequestKey.TournamentWithdraw: return "https://webapp.gamesite.example:3009/api/tournament/withdraw";
                case WebRequestKey.Waitlist: return "https://webapp.gamesite.example:3009/api/tournament/waitlist";
                case WebRequestKey.TakeSeat: return "https://webapp.gamesite.example:3009/api/tournament/takeSeat";
                case WebRequestKey.TournamentStructure: return "https://webapp.gamesite.example:3009/api/tournament/structure";
                case WebRequestKey.TournamentJoinedPlayers: return "https://webapp.gamesite.example:3009/api/tournament/joinedPlayers";
            }
            Debug.LogError("Unhandled key found = " + requestKey.ToString());
            return ""; 
        }
    }

    /// <summary>
    /// Durations and distances used by the card and toss animations. The toss animation duration is
    /// shorter than the toss total time.
    /// </summary>
    public struct Animations
    {
        public const float CARD_MOVE_DURATION = 0.3f;
        public const float SELECTED_CARD_UP_MOVE_AMOUNT = 70f;
        public const float TOSS_ANIMATION_DURATION = 2f;
        public const float TOSS_TOTAL_ANIMATION_TIME = 5f;
        public const float CARD_DISTRIBUTION_TOTAL_ANIMATION_TIME = 4.0f;
    }

    public struct GamePermission
    {
        /// <summary>
        /// Static and false until some caller records a granted permission; nothing here reads it
        /// back from the system.
        /// </summary>
        public static bool isCameraPermissionGiven = false;
    }

    /// <summary>
    /// Card and grouping limits shared by the game rules. Both the card limit for a hand and the
    /// maximum gap between cards are 13.
    /// </summary>
    public struct GamePlay
    {
        public const int MAXIMUM_CARD_FOR_GAME = 13;
        public const int MAXIMUM_GAMES_ALLLOWED_AT_SAME_TIME = 3;
        public const int MINIMUM_CARD_REQUIRE_FOR_GROUPING = 3;
        public const int MAXIMUM_GAP_BETWEEN_CARDS = 13;
        public const int MAXIMUM_POINT_FOR_SINGLE_CARD = 10;
        public const int MAX_CARD_POINT = 80;
        public const int TURN_TIME_END_WARNING_TIME = 15;//Seconds
        public const int MAXIMUM_GROUP_ALLOWED = 6;
    }

    /// <summary>
    /// Explicit numbers keep each key's value fixed if the members are reordered.
    /// </summary>
    public struct Prefs
    {
        public enum Keys
        {
            Settings = 0,
            PlayerPersonalDetails = 1,
            PreviousRunningGames = 2,
            CardGroupingData = 3,
        }
    }

    public struct SocialURL
    {
        public const string INSTA_URL = "https://www.instagram.com/cardgame_app/";
        public const string FACEBOOK_URL = "https://www.facebook.com/cardgame.app";
        public const string TWITTER_URL = "https://twitter.com/cardgame_app";
        public const string WHATSAPP_URL = "https://api.whatsapp.com/send?phone=910000000000";
        public const string POSTMAN_TELEGRAM_URL = "https://t.me/cardgame_app";
        public const string EMAIL_URL = "support@paysite.example";
    }

}
