// Stand-in for the game's REST servers (no real servers here): answers every endpoint of GameConstants.Web in the shape the client reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    /// <summary>One REST call: the request as received plus the answer's HTTP status.</summary>
    public class Call
    {
        public int Port;
        public string Path, Query, Body, Auth;
        public JObject Json = new JObject();
        public IFormCollection Form;
        public IQueryCollection QueryParams;
        public ServerState S;
        public int Status = 200;
        public string Location;
        public string Q(string key) { return QueryParams != null && QueryParams.ContainsKey(key) ? (string)QueryParams[key] : null; }
    }

    /// <summary>A non-JSON answer (an uploaded image).</summary>
    public class RawAnswer { public byte[] Bytes; public string ContentType; }

    public class Rest
    {
        readonly Dictionary<string, Func<Call, object>> _routes = new Dictionary<string, Func<Call, object>>();

        public Rest()
        {
            // api.paysite host (port 443)
            Map(443, "/api/v1/user/otp/signup", Registration);
            Map(443, "/api/v3/user/auth", LoginViaPassword);
            Map(443, "/api/user/otp/login", LoginViaOtp);
            Map(443, "/api/user/otp/resend", ResendOtp);
            Map(443, "/api/v3/users/password/forgot", ForgotPassword);
            Map(443, "/api/v3/users/password/update", Authed(ChangePassword));
            Map(443, "/api/user/validate/session", SessionValidation);
            Map(443, "/api/user/signout", Logout);
            Map(443, "/api/users/details", Authed((c, u) => P(UserData(u, c.Auth), "User details found")));
            Map(443, "/api/config/search", c => P(Config(), "Config found"));
            Map(443, "/api/users/refer/friend", Authed((c, u) => P(new { code = u.ReferralCode, subject = "Join me for a game of rummy",
                content = "Sign up with my referral code " + u.ReferralCode + " and get a bonus on your first deposit!" }, "Referral code found")));
            Map(443, "/api/users/wallet/*", Authed(Wallet));
            Map(443, "/api/v1/users/wallet/transaction/search", Authed(Transactions));
            Map(443, "/api/users/profile/upload", Authed(ProfileUpload));
            Map(443, "/images/*", Image);
            Map(443, "/api/us/states/permitted", c => P(States(), "States found"));
            Map(443, "/api/users/quick/kyc/update", Authed(QuickKyc));
            Map(443, "/api/users/kycdetails", Authed(SubmitKyc));
            Map(443, "/api/v2/users/kycemailphoneverify", Authed(ChangeVerifyEmailPhone));
            Map(443, "/api/users/doc/upload/*", Authed(DocUpload));
            Map(443, "/api/v1/payment/withdraw/confirmation", Authed((c, u) => Withdraw(c, u, false)));
            Map(443, "/api/v1/payment/withdraw", Authed((c, u) => Withdraw(c, u, true)));
            Map(443, "/api/promotional/getallvalidcoupons", Authed((c, u) => P(new { promoCodes = c.S.Coupons }, "Coupons found")));
            Map(443, "/api/promotional/validate", Authed(ValidateCoupon));
            Map(443, "/api/v2/phonepe/generate", Authed((c, u) => NewOrder(c, u, "phonepe")));
            Map(443, "/api/v2/paytm/generate", Authed((c, u) => NewOrder(c, u, "paytm")));
            Map(443, "/api/v2/cashfree/generate", Authed((c, u) => NewOrder(c, u, "cashfree")));
            Map(443, "/api/v2/gokwik/generate", Authed((c, u) => NewOrder(c, u, "gokwik")));
            Map(443, "/api/v2/phonepe/check/status", Authed(VerifyPhonePe));
            Map(443, "/api/v2/paytm/verify", Authed(VerifyGateway));
            Map(443, "/api/v2/cashfree/verify", Authed(VerifyGateway));
            Map(443, "/api/v2/gokwik/verify", Authed(VerifyGateway));
            Map(443, "/rummy-paytm", PaymentPage);
            Map(443, "/rummy-cashfree", PaymentPage);
            Map(443, "/rummy-gokwik", PaymentPage);
            Map(443, "/api/user/swap/token", Authed((c, u) => P(new { link = "https://app.paysite.example/?token=" + c.Auth }, "Link generated")));
            Map(443, "/api/v1/users/state/update", UpdateState);
            Promotions.Register(Map);
            // game REST host (port 3009)
            Map(3009, "/api/login", c => new { status = true, message = "Token generated", token = c.S.NewBearerToken(Str(c, "user")), data = new { } });
            Map(3009, "/api/getPlayerProgress", PlayerProgress);
            Map(3009, "/api/updatePlayerProgress", UpdatePlayerProgress);
            Map(3009, "/api/getSettings", c => G(new[] { Settings(c.S) }));
            Map(3009, "/api/getRooms", Bearer((c, u) => G(c.S.Rooms)));
            Map(3009, "/api/tournaments", Bearer(Tournaments));
            Map(3009, "/api/tournament/join", Bearer(TournamentJoin));
            Map(3009, "/api/tournament/waitlist", Bearer(TournamentWaitList));
            Map(3009, "/api/tournament/withdraw", Bearer(TournamentWithdraw));
            Map(3009, "/api/tournament/details", Bearer((c, u) => { JObject t = Tournament(c); return t == null ? GErr("Tournament not found") : G(new { positions = t["positions"], roundPrizes = t["roundPrizes"] }); }));
            Map(3009, "/api/tournament/structure", Bearer((c, u) => { JObject t = Tournament(c); return t == null ? GErr("Tournament not found") : G(new { structure = t["structure"] }); }));
            Map(3009, "/api/tournament/takeSeat", Bearer((c, u) => { JObject t = Tournament(c); return t == null ? GErr("Tournament not found") : G(new { tournamentId = t["tournamentId"] }, "Seat taken"); }));
            Map(3009, "/api/tournament/joinedPlayers", Bearer((c, u) => { JObject t = Tournament(c); return t == null ? GErr("Tournament not found")
                : G(c.S.Registrations.Keys.Where(k => k.StartsWith(t.Value<string>("tournamentId") + ":")).Select(k => c.S.FindUser(k.Split(':')[1])).Select(p => new { userId = p.Id, userName = p.UserName })); }));
        }

        void Map(int port, string path, Func<Call, object> f) { _routes[port + path] = f; }

        public object Handle(Call c)
        {
            Func<Call, object> f;
            string key = c.Port + c.Path.TrimEnd('/');
            if (!_routes.TryGetValue(key, out f))
                f = _routes.Where(r => r.Key.EndsWith("/*") && key.StartsWith(r.Key.TrimEnd('*'))).Select(r => r.Value).FirstOrDefault();
            if (f == null) { c.Status = 404; return new { code = "404", status = false, message = "Unknown endpoint " + c.Path, data = (object)null }; }
            return f(c);
        }

        #region answer shapes

        /// <summary>api.paysite success: code "0" with data.</summary>
        static object P(object data, string message) { return new { code = "0", message = message, data = data }; }
        static object PErr(string message, string code = "1") { return new { code = code, message = message, data = (object)null }; }
        /// <summary>:3009 success: status true with data.</summary>
        static object G(object data, string message = "") { return new { status = true, message = message, data = data }; }
        static object GErr(string message) { return new { status = false, message = message, data = (object)null }; }

        static Func<Call, object> Authed(Func<Call, User, object> f)
        {
            return c => { User u = c.S.ByAuth(c.Auth); return u == null ? PErr("Session expired, please login again", "100") : f(c, u); };
        }

        static Func<Call, object> Bearer(Func<Call, User, object> f)
        {
            return c =>
            {
                bool valid;
                User u = c.S.ByBearer(c.Auth, out valid) ?? c.S.FindUser(Str(c, "userid"));
                return valid ? f(c, u) : GErr("Invalid token");
            };
        }

        static object Wallet(User u)
        {
            return new { availableBalance = u.Available, withdrawableBalance = u.Withdrawable, depositBalance = u.Deposit, bonusBalance = u.Bonus, rummyBonusBalance = u.RummyBonus };
        }

        static string Mask(string s, int keep) { return string.IsNullOrEmpty(s) || s.Length <= keep ? s ?? "" : new string('X', s.Length - keep) + s.Substring(s.Length - keep); }

        /// <summary>The user object ParseLoginData reads (ServerResponseData.UserDetails).</summary>
        static object UserData(User u, string token)
        {
            return new
            {
                id = u.Id, userName = u.UserName, displayName = u.DisplayName, authToken = token, wallet = Wallet(u), imageProfile = u.ImageUrl,
                mailDetails = new { userEmail = u.Email.Contains("@") ? u.Email.Substring(0, 1) + "****" + u.Email.Substring(u.Email.IndexOf('@')) : u.Email, userEmailPlain = u.Email, verifyStatus = u.EmailVerified ? 1 : 0 },
                phoneDetails = new { userPhoneNumber = Mask(u.Mobile, 4), userPhoneNumberPlain = u.Mobile, verifyStatus = u.PhoneVerified ? 1 : 0 },
                panDetails = new { fullNameOnPan = u.PanName, panNumber = Mask(u.PanNumber, 4), panNumberPlain = u.PanNumber == "" ? null : u.PanNumber, stateOnPan = u.PanState, dobOnPan = u.PanDob, verifyStatus = u.PanVerified ? 1 : 0 },
                bankDetails = new { fullName = u.BankName, accNumber = Mask(u.BankAcc, 4), accNumberPlain = u.BankAcc == "" ? null : u.BankAcc, IFSCCode = u.BankIfsc, verifyStatus = u.BankVerified ? 1 : 0 },
                rummyUserSegmentationCarousalBanner = u.Banner
            };
        }

        static object Login(Call c, User u, string message) { return P(UserData(u, c.S.NewAuthToken(u)), message); }

        #endregion

        #region reading request bodies (the request classes' field names are read loosely)

        static IEnumerable<JProperty> Props(Call c) { return c.Json.Descendants().OfType<JProperty>(); }

        /// <summary>The first string value whose key contains one of the fragments (tried in order), case-insensitive.</summary>
        static string Str(Call c, params string[] frags)
        {
            foreach (string f in frags)
                foreach (JProperty p in Props(c))
                    if (p.Name.ToLowerInvariant().Contains(f) && p.Value.Type != JTokenType.Object && p.Value.Type != JTokenType.Array && p.Value.Type != JTokenType.Null)
                        return p.Value.ToString();
            return null;
        }

        /// <summary>A number by key fragment, else the first number in the body.</summary>
        static double? Num(Call c, params string[] frags)
        {
            double d;
            string s = Str(c, frags);
            if (s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            JValue v = c.Json.Descendants().OfType<JValue>().FirstOrDefault(x => x.Type == JTokenType.Integer || x.Type == JTokenType.Float);
            return v == null ? (double?)null : (double)v;
        }

        /// <summary>The mobile number: a key with mobile/phone, else a "+91…" or 10-digit value.</summary>
        static string Mobile(Call c)
        {
            string m = Str(c, "mobile", "phone");
            if (m == null) m = Props(c).Select(p => p.Value.Type == JTokenType.String ? (string)p.Value : null)
                .FirstOrDefault(v => v != null && (v.StartsWith("+91") || (v.Length == 10 && v.All(char.IsDigit))));
            return m;
        }

        static string Email(Call c)
        {
            return Props(c).Select(p => p.Value.Type == JTokenType.String ? (string)p.Value : null).FirstOrDefault(v => v != null && v.Contains("@") && !v.Contains(" ") && v.Length < 100);
        }

        /// <summary>Passwords in the body, decrypted with the private key (the captcha, also encrypted, is skipped).</summary>
        static List<string> Passwords(Call c)
        {
            List<string> found = new List<string>();
            List<JProperty> props = Props(c).Where(p => p.Value.Type == JTokenType.String).ToList();
            foreach (JProperty p in props.Where(p => p.Name.ToLowerInvariant().Contains("pass")).Concat(props.Where(p => !p.Name.ToLowerInvariant().Contains("pass"))))
            {
                string v = (string)p.Value, plain = c.S.Decrypt(v);
                if (plain != null && !plain.StartsWith("{\"timestamp\"")) found.Add(plain);
            }
            return found;
        }

        #endregion

        #region sign-up, login, password

        object Registration(Call c)
        {
            string mobile = ServerState.Digits(Mobile(c)), otp = Str(c, "otp"), promo = Str(c, "promo", "refer");
            if (mobile.Length != 10) return PErr("Please enter valid mobile no");
            if (c.S.FindUser(mobile) != null) return PErr("This mobile number is already registered, please login");
            User referrer = string.IsNullOrEmpty(promo) ? null : c.S.Users.FirstOrDefault(x => string.Equals(x.ReferralCode, promo.Trim(), StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrEmpty(promo) && referrer == null) return PErr("Invalid referral code");
            string id;
            if (string.IsNullOrEmpty(otp))
            {
                if (!c.S.PendingSignups.TryGetValue(mobile, out id)) c.S.PendingSignups[mobile] = id = c.S.NextUserId();
                c.S.NewOtp(mobile, "Sign-up");
                return P(new { id = id, userName = "Player" + id, mobile = "+91" + mobile }, "OTP sent to your mobile number");
            }
            if (!c.S.CheckOtp(mobile, otp)) return PErr("Invalid OTP");
            c.S.PendingSignups.TryGetValue(mobile, out id);
            c.S.PendingSignups.Remove(mobile);
            User u = c.S.AddUser(mobile, "", null, id);
            if (referrer != null) { referrer.RummyBonus += 50; c.S.AddTxn(referrer, "REFER_BONUS", 50, 0); }
            return Login(c, u, "Registration successful");
        }

        object LoginViaPassword(Call c)
        {
            if (c.Json["Item2"] != null) // social login: Tuple(regType, socialId, accessToken, email, captcha, deviceType, deviceId, version)
            {
                string mail = (string)c.Json["Item4"];
                int type;
                // the token the sign-in stand-ins issue: provider-standin-token-<the account's number> (StandInUser.Id of the email; Facebook without one sends that number as its id)
                if (!int.TryParse((string)c.Json["Item1"], out type) || type < 1 || type > 3
                    || (string)c.Json["Item3"] != new[] { "", "fb", "google", "apple" }[type] + "-standin-token-" + (string.IsNullOrEmpty(mail) ? (string)c.Json["Item2"] : StandInUser.Id(mail)))
                    return PErr("Social login failed, please try again");
                if (string.IsNullOrEmpty(mail)) mail = c.Json["Item2"] + "@social.example";
                User s = c.S.FindUser(mail) ?? c.S.AddUser("", mail, null);
                s.EmailVerified = true;
                return Login(c, s, "Login successful");
            }
            string key = Email(c) ?? Mobile(c);
            if (string.IsNullOrEmpty(key)) return PErr("Please enter mobile number or email");
            User u = c.S.FindUser(key);
            if (u == null) return PErr("User does not exist, please register");
            List<string> pw = Passwords(c);
            if (pw.Count == 0 || pw[0] != u.Password) return PErr("Invalid password");
            return Login(c, u, "Login successful");
        }

        object LoginViaOtp(Call c)
        {
            string mobile = ServerState.Digits(Mobile(c)), otp = Str(c, "otp");
            if (mobile.Length != 10) return PErr("Please enter valid mobile no");
            User u = c.S.FindUser(mobile);
            if (u == null) return PErr("User does not exist, please register");
            if (string.IsNullOrEmpty(otp))
            {
                c.S.NewOtp(mobile, "Login");
                return P(new { mobile = "+91" + mobile }, "OTP sent to your mobile number");
            }
            if (!c.S.CheckOtp(mobile, otp)) return PErr("Invalid OTP");
            return Login(c, u, "Login successful");
        }

        object ResendOtp(Call c)
        {
            string mobile = ServerState.Digits(Mobile(c));
            if (mobile.Length != 10) return PErr("Please enter valid mobile no");
            c.S.NewOtp(mobile, "Resent");
            return P(new { mobile = "+91" + mobile }, "OTP resent successfully");
        }

        object ForgotPassword(Call c)
        {
            string email = Str(c, "email");
            User u = c.S.FindUser(email);
            if (u == null || string.IsNullOrEmpty(email)) return new { code = "1", message = "No account found with this email", status = "Failed", data = (object)null };
            Console.WriteLine("[mail stand-in] password reset link sent to " + email);
            return new { code = "0", message = "Password reset link sent", status = "A password reset link has been sent to " + email, data = new { email = email } };
        }

        object ChangePassword(Call c, User u)
        {
            string oldPw = c.S.Decrypt(Str(c, "old", "current")), newPw = c.S.Decrypt(Str(c, "new"));
            if (oldPw == null || newPw == null) { List<string> pw = Passwords(c); if (pw.Count >= 2) { oldPw = pw[0]; newPw = pw[1]; } }
            if (oldPw != u.Password) return PErr("Old password is incorrect");
            if (newPw == null || newPw.Length < 8) return PErr("Password must contains atleast 8 characters");
            u.Password = newPw;
            return P(new { }, "Password changed successfully");
        }

        object SessionValidation(Call c)
        {
            if (c.S.ByAuth(c.Auth) != null) return P(new { }, "Session is valid");
            c.Status = 401;
            return PErr("Your session has expired, please login again", "100");
        }

        object Logout(Call c)
        {
            if (c.Auth != null) c.S.AuthTokens.Remove(c.Auth.Trim());
            return P(new { }, "Logged out successfully");
        }

        #endregion

        #region user data: wallet, transactions, profile, KYC

        object Wallet(Call c, User u)
        {
            string id = c.Path.TrimEnd('/').Split('/').Last();
            return id != u.Id && id != "wallet" ? PErr("Wallet not found") : P(Wallet(u), "Wallet found");
        }

        object Transactions(Call c, User u)
        {
            int offset, limit;
            DateTime from, to;
            if (!int.TryParse(c.Q("offset"), out offset)) offset = 0;
            if (!int.TryParse(c.Q("limit"), out limit)) limit = 20;
            if (!DateTime.TryParseExact(c.Q("dateStart") ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out from)) from = DateTime.MinValue;
            if (!DateTime.TryParseExact(c.Q("dateEnd") ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out to)) to = DateTime.MaxValue.AddDays(-2);
            var rows = c.S.Transactions.Where(t => t.UserId == u.Id && t.CreatedOn.ToLocalTime().Date >= from && t.CreatedOn.ToLocalTime().Date <= to)
                .OrderByDescending(t => t.Id).Skip(offset).Take(limit)
                .Select(t => new { id = t.Id, type = t.Type, status = t.Status, action = t.Action, userId = int.Parse(t.UserId), amount = t.Amount, balance = t.Balance,
                    createdOn = t.CreatedOn.ToString("yyyy-MM-ddTHH:mm:ssZ"), rummyTableId = t.RummyTableId }).ToList();
            return P(rows, rows.Count > 0 ? "Transactions found" : "No transactions found");
        }

        int _imageVersion;
        object ProfileUpload(Call c, User u)
        {
            IFormFile f = c.Form == null ? null : c.Form.Files.GetFile("image") ?? c.Form.Files.FirstOrDefault();
            if (f == null) return new { code = "1", message = "Please select an image", status = "Please select an image", data = (object)null };
            using (var ms = new System.IO.MemoryStream()) { f.CopyTo(ms); u.Image = ms.ToArray(); }
            u.ImageUrl = "https://api.paysite.example/images/" + u.Id + ".png?v=" + (++_imageVersion);
            return new { code = "0", message = "Profile picture updated successfully", status = "Profile picture updated successfully", data = new { imageProfile = u.ImageUrl } };
        }

        object DocUpload(Call c, User u)
        {
            IFormFile f = c.Form == null ? null : c.Form.Files.GetFile("image") ?? c.Form.Files.FirstOrDefault();
            if (f == null) return PErr("Please select an image");
            using (var ms = new System.IO.MemoryStream()) { f.CopyTo(ms); u.Docs[c.Q("docName") ?? "statement"] = ms.ToArray(); }
            return P(new { docName = c.Q("docName") }, "Document uploaded successfully");
        }

        object Image(Call c)
        {
            User u = c.S.FindUser(c.Path.Split('/').Last().Split('.')[0]);
            if (u == null || u.Image == null) { c.Status = 404; return PErr("Image not found"); }
            return new RawAnswer { Bytes = u.Image, ContentType = "image/png" };
        }

        static readonly string[] StateNames = { "Andhra Pradesh", "Bihar", "Delhi", "Goa", "Gujarat", "Haryana", "Karnataka", "Kerala", "Madhya Pradesh", "Maharashtra", "Punjab", "Rajasthan", "Tamil Nadu", "Uttar Pradesh", "West Bengal" };
        static object States()
        {
            return StateNames.Select((n, i) => new { id = i + 1, name = n, active = 1, rummyActive = 1, ansiAbbreviation = n.Substring(0, 2).ToUpperInvariant(), isoAbbreviation = "IN-" + n.Substring(0, 2).ToUpperInvariant() });
        }

        object QuickKyc(Call c, User u)
        {
            string state = Str(c, "state"), name = Str(c, "firstname", "name"), email = Str(c, "email"), pan = Str(c, "pan");
            if (string.IsNullOrEmpty(state)) return PErr("Please select your state");
            u.PanState = state;
            if (!string.IsNullOrEmpty(name)) u.PanName = name;
            if (!string.IsNullOrEmpty(pan)) u.PanNumber = pan.ToUpperInvariant();
            if (!string.IsNullOrEmpty(email) && email.Contains("@")) u.Email = email;
            return P(new { state = state }, "Details updated successfully");
        }

        object SubmitKyc(Call c, User u)
        {
            string key = (Str(c, "key") ?? "").ToUpperInvariant();
            if (key == "BANK")
            {
                string acc = Str(c, "acc"), name = Str(c, "name"), ifsc = Str(c, "ifsc");
                if (string.IsNullOrEmpty(acc) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(ifsc)) return PErr("Please enter valid bank details");
                u.BankAcc = acc; u.BankName = name; u.BankIfsc = ifsc.ToUpperInvariant(); u.BankVerified = u.Docs.Keys.Any(k => k != "pan"); // verified with its uploaded document
                return P(UserData(u, c.Auth), "Bank details submitted successfully");
            }
            if (key == "PAN")
            {
                string pan = Str(c, "pan"), name = Str(c, "name"), state = Str(c, "state"), dob = Str(c, "dob");
                if (string.IsNullOrEmpty(pan) || string.IsNullOrEmpty(name)) return PErr("Please enter valid pan details");
                u.PanNumber = pan.ToUpperInvariant(); u.PanName = name; u.PanState = state ?? u.PanState; u.PanDob = dob; u.PanVerified = u.Docs.ContainsKey("pan");
                return P(UserData(u, c.Auth), "PAN details submitted successfully");
            }
            return PErr("Unknown KYC type");
        }

        object ChangeVerifyEmailPhone(Call c, User u)
        {
            bool phone = (Str(c, "key") ?? "").ToLowerInvariant() == "phone";
            string value = Str(c, "usermobileno", "mobile", "email") ?? "", otp = Str(c, "otp");
            if (phone) value = ServerState.Digits(value);
            if (phone ? value.Length != 10 : !value.Contains("@")) return PErr(phone ? "Please enter valid mobile no" : "Please enter valid email");
            User other = c.S.FindUser(value);
            if (other != null && other != u) return PErr(phone ? "This mobile number is already in use" : "This email is already in use");
            if (string.IsNullOrEmpty(otp))
            {
                c.S.NewOtp(value, phone ? "KYC phone" : "KYC email");
                // the answer shows the new value unverified (a resend asks for it); the account keeps the verified one until the OTP is checked
                JObject d = JObject.FromObject(UserData(u, c.Auth));
                d[phone ? "phoneDetails" : "mailDetails"][phone ? "userPhoneNumberPlain" : "userEmailPlain"] = value;
                d[phone ? "phoneDetails" : "mailDetails"]["verifyStatus"] = 0;
                return P(d, "OTP sent to " + value);
            }
            if (!c.S.CheckOtp(value, otp)) return PErr("Invalid OTP");
            if (phone) { u.Mobile = value; u.PhoneVerified = true; } else { u.Email = value; u.EmailVerified = true; }
            return P(UserData(u, c.Auth), (phone ? "Mobile number" : "Email") + " verified successfully");
        }

        object UpdateState(Call c)
        {
            User u = c.S.ByAuth(c.Auth);
            string state = Str(c, "state");
            if (u != null && !string.IsNullOrEmpty(state)) u.PanState = state;
            return P(new { state = state }, "State updated successfully");
        }

        #endregion

        #region money: withdraw, coupons, payments

        object Withdraw(Call c, User u, bool confirm)
        {
            double amount = Num(c, "realamt", "amount") ?? 0;
            string error = !u.BankVerified ? "Please complete your bank KYC to withdraw"
                : amount < 100 ? "Minimum withdrawal amount is ₹100"
                : amount > u.Withdrawable ? "Insufficient withdrawable balance" : null;
            if (error != null) return new { code = "1", message = error, status = "Failed", data = (object)null };
            if (confirm) { u.Withdrawable -= amount; c.S.AddTxn(u, "WITHDRAWAL", amount, 1).Status = 0; }
            return new { code = "0", message = confirm ? "Withdrawal request placed successfully" : "Withdrawal details", status = "Pending",
                data = new { withdrawalAmount = amount, tds = 0, amountToBeCredited = amount } };
        }

        object ValidateCoupon(Call c, User u)
        {
            JObject coupon = c.S.FindCoupon(Str(c, "promo", "coupon", "code"));
            double amount = Num(c, "amount") ?? 0;
            if (coupon == null) return new { code = "1", message = "Invalid coupon code", data = new { key = "PROMOTION_CODE_INVALID", message = "Invalid coupon code" } };
            double min = coupon.Value<double>("minDepositAmount"), max = coupon.Value<double>("maxDepositAmount");
            if (amount < min || amount > max)
            {
                string m = "This coupon is valid on deposits from ₹" + min + " to ₹" + max;
                return new { code = "1", message = m, data = new { key = "PROMOTION_CODE_AMOUNT_INVALID", message = m } };
            }
            return P(new { key = "PROMOTION_CODE_VALID", message = "Coupon applied successfully", code = coupon["code"] }, "Coupon applied successfully");
        }

        object NewOrder(Call c, User u, string gateway)
        {
            int amount = (int)(Num(c, "amount") ?? 0);
            if (amount < 25) return PErr("Minimum deposit amount is ₹25");
            Order o = c.S.NewOrder(u, gateway, amount, c.Q("depositPromocode") ?? Str(c, "promo", "coupon"));
            Console.WriteLine("[payment stand-in] " + gateway + " order " + o.OrderId + " for ₹" + amount + " created (unpaid)");
            if (gateway == "paytm") return P(new { ORDER_ID = o.OrderId, CHECKSUMHASH = "standin-checksum-" + o.OrderId, MID = "YOUR_PAYTM_MID", TXN_AMOUNT = amount }, "Order created");
            if (gateway == "cashfree") return P(new { orderId = o.OrderId, orderAmount = amount, orderToken = "standin-token-" + o.OrderId }, "Order created");
            if (gateway == "gokwik") return P(new { orderId = o.OrderId, mid = "standin-mid", moid = o.OrderId, request_id = "REQ-" + o.OrderId, gokwik_oid = "GK-" + o.OrderId }, "Order created");
            return P(new { orderId = o.OrderId, amount = amount, pgResponse = new { instrumentResponse = new { type = "UPI_INTENT",
                intentUrl = "upi://pay?pa=standin@upi&pn=StandIn&am=" + amount + "&tr=" + o.OrderId + "&cu=INR" } } }, "Order created");
        }

        /// <summary>The gateway's payment page (app.paysite): stays (200) while the order is unpaid for its first PayWindow (the user paying),
        /// then redirects to the deposit page with the gateway's result parameters: success once paid, else failure.</summary>
        object PaymentPage(Call c)
        {
            Order o;
            if (!c.S.Orders.TryGetValue(c.Q("orderId") ?? c.Q("moid") ?? "", out o)) { c.Status = 404; return PErr("Order not found"); }
            if (o.Paid == null && DateTime.UtcNow - o.Created < c.S.PayWindow) return new { page = o.Gateway, orderId = o.OrderId, amount = o.Amount };
            bool ok = o.Paid == true;
            c.Status = 302;
            c.Location = "https://app.paysite.example/depositrummy?" + (o.Gateway == "paytm" ? "ORDERID=" + o.OrderId + "&MID=YOUR_PAYTM_MID&TXNAMOUNT=" + o.Amount + "&STATUS=" + (ok ? "TXN_SUCCESS" : "TXN_FAILURE") + "&CHECKSUMHASH=standin-checksum-" + o.OrderId
                : o.Gateway == "cashfree" ? "orderId=" + o.OrderId + "&orderAmount=" + o.Amount + "&txStatus=" + (ok ? "SUCCESS" : "FAILED") + "&signature=standin"
                : "gokwik_oid=GK-" + o.OrderId + "&request_id=REQ-" + o.OrderId + "&status=" + (ok ? "SUCCESS" : "FAILED"));
            return new { redirect = c.Location };
        }

        static string PaymentStatus(Order o) { return o == null || o.Paid == false ? "Failed" : o.Paid == true ? "Success" : "Pending"; }

        object VerifyPhonePe(Call c, User u)
        {
            Order o = FindOrder(c);
            return new { code = o == null ? "1" : "0", message = o == null ? "Order not found" : "Payment " + PaymentStatus(o),
                data = new { messageCode = PaymentStatus(o), orderId = o == null ? null : o.OrderId, amount = o == null ? 0 : o.Amount } };
        }

        object VerifyGateway(Call c, User u)
        {
            Order o = FindOrder(c);
            return new { code = o == null ? "1" : "0", message = o == null ? "Order not found" : "Payment " + PaymentStatus(o), status = PaymentStatus(o),
                data = o == null ? null : new { orderId = o.OrderId, amount = o.Amount } };
        }

        static Order FindOrder(Call c)
        {
            Order o;
            foreach (string id in new[] { Str(c, "orderid"), Str(c, "moid"), Str(c, "gokwik_oid"), Str(c, "request_id") })
                if (id != null && c.S.Orders.TryGetValue(id.Replace("GK-", "").Replace("REQ-", ""), out o)) return o;
            return null;
        }

        #endregion

        #region game host: progress, settings, tournaments

        object PlayerProgress(Call c)
        {
            User u = c.S.ByAuth(c.Auth) ?? c.S.FindUser(Str(c, "player", "user"));
            if (u == null) return GErr("Player not found");
            return G(new[] { new { playerId = u.Id, playerProgress = u.Progress } });
        }

        object UpdatePlayerProgress(Call c)
        {
            User u = c.S.ByAuth(c.Auth) ?? c.S.FindUser(Str(c, "player", "user"));
            JToken p = c.Json["playerProgress"];
            if (u == null || p == null) return GErr("Player not found");
            u.Progress = p.Type == JTokenType.String ? (string)p : p.ToString(Newtonsoft.Json.Formatting.None);
            return G(new object[0], "Progress saved");
        }

        static object Settings(ServerState s)
        {
            return new
            {
                appVersion = s.AppVersion, IOSVersion = s.AppVersion, releaseNote = "Bug fixes and improvements.", IOSreleaseNote = "Bug fixes and improvements.",
                isForcefully = s.ForceUpdate ? 1 : 0, isForcefullyIOS = s.ForceUpdate ? 1 : 0,
                apkUrl = "https://gamesite.example/download/app.apk", IOSUrl = "https://apps.apple.com/app/id0000000000", websiteUrl = "https://www.gamesite.example/",
                isShowFakeOnlinePlayer = 0, maintenanceMode = s.Maintenance ? 1 : 0, maintenanceeDesc = "The game is under maintenance. Please try again later.",
                carouselBanner = Promotions.Carousel, popupDetails = Promotions.Popup, loginBanner = "", registerationBanner = "",
                arrangeRoomsBasedOnOnlinePlayerCount = 0, showActivePlayersOnRooms = s.ShowActivePlayersOnRooms ? 1 : 0,
                forceExitPopupMessage = "You cannot leave the table while the game is running.", tournamentMasterData = new { won_message = "Congratulations! You have won [amt] and finished on Rank [rank]", runner_up = "Well played!" }
            };
        }

        static object Config()
        {
            return new
            {
                minDepositRummy = 25, minDepositLabelRummy = "Amount to deposit(Min ₹25)", maxDeposit = 100000, maxDepositLabel = "Amount to deposit (Max ₹100000)", depositBoxVal = 100,
                kycCheckPendingMsg = "Please complete your KYC", kycCheckCompletedMsg = "Your KYC is complete",
                withdrawalConfirmationMessage = "Withdraw {currency}{amount} to your bank account?", withdrawalConfirmationNote = "Withdrawals are processed within 24 hours.",
                stateSelectionMessageRummy = "Please select your state to continue", depositNotAllowedStateMsg = "Deposits are not allowed in your state.",
                normalPayout = new { title = "Bank Transfer", subtitle = "To your verified bank account", description = "Money reaches your bank within 24 hours", minDirectAmount = 100,
                    minAmountErrorMessage = "Minimum withdrawal amount is ₹100", maxAmountErrorMessage = "Amount is more than your withdrawable balance", confirmationBoxMessage = "Confirm withdrawal" },
                minDeposit = 25, showQuickKYCEmail = true, dummyEmailForPayment = "payments@mail.example",
                showPaytmGateway = true, showCashfreeGateway = true, showGoKwikGateway = true, showRummyGoKwikGateway = "true",
                packageList = new[] { new { name = "PhonePe", package = "com.phonepe.app", sortOrder = 1 }, new { name = "Google Pay", package = "com.google.android.apps.nbu.paisa.user", sortOrder = 2 } },
                rummyBannedStateAttention = "Playing for cash is not allowed in your state.", rummyTransactionPendingMessage = "Your transaction is pending.",
                rummyTransactionSuccessMessage = "Your transaction was successful.", rummyTransactionFailedMessage = "Your transaction failed.",
                upiNotFoundMessage = "No UPI apps found on your device.", phonepeHeading = "UPI", cashfreeHeading = "Cards / Net banking", cashfreeSubheading = "All cards and banks",
                paytmHeading = "Paytm", paytmSubheading = "Wallet / UPI", hourlyTimeData = "", tournamentMasterData = (string)null
            };
        }

        static JObject Tournament(Call c)
        {
            string id = Str(c, "tournament") ?? (Num(c) ?? -1).ToString(CultureInfo.InvariantCulture);
            return c.S.Tournaments.Cast<JObject>().FirstOrDefault(t => t.Value<string>("tournamentId") == id);
        }

        static readonly string[] TournamentKeys = { "tournamentId", "name", "totalSpots", "joinedSpots", "entryFee", "originalEntryFee", "totalPrizeMoney", "freeEntry", "sortOrder",
            "tournamentStartDate", "registerationStartDate", "registerationCloseDate", "ribbonUrl" };

        /// <summary>ComingSoon (0) before registration opens, RegistrationOpen (1) until it closes, Registered (2) once joined or on its wait list; -1 closed.</summary>
        static int Tab(ServerState s, JObject t, User u)
        {
            if (u != null && (s.Registrations.ContainsKey(t.Value<string>("tournamentId") + ":" + u.Id) || s.WaitList.ContainsKey(t.Value<string>("tournamentId") + ":" + u.Id))) return 2;
            DateTime now = DateTime.UtcNow;
            if (now < DateTime.Parse(t.Value<string>("registerationStartDate"), null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)) return 0;
            return now < DateTime.Parse(t.Value<string>("registerationCloseDate"), null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal) ? 1 : -1;
        }

        object Tournaments(Call c, User u)
        {
            int type = (int)(Num(c, "type") ?? 0);
            List<int> tabs = c.S.Tournaments.Cast<JObject>().Select(t => Tab(c.S, t, u)).ToList();
            var list = c.S.Tournaments.Cast<JObject>().Where((t, i) => tabs[i] == type).Select(t =>
            {
                JObject o = new JObject();
                foreach (string k in TournamentKeys) o[k] = t[k];
                string tid = t.Value<string>("tournamentId");
                o["joinedSpots"] = t.Value<int>("joinedSpots") + c.S.Registrations.Keys.Count(k => k.StartsWith(tid + ":"));
                string reg;
                o["registerationId"] = u != null && (c.S.Registrations.TryGetValue(tid + ":" + u.Id, out reg) || c.S.WaitList.TryGetValue(tid + ":" + u.Id, out reg)) ? reg : null;
                return o;
            }).ToList();
            return G(new { tournaments = list, tournamentCounters = new { comingSoonCount = tabs.Count(x => x == 0), registerationOpenCount = tabs.Count(x => x == 1), registeredCount = tabs.Count(x => x == 2) } });
        }

        object TournamentJoin(Call c, User u)
        {
            JObject t = Tournament(c);
            if (t == null || u == null) return GErr(t == null ? "Tournament not found" : "Player not found");
            string tid = t.Value<string>("tournamentId");
            if (c.S.Registrations.ContainsKey(tid + ":" + u.Id)) return GErr("You have already joined this tournament");
            if (Tab(c.S, t, u) != 1) return GErr("Registration is not open for this tournament");
            if (t.Value<int>("joinedSpots") + c.S.Registrations.Keys.Count(k => k.StartsWith(tid + ":")) >= t.Value<int>("totalSpots")) return GErr("Tournament is full");
            double fee = t.Value<double>("entryFee");
            if (fee > u.Available) return GErr("Insufficient Fund");
            double fromDeposit = Math.Min(fee, u.Deposit);
            u.Deposit -= fromDeposit; u.Withdrawable -= fee - fromDeposit;
            if (fee > 0) c.S.AddTxn(u, "CONTEST_JOINED", fee, 1, tid);
            string reg = c.S.Registrations[tid + ":" + u.Id] = c.S.NewRegistrationId();
            return G(new { registerationId = reg, tournamentId = t["tournamentId"] }, "You have successfully joined the tournament");
        }

        object TournamentWaitList(Call c, User u)
        {
            JObject t = Tournament(c);
            if (t == null || u == null) return GErr(t == null ? "Tournament not found" : "Player not found");
            string tid = t.Value<string>("tournamentId");
            if (t.Value<int>("joinedSpots") + c.S.Registrations.Keys.Count(k => k.StartsWith(tid + ":")) < t.Value<int>("totalSpots")) return GErr("Tournament is not full, please join it");
            c.S.WaitList.TryAdd(tid + ":" + u.Id, c.S.NewRegistrationId());
            return G(new { tournamentId = t["tournamentId"] }, "You have joined the WaitList.");
        }

        object TournamentWithdraw(Call c, User u)
        {
            string reg = Str(c, "regist");
            Func<Dictionary<string, string>, string> keyOf = d => d.Where(r => r.Value == reg && (u == null || r.Key.EndsWith(":" + u.Id))).Select(r => r.Key).FirstOrDefault();
            string key = keyOf(c.S.Registrations);
            if (key == null && keyOf(c.S.WaitList) is string waiting)
            {
                c.S.WaitList.Remove(waiting); // no fee was taken for a wait-list entry, so none is refunded
                return G(new { registerationId = reg }, "You have withdrawn from the WaitList.");
            }
            if (key == null) return GErr("Registration not found");
            c.S.Registrations.Remove(key);
            JObject t = c.S.Tournaments.Cast<JObject>().First(x => x.Value<string>("tournamentId") == key.Split(':')[0]);
            User p = c.S.FindUser(key.Split(':')[1]);
            double fee = t.Value<double>("entryFee");
            p.Deposit += fee;
            if (fee > 0) c.S.AddTxn(p, "REFUND", fee, 0, key.Split(':')[0]);
            return G(new { registerationId = reg }, "You have withdrawn from the tournament. The entry fee is refunded.");
        }

        #endregion
    }
}
