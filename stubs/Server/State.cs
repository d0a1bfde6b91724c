// Stand-in for the game's servers (no real servers here): the in-memory state the stand-in server answers from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    /// <summary>One request (REST) or one client event (socket, Method "EMIT") as the server received it.</summary>
    public class ReceivedRequest
    {
        public int Port;
        public string Method;
        public string Path;
        public string Query;
        public string Authorization;
        public string Body;
        public string Event;
        public override string ToString() { return Port + " " + Method + " " + Path + Query + " " + (Event ?? "") + " " + Body; }
    }

    public class User
    {
        public string Id, UserName, DisplayName, Mobile, Email, Password, ReferralCode, ImageUrl = "", Banner = Promotions.Carousel;
        public bool EmailVerified, PhoneVerified;
        public double Deposit, Withdrawable, Bonus, RummyBonus;
        public string PanName = "", PanNumber = "", PanState = "", PanDob = "";
        public bool PanVerified;
        public string BankName = "", BankAcc = "", BankIfsc = "";
        public bool BankVerified;
        public byte[] Image;
        /// <summary>KYC document images uploaded, by docName ("pan", or the bank document type chosen: Statement, Cheque, Passbook).</summary>
        public readonly Dictionary<string, byte[]> Docs = new Dictionary<string, byte[]>();
        /// <summary>GetPlayerProgress answer: a JSON string {"runningGames":[{roomData, _socketTableId, IsReconnecting}]}.</summary>
        public string Progress = "{\"runningGames\":[]}";
        public double Available { get { return Deposit + Withdrawable; } }
    }

    public class Transaction
    {
        public int Id; public string Type; public int Status = 1; public int Action; public string UserId;
        public double Amount, Balance; public DateTime CreatedOn; public string RummyTableId;
    }

    public class Order
    {
        public string OrderId, UserId, Gateway, Coupon; public int Amount; public DateTime Created = DateTime.UtcNow;
        /// <summary>null = unpaid/pending, true = paid (credited), false = failed. Only the test handle changes it.</summary>
        public bool? Paid;
    }

    public class ServerState
    {
        public readonly DateTime StartedUtc = DateTime.UtcNow;
        public readonly List<User> Users = new List<User>();
        public readonly List<Transaction> Transactions = new List<Transaction>();
        public readonly Dictionary<string, Order> Orders = new Dictionary<string, Order>();
        public readonly Dictionary<string, string> AuthTokens = new Dictionary<string, string>();   // token -> userId
        public readonly Dictionary<string, string> BearerTokens = new Dictionary<string, string>(); // token -> userId ("" before login)
        public readonly Dictionary<string, string> Otps = new Dictionary<string, string>();         // mobile (10 digits) or email -> otp
        public readonly Dictionary<string, string> PendingSignups = new Dictionary<string, string>(); // mobile -> user id given at sign-up step 1
        public readonly Dictionary<string, string> Registrations = new Dictionary<string, string>(); // tournamentId:userId -> registerationId
        public readonly Dictionary<string, string> WaitList = new Dictionary<string, string>();      // tournamentId:userId on a full tournament's wait list -> registerationId
        public readonly Dictionary<string, int> RoomPlayerCounts = new Dictionary<string, int>();    // roomId -> seated players (game handlers fill it)
        public readonly List<ReceivedRequest> Received = new List<ReceivedRequest>();
        public JArray Rooms, Tournaments;
        public JArray Coupons = JArray.Parse(@"[
 {code:'WELCOME50',creditedTo:'BONUS',title:'50% bonus',subTitle:'On your deposit',rangeTitle:'Deposit 100 - 1000',minDepositAmount:100,maxDepositAmount:1000,autoApplied:false,usage:'Once',validity:'30 days',endTime:'31/12/2099 23:59:59',sortOrder:1,rummyDescription:'Get 50% of your deposit as bonus',activePercent:true,percent:50,fixedAmount:0,maxOfferAmount:500,walletType:1,dealType:0,showTime:false},
 {code:'FLAT25',creditedTo:'BONUS',title:'Flat 25',subTitle:'On deposits from 200',rangeTitle:'Deposit 200 - 5000',minDepositAmount:200,maxDepositAmount:5000,autoApplied:false,usage:'Unlimited',validity:'7 days',endTime:'31/12/2099 23:59:59',sortOrder:2,rummyDescription:'Get 25 bonus',activePercent:false,percent:0,fixedAmount:25,maxOfferAmount:25,walletType:1,dealType:0,showTime:false}]");
        public string AppVersion = Env("STANDIN_APP_VERSION", "1.0");
        public bool ForceUpdate = Env("STANDIN_FORCE_UPDATE", "0") == "1";
        public bool Maintenance = Env("STANDIN_MAINTENANCE", "0") == "1";
        /// <summary>How long an unpaid order's payment page and UPI app wait for the user to pay before they answer failure.</summary>
        public TimeSpan PayWindow = TimeSpan.FromSeconds(3);
        /// <summary>The password of the seeded user and of every user who signs up with an OTP.</summary>
        public string Password = "Password@123";
        /// <summary>The onlinePlayers answer's randomCount (null: the optional key is left out) and the settings' showActivePlayersOnRooms.</summary>
        public int? RandomCount = 0;
        public bool ShowActivePlayersOnRooms = true;
        /// <summary>Tests: a REST call's answer waits for the task this gives (null: at once), as a slow server's would.</summary>
        public Func<Call, Task> Hold;
        /// <summary>Tests: socket port -> connections still to refuse there, as a server that is down for a while.</summary>
        public readonly Dictionary<int, int> Refuse = new Dictionary<int, int>();
        RSA _key;
        int _nextUserId = 1001, _nextTxn = 1, _nextOrder = 1, _nextReg = 1;

        public static string Env(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public ServerState(string dir)
        {
            string keyFile = Path.Combine(dir, "PrivateKey.xml");
            _key = RSA.Create(); _key.FromXmlString(File.ReadAllText(keyFile));
            Rooms = Load(Path.Combine(dir, "Data", "rooms.json"));
            Tournaments = Load(Path.Combine(dir, "Data", "tournaments.json"));
            ScheduleTournaments(StartedUtc, Env("STANDIN_TOURNAMENT_STARTS_IN", null));
            User u = AddUser("9876543210", "player@mail.example", Password);
            u.EmailVerified = u.PhoneVerified = u.PanVerified = u.BankVerified = true;
            u.PanName = "Test Player"; u.PanNumber = "ABCDE1234F"; u.PanState = "Maharashtra"; u.PanDob = "01-01-1990";
            u.BankName = "Test Player"; u.BankAcc = "123456789012"; u.BankIfsc = "SBIN0000001";
            u.Deposit = 500; AddTxn(u, "DEPOSIT", 500, 0);
            u.Withdrawable = 200; AddTxn(u, "WIN", 200, 0, "T-1");
            u.Bonus = 50; u.RummyBonus = 25; AddTxn(u, "SIGNUP_BONUS", 50, 0);
        }

        static JArray Load(string file) { return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray(); }

        /// <summary>Dates the listed tournaments by their minutes from `from` (every start `startsIn` minutes when given).</summary>
        public void ScheduleTournaments(DateTime from, string startsIn = null)
        {
            Func<double, string> iso = minutes => from.AddMinutes(minutes).ToString("yyyy-MM-ddTHH:mm:ssZ");
            foreach (JObject t in Tournaments.Where(t => t["startsInMinutes"] != null))
            {
                t["tournamentStartDate"] = iso(double.Parse(startsIn ?? t.Value<string>("startsInMinutes"), System.Globalization.CultureInfo.InvariantCulture));
                t["registerationStartDate"] = iso(t.Value<double>("registrationOpensInMinutes"));
                t["registerationCloseDate"] = iso(t.Value<double>("registrationClosesInMinutes"));
            }
        }

        public static string Digits(string mobile)
        {
            string d = new string((mobile ?? "").Where(char.IsDigit).ToArray());
            return d.Length > 10 ? d.Substring(d.Length - 10) : d;
        }

        public string NextUserId() { return (_nextUserId++).ToString(); }

        public User AddUser(string mobile, string email, string password, string id = null)
        {
            if (string.IsNullOrEmpty(id)) id = NextUserId();
            User u = new User { Id = id, UserName = "Player" + id, DisplayName = "Player " + id, Mobile = Digits(mobile), Email = email ?? "",
                Password = password ?? Password, ReferralCode = "REF" + id, PhoneVerified = !string.IsNullOrEmpty(mobile) };
            Users.Add(u);
            return u;
        }

        /// <summary>By mobile (any form, last 10 digits), email, or id.</summary>
        public User FindUser(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            if (key.Contains("@")) return Users.FirstOrDefault(u => string.Equals(u.Email, key, StringComparison.OrdinalIgnoreCase));
            return Users.FirstOrDefault(u => u.Id == key) ?? Users.FirstOrDefault(u => u.Mobile != "" && u.Mobile == Digits(key));
        }

        public string NewOtp(string key, string what)
        {
            string otp = Random.Shared.Next(100000, 1000000).ToString();
            Otps[OtpKey(key)] = otp;
            Console.WriteLine("[SMS stand-in] " + what + " OTP for " + key + ": " + otp);
            return otp;
        }

        public string LastOtp(string key) { string o; return Otps.TryGetValue(OtpKey(key), out o) ? o : null; }

        /// <summary>True and consumed when the OTP matches the last one sent to key.</summary>
        public bool CheckOtp(string key, string otp)
        {
            if (string.IsNullOrEmpty(otp) || LastOtp(key) != otp.Trim()) return false;
            Otps.Remove(OtpKey(key));
            return true;
        }

        static string OtpKey(string key) { return key != null && key.Contains("@") ? key.ToLowerInvariant() : Digits(key); }

        public string NewAuthToken(User u) { string t = "auth-" + u.Id + "-" + Guid.NewGuid().ToString("N"); AuthTokens[t] = u.Id; return t; }
        public string NewBearerToken(string userId) { string t = "bearer-" + Guid.NewGuid().ToString("N"); BearerTokens[t] = userId ?? ""; return t; }

        public User ByAuth(string token)
        {
            string id;
            return token != null && AuthTokens.TryGetValue(token.Trim(), out id) ? FindUser(id) : null;
        }

        public User ByBearer(string header, out bool valid)
        {
            string id, t = (header ?? "").Replace("Bearer ", "").Trim();
            valid = BearerTokens.TryGetValue(t, out id);
            return valid ? FindUser(id) : null;
        }

        /// <summary>The RSA-encrypted text (base64, PKCS#1 v1.5) decrypted with the private key; null when it is not one.</summary>
        public string Decrypt(string base64)
        {
            if (_key == null || string.IsNullOrEmpty(base64)) return null;
            try { return Encoding.UTF8.GetString(_key.Decrypt(Convert.FromBase64String(base64), RSAEncryptionPadding.Pkcs1)); }
            catch (Exception) { return null; }
        }

        public Transaction AddTxn(User u, string type, double amount, int action, string tableId = null)
        {
            Transaction t = new Transaction { Id = _nextTxn++, Type = type, Action = action, UserId = u.Id, Amount = amount,
                Balance = u.Available, CreatedOn = DateTime.UtcNow, RummyTableId = tableId };
            Transactions.Add(t);
            return t;
        }

        public Order NewOrder(User u, string gateway, int amount, string coupon)
        {
            Order o = new Order { OrderId = "ORD" + (_nextOrder++).ToString("D6"), UserId = u.Id, Gateway = gateway, Amount = amount, Coupon = coupon };
            Orders[o.OrderId] = o;
            return o;
        }

        /// <summary>Marks an order paid (credits the deposit and any coupon bonus once) or failed.</summary>
        public void MarkPaid(string orderId, bool paid)
        {
            Order o = Orders[orderId];
            if (o.Paid == true) return;
            o.Paid = paid;
            if (!paid) return;
            User u = FindUser(o.UserId);
            u.Deposit += o.Amount;
            AddTxn(u, "DEPOSIT", o.Amount, 0);
            JObject c = FindCoupon(o.Coupon);
            if (c != null)
            {
                double bonus = c.Value<bool>("activePercent") ? Math.Min(o.Amount * c.Value<double>("percent") / 100, c.Value<double>("maxOfferAmount")) : c.Value<double>("fixedAmount");
                u.RummyBonus += bonus;
                AddTxn(u, "DEPOSIT_BONUS", bonus, 0);
            }
        }

        public JObject FindCoupon(string code)
        {
            return string.IsNullOrEmpty(code) ? null : Coupons.Cast<JObject>().FirstOrDefault(c => string.Equals(c.Value<string>("code"), code.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public string NewRegistrationId() { return "REG" + (_nextReg++); }

        public JObject FindRoom(string roomId) { return Rooms.Cast<JObject>().FirstOrDefault(r => r.Value<string>("roomId") == roomId); }

        /// <summary>Gives the user one running game (what GetPlayerProgress reports); roomId null clears it.</summary>
        public void SetRunningGame(string userId, string roomId, string socketTableId, int gameMode = 0)
        {
            User u = FindUser(userId);
            if (roomId == null) { u.Progress = "{\"runningGames\":[]}"; return; }
            JObject room = (JObject)FindRoom(roomId).DeepClone();
            room["gameMode"] = gameMode;
            u.Progress = JsonConvert.SerializeObject(new { runningGames = new[] { new { roomData = room, _socketTableId = socketTableId, IsReconnecting = false } } });
        }

        /// <summary>The socket table ids of the user's running games.</summary>
        public List<string> RunningTableIds(User u)
        {
            try { return JObject.Parse(u.Progress)["runningGames"].Select(g => (string)g["_socketTableId"]).ToList(); }
            catch (Exception) { return new List<string>(); }
        }

        public void Record(ReceivedRequest r) { lock (Received) Received.Add(r); }
        public List<ReceivedRequest> ReceivedSnapshot() { lock (Received) return new List<ReceivedRequest>(Received); }
    }
}
