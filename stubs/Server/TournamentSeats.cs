// Stand-in for the game's tournament socket (no real servers here): :3008 takeSeat → the start timer ticks, then the round details (positions and prizes), then a table played deal by deal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public class TournamentSeats
    {
        /// <summary>Seconds the start timer counts down from after a takeSeat.</summary>
        public int StartSeconds = 5;
        readonly ServerState _s;
        readonly Tables _tables;

        TournamentSeats(ServerState s, Tables tables) { _s = s; _tables = tables; }

        public static TournamentSeats Register(SocketHub hub, ServerState s, Tables tables)
        {
            TournamentSeats t = new TournamentSeats(s, tables);
            hub.On(3008, "takeSeat", t.TakeSeat);
            return t;
        }

        /// <summary>
        /// `takeSeat {userId, userName, tournamentId}` from a registered player → `tournamentStartTimer [{gameStartTimer, roundName,
        /// currentRoundDeails, qualifier, noOfPrizes}]` once a second down to 1, then `tournamentRoundDetails [{postions:[{postion, prize}],
        /// nextRoundTime, finalRound}]`, then the player is seated at the tournament's table (see Play); anyone else gets `joinRoomMessage {status:false}`.
        /// </summary>
        void TakeSeat(SocketClient c, JArray args)
        {
            JObject o = args.FirstOrDefault() as JObject ?? new JObject();
            string tid = (string)o["tournamentId"], uid = (string)o["userId"];
            JObject t = _s.Tournaments.Cast<JObject>().FirstOrDefault(x => x.Value<string>("tournamentId") == tid);
            if (t == null || uid == null || !_s.Registrations.ContainsKey(tid + ":" + uid))
            {
                c.Emit("joinRoomMessage", new { status = false, message = "You are not registered for this tournament" });
                return;
            }
            c.UserId = uid;
            c.Items["tournamentId"] = tid;
            JObject round = (JObject)t["structure"][0];
            JArray prizes = (JArray)t["positions"];
            _ = Task.Run(async () =>
            {
                for (int s = StartSeconds; s >= 1 && c.Connected; s--)
                {
                    c.Emit("tournamentStartTimer", new { gameStartTimer = s, roundName = round["roundName"], currentRoundDeails = round["deals"] + " deals",
                        qualifier = round["qualifiers"], noOfPrizes = prizes.Sum(p => p.Value<int>("noOfPrizes")) });
                    await Task.Delay(1000);
                }
                c.Emit("tournamentRoundDetails", new { postions = prizes.Select(p => new { postion = int.Parse(((string)p["position"]).Split('-')[0]), prize = "₹" + p["prizeAmount"] }),
                    nextRoundTime = 0, finalRound = t["structure"].Count() == 1 });
                lock (_s) if (c.Connected) Play(c, t, uid, (string)o["userName"]);
            });
        }

        /// <summary>
        /// A table in the first Point room (6 seats, no fees) played like a cash table, deal after deal through every round of the structure
        /// (its "deals"). Rows carry tournamentRound, totalRounds, currentDeal, totalGameDeals (and tournamentId, tournamentTableUserId in the
        /// playerObject). After a round's last deal the rows rank the seats by total points: in the final round tournamentWinner, rank and
        /// prizeAmount (from positions; credited to the winnings), else qualifiedForNextRound (the qualifiers' leading number, else 1);
        /// the others leave and the totals restart. The table ends after the final deal, or when no human qualified.
        /// </summary>
        void Play(SocketClient c, JObject t, string uid, string name)
        {
            JObject room = (JObject)_s.Rooms.Cast<JObject>().First(r => (string)r["gameType"] == "Point").DeepClone();
            room["players"] = 6; room["entryFee"] = 0;
            int[] deals = t["structure"].Select(r => int.Parse((string)r["deals"])).ToArray();
            HashSet<int> ranked = new HashSet<int>();
            Func<Table, int> round = x => { int n = x.Round, r = 0; while (r < deals.Length - 1 && n > deals[r]) n -= deals[r++]; return r; };
            Func<Table, int> deal = x => x.Round - deals.Take(round(x)).Sum();
            Func<Table, bool> last = x => deal(x) == deals[round(x)];
            Func<Table, List<Seat>> ranking = x => x.Seats.Where(p => !p.Left).OrderBy(p => p.TotalPoints).ThenBy(p => p != x.Winner).ToList();
            _tables.Join(c, room, uid, name, "T" + t["tournamentId"], x =>
            {
                x.Decorate = (tb, rows, results) =>
                {
                    int r = round(tb);
                    List<Seat> rank = ranking(tb);
                    for (int i = 0; i < rows.Count; i++)
                    {
                        Seat p = tb.Seats[i];
                        JObject row = rows[i];
                        row["tournamentRound"] = r + 1; row["totalRounds"] = deals.Length; row["currentDeal"] = deal(tb); row["totalGameDeals"] = deals[r];
                        row["tournamentId"] = (string)t["tournamentId"]; row["tournamentTableUserId"] = tb.Id + "-" + p.Id;
                        if (!results || !last(tb) || p.Left) continue;
                        int place = rank.IndexOf(p) + 1;
                        if (r < deals.Length - 1) { row["qualifiedForNextRound"] = place <= Qualifiers(t, r); continue; }
                        row["tournamentWinner"] = place == 1; row["rank"] = place; row["prizeAmount"] = Prize(t, place);
                    }
                    if (!results || !last(tb) || r < deals.Length - 1 || !ranked.Add(r)) return;
                    foreach (Seat p in rank.Where(p => !p.Bot))
                    {
                        User u = _s.FindUser(p.Id);
                        double prize = Prize(t, rank.IndexOf(p) + 1);
                        if (u != null && prize > 0) { u.Withdrawable += prize; _s.AddTxn(u, "WIN", prize, 0, tb.Id); }
                    }
                };
                x.IsOver = tb =>
                {
                    int r = round(tb);
                    if (!last(tb)) return false;
                    if (r == deals.Length - 1) return true;
                    if (ranked.Add(r))
                    {
                        List<Seat> rank = ranking(tb);
                        foreach (Seat p in rank.Skip(Qualifiers(t, r))) p.Left = true;
                        foreach (Seat p in tb.Seats) p.TotalPoints = 0;
                    }
                    return tb.Seats.All(p => p.Bot || p.Left);
                };
            });
        }

        static int Qualifiers(JObject t, int round)
        {
            string q = ((string)t["structure"][round]["qualifiers"] ?? "").Split(' ')[0];
            int n;
            return int.TryParse(q, out n) ? n : 1;
        }

        static double Prize(JObject t, int place)
        {
            JToken p = t["positions"].FirstOrDefault(x => { string[] a = ((string)x["position"]).Split('-'); return place >= int.Parse(a[0]) && place <= int.Parse(a[a.Length - 1]); });
            return p == null ? 0 : p.Value<double>("prizeAmount");
        }
    }
}
