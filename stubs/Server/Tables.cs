// Stand-in for the game's table servers (no real servers here): cash (:3002), practice (:3003), private (:3004, by room code) and tournament (:3008, seated by TournamentSeats) tables with stand-in opponents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    /// <summary>Table timings and opponents. Countdowns are in steps of Tick seconds; env STANDIN_TABLE_TICK, STANDIN_TABLE_OPPONENTS, STANDIN_TABLE_TURN.</summary>
    public static class TableSettings
    {
        public static double Tick = double.Parse(ServerState.Env("STANDIN_TABLE_TICK", "1"), System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>Opponents seated with the player: -1 fills the room, 0 leaves the player alone ("Opponent not found").</summary>
        public static int Opponents = int.Parse(ServerState.Env("STANDIN_TABLE_OPPONENTS", "-1"));
        public static int TurnCount = int.Parse(ServerState.Env("STANDIN_TABLE_TURN", "33"));
        public static int WaitCount = 30, JoinAfter = 3, TossCount = 12, TossSteps = 5, DealSteps = 5, BotSteps = 2, ShowCount = 30, ResultSteps = 2, OverCount = 10;
        /// <summary>After this many of its own turns an opponent declares (0 = never).</summary>
        public static int BotDeclareTurns = 8;
        /// <summary>For tests: the 13 cards [number, suit] the next human is dealt, and the next wild joker [number, suit].</summary>
        public static int[][] NextHand;
        public static int[] NextWild;
    }

    public class Seat
    {
        public string Id, Name;
        public SocketClient Client;
        public bool Bot, FirstDrop, MiddleDrop, WrongShow, Picked, PickedOpen, Submitted, Left;
        public int TotalPoints, Points, Turns;
        public List<JObject> Hand = new List<JObject>(), Discarded = new List<JObject>();
        public int[] Groups;
        public string Result = "";
        public bool Out { get { return FirstDrop || MiddleDrop || Left; } }
    }

    public class Table
    {
        public string Id, Phase = "Waiting";
        public int Port, Count, Turn, TurnCount, Round = 1, ShowSeat = -1, Idle;
        public int[][] Rigged;
        public JObject Room, Wild, Show;
        public Seat Winner;
        public double Won;
        /// <summary>Hooks for the other modes: Key groups players (private code, tournament); Decorate adds fields to the playerObject
        /// (results false) or tableResults (true) rows, one per seat; IsOver decides when the table ends.</summary>
        public string Key;
        public Action<Table, List<JObject>, bool> Decorate;
        public Func<Table, bool> IsOver;
        public List<Seat> Seats = new List<Seat>();
        public List<JObject> Deck = new List<JObject>(), Pile = new List<JObject>();
        public bool Pool { get { return ((string)Room["gameType"] ?? "").Contains("Pool"); } }
        public bool Deal { get { return ((string)Room["gameType"] ?? "").Contains("Deal"); } }
    }

    /// <summary>Seats players with stand-in opponents and runs the rounds: waiting, toss, deal, turns, show, results.</summary>
    public class Tables
    {
        static readonly string[] BotNames = { "Asha", "Ravi", "Meera", "Kabir", "Isha" };
        readonly ServerState _s;
        readonly SocketHub _hub;
        readonly Random _rnd = new Random();
        public readonly List<Table> All = new List<Table>();
        int _nextTable = 7001, _nextCard = 1;
        /// <summary>The table ports, in GameMode order: cash, practice, private, tournament.</summary>
        public static readonly int[] Ports = { 3002, 3003, 3004, 3008 };

        public Tables(ServerState s, SocketHub hub)
        {
            _s = s; _hub = hub;
            foreach (int port in Ports)
            {
                hub.On(port, "joinRoom", JoinRoom);
                hub.On(port, "getCard", GetCard);
                hub.On(port, "dropCard", DropCard);
                hub.On(port, "dropRound", DropRound);
                hub.On(port, "showCards", ShowCards);
                hub.On(port, "sendShowCards", SendShowCards);
                hub.On(port, "getDiscardDetails", DiscardDetails);
                hub.On(port, "sendMessage", SendMessage);
                hub.On(port, "leftFromTable", LeftFromTable);
                hub.On(port, "userReconnect", UserReconnect);
            }
            hub.ClientDisconnected += c => { foreach (Table t in All.ToList()) foreach (Seat p in t.Seats.ToList()) if (p.Client == c) Gone(t, p, false); };
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(TableSettings.Tick));
                    lock (_s) foreach (Table t in All.ToList()) try { Step(t); } catch (Exception e) { Console.WriteLine("[table " + t.Id + "] " + e); }
                }
            }) { IsBackground = true }.Start();
        }

        static JObject Arg(JArray a) { return a.FirstOrDefault() as JObject ?? new JObject(); }
        Table TableOf(SocketClient c, out Seat seat)
        {
            seat = null;
            foreach (Table t in All) { seat = t.Seats.FirstOrDefault(p => p.Client == c); if (seat != null) return t; }
            return null;
        }
        void Emit(Table t, string name, params object[] args) { foreach (Seat p in t.Seats) if (p.Client != null && p.Client.Connected) p.Client.Emit(name, args); }

        // ---------- joining and leaving ----------

        void JoinRoom(SocketClient c, JArray args)
        {
            JObject o = Arg(args);
            JObject room = _s.FindRoom((string)o["tableId"]);
            if (room == null) { c.Emit("joinRoomMessage", new { status = false, message = "Table not found" }); return; }
            Join(c, room, (string)o["userId"], (string)o["userName"], c.Port == 3004 ? (string)o["loginTableId"] : null);
        }

        /// <summary>Seats the player at a waiting table of that room and key (or a new one); the caller may set the new table's hooks.</summary>
        public Table Join(SocketClient c, JObject room, string userId, string userName, string key, Action<Table> setup = null)
        {
            c.UserId = userId;
            Table t = All.FirstOrDefault(x => x.Phase == "Waiting" && x.Port == c.Port && (string)x.Room["roomId"] == (string)room["roomId"] && x.Key == key && x.Seats.All(p => p.Id != c.UserId));
            if (t == null)
            {
                t = new Table { Id = (_nextTable++).ToString(), Port = c.Port, Room = room, Count = TableSettings.WaitCount, Key = key };
                setup?.Invoke(t);
                All.Add(t);
            }
            t.Seats.Add(new Seat { Id = c.UserId, Name = userName ?? "Player", Client = c });
            t.Rigged = TableSettings.NextHand ?? t.Rigged; TableSettings.NextHand = null;
            Counts(t);
            c.Emit("joinRoomMessage", new { status = true, message = "Joined" });
            Players(t);
            return t;
        }

        void LeftFromTable(SocketClient c, JArray args)
        {
            JObject o = Arg(args);
            Table t = All.FirstOrDefault(x => x.Id == (string)o["tableId"]);
            Seat p = t?.Seats.FirstOrDefault(x => x.Id == (string)o["userId"]);
            if (p != null) Gone(t, p, true);
        }

        /// <summary>A player leaves (or only loses the connection): waiting seats are freed, a left player in a round counts as dropped.</summary>
        void Gone(Table t, Seat p, bool left)
        {
            p.Client = null;
            if (t.Phase == "Waiting") t.Seats.Remove(p);
            else if (left && t.Phase != "Over" && t.Phase != "Results")
            {
                bool dropped = p.Out;
                p.Left = true; // before the drop: a round it ends sees who is still at the table
                if (!dropped) Drop(t, p);
            }
            if (left) _s.SetRunningGame(p.Id, null, null);
            if (t.Seats.All(x => x.Bot || x.Left || (x.Client == null && t.Phase == "Waiting"))) { All.Remove(t); }
            Counts(t);
        }

        void Counts(Table t) { _s.RoomPlayerCounts[(string)t.Room["roomId"]] = All.Where(x => (string)x.Room["roomId"] == (string)t.Room["roomId"]).Sum(x => x.Seats.Count(p => !p.Bot && !p.Left)); }

        void UserReconnect(SocketClient c, JArray args)
        {
            JObject o = Arg(args);
            string tableId = (string)(o["tableId"] ?? o["roomId"]), userId = (string)o["userId"];
            Table t = All.FirstOrDefault(x => x.Id == tableId && x.Phase != "Waiting");
            Seat p = t?.Seats.FirstOrDefault(x => x.Id == userId && !x.Left);
            if (p == null)
            {
                User u = _s.FindUser(userId);
                bool ok = u != null && tableId != null && _s.RunningTableIds(u).Contains(tableId);
                c.Emit("userReconnectMsg", new { status = ok, message = ok ? "Reconnect Success" : "This table is closed", tableId = tableId });
                return;
            }
            p.Client = c; c.UserId = userId;
            c.Emit("userReconnectMsg", new { status = true, message = "Reconnect Success", tableId = tableId });
            if (t.Wild != null) c.Emit("jocker", t.Wild);
            Players(t);
            if (t.Phase == "Turn") c.Emit("remainingCardsAndTurn", TurnEvent(t, false, null, 0));
        }

        // ---------- the round ----------

        void Step(Table t)
        {
            t.Count--;
            t.Idle = t.Seats.Any(p => !p.Bot && p.Client != null) ? 0 : t.Idle + 1;
            if (t.Idle > 50) { foreach (Seat p in t.Seats.Where(x => !x.Bot && _s.RunningTableIds(_s.FindUser(x.Id)).Contains(t.Id))) _s.SetRunningGame(p.Id, null, null); All.Remove(t); Counts(t); return; }
            switch (t.Phase)
            {
                case "Waiting":
                    int want = TableSettings.Opponents < 0 ? t.Room.Value<int>("players") - 1 : TableSettings.Opponents;
                    if ((TableSettings.WaitCount - t.Count >= TableSettings.JoinAfter && want > 0) || t.Seats.Count >= t.Room.Value<int>("players"))
                    {
                        for (int i = 0; t.Seats.Count < Math.Min(t.Room.Value<int>("players"), 1 + want); i++)
                            t.Seats.Add(new Seat { Id = (90001 + i).ToString(), Name = BotNames[i % BotNames.Length], Bot = true });
                        if (t.Pool || t.Deal) Pay(t, null, 0); // their entry, once
                        Players(t);
                        Toss(t);
                        return;
                    }
                    Emit(t, "waitingCountdown", Math.Max(t.Count, 0));
                    if (t.Count <= 0) { foreach (Seat p in t.Seats) p.Client = null; All.Remove(t); Counts(t); }
                    break;
                case "Toss": if (t.Count <= 0) DealCards(t); break;
                case "Dealt": if (t.Count <= 0) StartTurn(t, t.Turn, null); break;
                case "Turn": TurnStep(t); break;
                case "Show":
                    Seat shower = t.Seats[t.ShowSeat];
                    if (shower.Bot) { Submit(t, shower, 0, shower.Hand, new[] { shower.Hand.Count }, ""); break; }
                    if (t.Count <= 0) { Submit(t, shower, 80, shower.Hand, new[] { shower.Hand.Count }, "Wrong Show"); break; }
                    Emit(t, "showTime", t.Count, new { userId = shower.Id, showCard = t.Show });
                    break;
                case "Declare":
                    foreach (Seat p in t.Seats.Where(x => x.Bot && !x.Out && !x.Submitted)) Submit(t, p, HandPoints(t, p.Hand), p.Hand, new[] { p.Hand.Count }, "");
                    if (t.Count <= 0) foreach (Seat p in t.Seats.Where(x => !x.Out && !x.Submitted)) Submit(t, p, 80, p.Hand, new[] { p.Hand.Count }, "");
                    if (t.Phase == "Declare") Emit(t, "showCardTime", Math.Max(t.Count, 0), new { userId = t.Seats[t.ShowSeat].Id, showCard = t.Show });
                    break;
                case "Results":
                    // the client draws the amounts only when it knows the game is over as the rows come
                    if (t.IsOver == null && (!(t.Pool || t.Deal) || GameOver(t))) Emit(t, "gameOverTime", t.Count + TableSettings.OverCount);
                    Emit(t, "tableResults", Results(t));
                    if (t.Count <= 0) { t.Phase = "Over"; t.Count = TableSettings.OverCount + 1; }
                    break;
                case "Over":
                    bool over = t.IsOver != null ? t.IsOver(t) : !(t.Pool || t.Deal) || GameOver(t);
                    Emit(t, over ? "gameOverTime" : "nextRoundTime", Math.Max(t.Count, 0));
                    if (t.Count > 0) break;
                    if (over) { foreach (Seat p in t.Seats.Where(x => !x.Bot)) _s.SetRunningGame(p.Id, null, null); All.Remove(t); Counts(t); }
                    else { t.Round++; Toss(t); }
                    break;
            }
        }

        bool GameOver(Table t)
        {
            if (t.Deal) return t.Round >= Math.Max(1, t.Room.Value<int>("gameOrpoint"));
            return t.Seats.Count(p => !p.Left && p.TotalPoints < t.Room.Value<int>("gameOrpoint")) <= 1;
        }

        void Toss(Table t)
        {
            t.Phase = "Toss"; t.Count = TableSettings.TossSteps;
            List<JObject> cards = NewDeck(t).Where(x => x.Value<int>("cardNumber") > 1).Take(t.Seats.Count).ToList();
            t.Turn = cards.IndexOf(cards.OrderByDescending(x => x.Value<int>("cardNumber")).First());
            if (TableSettings.TossCount <= 0) return;
            Emit(t, "tosTimer", TableSettings.TossCount);
            Emit(t, "tosData", new { arrayTurn = t.Seats.Select((p, i) => new { userId = p.Id, userName = p.Name, num = cards[i]["cardNumber"], type = cards[i]["cardTypeValue"] }) });
        }

        List<JObject> NewDeck(Table t)
        {
            List<JObject> d = new List<JObject>();
            for (int deck = 0; deck < 2; deck++)
            {
                for (int suit = 0; suit < 4; suit++) for (int n = 1; n <= 13; n++) d.Add(Card(n, suit));
                d.Add(Card(0, 4));
            }
            return d.OrderBy(x => _rnd.Next()).ToList();
        }

        JObject Card(int number, int suit) { return new JObject { ["cardIndex"] = _nextCard++, ["cardTypeValue"] = suit, ["cardNumber"] = number }; }

        static JObject Take(List<JObject> from, int number, int suit)
        {
            JObject c = from.First(x => x.Value<int>("cardNumber") == number && x.Value<int>("cardTypeValue") == suit);
            from.Remove(c);
            return c;
        }

        void DealCards(Table t)
        {
            t.Deck = NewDeck(t); t.Pile.Clear(); t.Show = null; t.ShowSeat = -1; t.TurnCount = 0;
            int[][] rigged = t.Rigged; t.Rigged = null;
            int[] wild = TableSettings.NextWild; TableSettings.NextWild = null;
            JObject chosen = wild != null ? Take(t.Deck, wild[0], wild[1]) : null; // before the hands: 6 hands may hold both decks' copies
            foreach (Seat p in t.Seats)
            {
                p.Hand = new List<JObject>(); p.Discarded.Clear(); p.Groups = null; p.Result = "";
                p.Picked = p.PickedOpen = p.Submitted = p.WrongShow = p.FirstDrop = p.MiddleDrop = false; p.Points = 0; p.Turns = 0;
                if (p.Left) continue;
                if (!p.Bot && rigged != null) { foreach (int[] c in rigged) p.Hand.Add(Take(t.Deck, c[0], c[1])); rigged = null; }
                while (p.Hand.Count < 13) { p.Hand.Add(t.Deck[0]); t.Deck.RemoveAt(0); }
                if (!p.Bot) _s.SetRunningGame(p.Id, (string)t.Room["roomId"], t.Id, Array.IndexOf(Ports, t.Port));
            }
            t.Wild = chosen ?? t.Deck.First(x => x.Value<int>("cardNumber") > 0);
            t.Deck.Remove(t.Wild);
            JObject open = t.Deck.First(x => !Joker(t, x));
            t.Pile.Add(open); t.Deck.Remove(open);
            Emit(t, "jocker", t.Wild);
            t.Phase = "Dealt"; t.Count = TableSettings.DealSteps;
            while (t.Seats[t.Turn].Out) t.Turn = (t.Turn + 1) % t.Seats.Count;
            Players(t);
        }

        /// <summary>playerObject to each connected player, with their own cards only.</summary>
        void Players(Table t)
        {
            bool started = t.Phase != "Waiting" && t.Phase != "Toss";
            foreach (Seat me in t.Seats.Where(x => x.Client != null && x.Client.Connected))
                me.Client.Emit("playerObject", Decorated(t, false, t.Seats.Select(p => new
                {
                    userId = p.Id, userName = p.Name, totalPoints = p.TotalPoints, matchRound = t.Round, isStart = started, tableId = t.Id,
                    cards = p == me && started ? p.Hand : new List<JObject>(), isFirstDrop = p.FirstDrop, isMiddleDrop = p.MiddleDrop,
                    isBlocked = p.Left, isGameBlock = false, bonusTime = 0, isWrongShow = p.WrongShow, profileImage = ""
                })));
        }

        object Top(Table t, int below) { return t.Pile.Count > below ? (object)t.Pile[t.Pile.Count - 1 - below] : false; }

        object TurnEvent(Table t, object cardEvent, string whichCard, int actor)
        {
            if (t.Deck.Count == 0) { t.Deck = t.Pile.Take(t.Pile.Count - 1).OrderBy(x => _rnd.Next()).ToList(); t.Pile.RemoveRange(0, t.Pile.Count - 1); }
            return new { turnAndCard = new { currentTurnIndex = t.Turn, userId = actor, totalTurnCount = t.TurnCount, cardEvent = cardEvent, whichCard = (object)whichCard ?? false,
                openCard = Top(t, 0), oldOpenCard = Top(t, 1), previousOldOpenCard = Top(t, 1), nextcard = t.Deck.Count > 0 ? (object)t.Deck[0] : false } };
        }

        void StartTurn(Table t, int index, JObject dropped)
        {
            t.Turn = index; t.Phase = "Turn"; t.Count = TableSettings.TurnCount + 1;
            foreach (Seat p in t.Seats) p.Picked = p.PickedOpen = false;
            if (dropped == null) Emit(t, "remainingCardsAndTurn", TurnEvent(t, false, null, 0));
        }

        int Next(Table t)
        {
            int i = t.Turn;
            do i = (i + 1) % t.Seats.Count; while (t.Seats[i].Out);
            return i;
        }

        void TurnStep(Table t)
        {
            Seat p = t.Seats[t.Turn];
            Emit(t, "cardDropTimeCount", Math.Max(t.Count, 0), false, TableSettings.TurnCount, false);
            int spent = TableSettings.TurnCount + 1 - t.Count;
            if (p.Bot && spent == TableSettings.BotSteps) { JObject open = t.Pile.LastOrDefault(); Pick(t, p, open != null && Wanted(t, p.Hand, open) ? "openCard" : "nextcard"); }
            else if (p.Bot && spent == 2 * TableSettings.BotSteps)
            {
                p.Turns++;
                if (TableSettings.BotDeclareTurns > 0 && p.Turns >= TableSettings.BotDeclareTurns) ShowCard(t, p, Worst(t, p));
                else Discard(t, p, Worst(t, p));
            }
            else if (t.Count <= 0)
            {
                if (!p.Picked) Pick(t, p, "nextcard");
                Discard(t, p, p.Hand.Last());
                Players(t);
            }
        }

        void Pick(Table t, Seat p, string category)
        {
            List<JObject> from = category == "openCard" && t.Pile.Count > 0 ? t.Pile : t.Deck;
            JObject c = from[from == t.Pile ? from.Count - 1 : 0];
            from.Remove(c);
            p.Hand.Add(c); p.Picked = true; p.PickedOpen = from == t.Pile;
            Emit(t, "remainingCardsAndTurn", TurnEvent(t, "get", category, int.Parse(p.Id)));
        }

        void Discard(Table t, Seat p, JObject c)
        {
            p.Hand.Remove(c); t.Pile.Add(c); p.Discarded.Add(c);
            t.TurnCount++;
            int actor = int.Parse(p.Id);
            t.Turn = Next(t);
            StartTurn(t, t.Turn, c);
            Emit(t, "remainingCardsAndTurn", TurnEvent(t, "drop", null, actor));
        }

        static JObject Find(List<JObject> cards, JToken card)
        {
            return card == null || card.Type != JTokenType.Object ? null : cards.FirstOrDefault(x => x.Value<long>("cardIndex") == card.Value<long>("cardIndex"));
        }

        /// <summary>Keeps the player's own order of the hand when the cards they send are the server's.</summary>
        static void Adopt(Seat p, JObject o)
        {
            JArray cards = o["cards"] as JArray;
            if (cards == null || cards.Count != p.Hand.Count) return;
            List<JObject> order = cards.Select(x => Find(p.Hand, x)).ToList();
            if (order.Any(x => x == null) || order.Distinct().Count() != p.Hand.Count) return;
            p.Hand = order;
            p.Groups = (o["ResultStatus"]?["groups"] as JArray)?.Select(x => (int)x).ToArray();
        }

        Table Mine(SocketClient c, JObject o, out Seat p)
        {
            Table t = TableOf(c, out p);
            return t != null && t.Phase == "Turn" && t.Seats[t.Turn] == p ? t : null;
        }

        void GetCard(SocketClient c, JArray args)
        {
            Seat p; JObject o = Arg(args);
            Table t = Mine(c, o, out p);
            if (t == null || p.Picked) return;
            Pick(t, p, (string)o["category"] == "openCard" ? "openCard" : "nextcard");
            Adopt(p, o);
        }

        void DropCard(SocketClient c, JArray args)
        {
            Seat p; JObject o = Arg(args);
            Table t = Mine(c, o, out p);
            JObject card = t == null || !p.Picked ? null : Find(p.Hand, o["discardCard"]);
            if (card == null) return;
            Discard(t, p, card);
            Adopt(p, o);
        }

        void DropRound(SocketClient c, JArray args)
        {
            Seat p;
            Table t = TableOf(c, out p);
            if (t == null || t.Phase != "Turn" || p.Out || p.Picked) return;
            Adopt(p, Arg(args));
            Drop(t, p);
        }

        void Drop(Table t, Seat p)
        {
            if (p.Turns == 0 && p.Discarded.Count == 0) p.FirstDrop = true; else p.MiddleDrop = true;
            p.Points = t.Room.Value<int>(p.FirstDrop ? "firstDropPoint" : "middleDropPoint");
            p.Result = "";
            Players(t);
            List<Seat> inGame = t.Seats.Where(x => !x.Out).ToList();
            if (inGame.Count == 1) { inGame[0].Points = 0; EndRound(t, inGame[0]); return; }
            if (t.Phase == "Turn" && t.Seats[t.Turn] == p) { t.Turn = Next(t); StartTurn(t, t.Turn, null); }
        }

        void ShowCards(SocketClient c, JArray args)
        {
            Seat p; JObject o = Arg(args);
            Table t = Mine(c, o, out p);
            JObject card = t == null || !p.Picked ? null : Find(p.Hand, o["discardCard"]);
            if (card == null) return;
            ShowCard(t, p, card);
            Adopt(p, o);
        }

        void ShowCard(Table t, Seat p, JObject card)
        {
            p.Hand.Remove(card); t.Show = card;
            t.ShowSeat = t.Seats.IndexOf(p); t.Phase = "Show"; t.Count = TableSettings.ShowCount + 1;
        }

        void SendShowCards(SocketClient c, JArray args)
        {
            Seat p; JObject o = Arg(args);
            Table t = TableOf(c, out p);
            if (t == null || p.Submitted || (t.Phase != "Show" && t.Phase != "Declare") || (t.Phase == "Show" && t.Seats[t.ShowSeat] != p)) return;
            Adopt(p, o);
            Submit(t, p, o.Value<int?>("userPoints") ?? 80, p.Hand, p.Groups ?? new[] { p.Hand.Count }, (string)o["ResultStatus"]?["result"] ?? "");
        }

        /// <summary>A player's groups are in: the shower's decide a valid show (0 points) or a wrong show (80); the others' give their points.</summary>
        void Submit(Table t, Seat p, int points, List<JObject> hand, int[] groups, string result)
        {
            p.Submitted = true; p.Hand = hand; p.Groups = groups;
            if (t.Phase == "Show")
            {
                if (points > 0)
                {
                    p.WrongShow = true; p.Points = 80; p.Result = "Wrong Show";
                    Seat best = t.Seats.Where(x => x != p && !x.Out).OrderBy(x => HandPoints(t, x.Hand)).First();
                    foreach (Seat x in t.Seats.Where(x => x != p && !x.Out)) { x.Points = x == best ? 0 : HandPoints(t, x.Hand); x.Groups = new[] { x.Hand.Count }; }
                    EndRound(t, best);
                    return;
                }
                p.Points = 0;
                t.Phase = "Declare"; t.Count = TableSettings.ShowCount + 1;
                return;
            }
            p.Points = Math.Min(points, 80); p.Result = "";
            if (t.Seats.All(x => x.Out || x.Submitted)) EndRound(t, t.Seats[t.ShowSeat]);
        }

        void EndRound(Table t, Seat winner)
        {
            double value = t.Room.Value<double>("entryFee"), cut = 1 - t.Room.Value<double>("adminCommission") / 100;
            bool points = !(t.Pool || t.Deal);
            foreach (Seat p in t.Seats) { if (p != winner) p.TotalPoints += p.Points; }
            t.Winner = winner;
            double won = points ? t.Seats.Where(p => p != winner).Sum(p => p.Points * value) * cut : t.Seats.Count * value * cut;
            // Pool and Deal: the entry was taken at the start; once the game is over its winner (the fewest points) gets the prize
            if (!points && GameOver(t)) t.Winner = t.Seats.Where(p => !p.Left).OrderBy(p => p.TotalPoints).ThenBy(p => p != winner).First();
            if (points || GameOver(t)) Pay(t, t.Winner, won);
            t.Won = won;
            t.Phase = "Results"; t.Count = TableSettings.ResultSteps;
            Emit(t, "tableResults", Results(t));
        }

        /// <summary>Cash and private tables: the winner gets won, the others pay their points (Points); winner null takes the entry from each (Pool and Deal).</summary>
        void Pay(Table t, Seat winner, double won)
        {
            double value = t.Room.Value<double>("entryFee");
            bool points = !(t.Pool || t.Deal);
            if (t.Port == 3002 || t.Port == 3004)
                foreach (Seat p in t.Seats.Where(x => !x.Bot && (points || winner == null || x == winner)))
                {
                    User u = _s.FindUser(p.Id);
                    if (u == null) continue;
                    double amount = p == winner ? won : -(points ? p.Points * value : value);
                    if (amount >= 0) u.Withdrawable += amount; else u.Deposit = Math.Max(0, u.Deposit + amount);
                    _s.AddTxn(u, amount >= 0 ? "WIN" : points ? "LOSE" : "CONTEST_JOINED", Math.Abs(amount), amount >= 0 ? 0 : 1, t.Id);
                }
        }

        List<object> Results(Table t)
        {
            double value = t.Room.Value<double>("entryFee");
            bool points = !(t.Pool || t.Deal);
            return Decorated(t, true, t.Seats.Select(p => (object)new
            {
                userId = p.Id, name = p.Name, gamePoints = p.Points, totalPoints = p.TotalPoints, isWinner = p == t.Winner,
                winningAmount = Math.Round(p == t.Winner ? t.Won : points ? p.Points * value : value, 2), isFirstDrop = p.FirstDrop, isMiddleDrop = p.MiddleDrop, round = t.Round,
                cards = p.Hand, cardGroup = new { result = p.Result, groups = p.Groups ?? new[] { p.Hand.Count } }
            }));
        }

        static List<object> Decorated(Table t, bool results, IEnumerable<object> rows)
        {
            List<JObject> list = rows.Select(JObject.FromObject).ToList();
            t.Decorate?.Invoke(t, list, results);
            return list.Cast<object>().ToList();
        }

        // ---------- the opponents' plain rule ----------

        bool Joker(Table t, JObject c) { int n = c.Value<int>("cardNumber"); return n == 0 || n == t.Wild.Value<int>("cardNumber"); }

        static int Value(JObject c) { int n = c.Value<int>("cardNumber"); return n == 0 ? 0 : n == 1 || n > 10 ? 10 : n; }

        /// <summary>A card is wanted when it is a joker or has a partner in the hand: the same rank, or the same suit within two.</summary>
        bool Wanted(Table t, List<JObject> hand, JObject c)
        {
            if (Joker(t, c)) return true;
            return hand.Any(x => x != c && !Joker(t, x) && (x.Value<int>("cardNumber") == c.Value<int>("cardNumber")
                || (x.Value<int>("cardTypeValue") == c.Value<int>("cardTypeValue") && Math.Abs(x.Value<int>("cardNumber") - c.Value<int>("cardNumber")) <= 2)));
        }

        /// <summary>The card to throw: the highest unwanted card, else the highest non-joker (never the card just taken from the pile).</summary>
        JObject Worst(Table t, Seat p)
        {
            List<JObject> may = p.Hand.Where(x => !Joker(t, x) && !(p.PickedOpen && x == p.Hand.Last())).ToList();
            if (may.Count == 0) may = p.Hand.Take(p.Hand.Count - 1).ToList();
            return may.Where(x => !Wanted(t, p.Hand, x)).OrderByDescending(Value).FirstOrDefault() ?? may.OrderByDescending(Value).First();
        }

        /// <summary>An opponent's points: the unwanted cards' values, at most 80.</summary>
        int HandPoints(Table t, List<JObject> hand) { return Math.Min(80, hand.Where(x => !Wanted(t, hand, x)).Sum(Value)); }

        // ---------- history and chat ----------

        void DiscardDetails(SocketClient c, JArray args)
        {
            Seat me;
            Table t = TableOf(c, out me);
            if (t == null) return;
            c.Emit("getDiscardDetails", t.Seats.Select(p => new { userId = p.Id, userName = p.Name, disCards = p.Discarded }).ToList());
        }

        /// <summary>Relays a chat line or emoji to the others; the first opponent answers in kind.</summary>
        void SendMessage(SocketClient c, JArray args)
        {
            Seat me; JObject o = Arg(args);
            Table t = TableOf(c, out me);
            if (t == null) return;
            foreach (Seat p in t.Seats.Where(x => x != me && x.Client != null)) p.Client.Emit("sendMessage", o);
            Seat bot = t.Seats.FirstOrDefault(x => x.Bot);
            if (bot != null) Emit(t, "sendMessage", new { from = bot.Id, message = o.Value<int>("type") == 0 ? "Thanks!" : (string)o["message"], type = o.Value<int>("type"), tableId = t.Id });
        }
    }
}
