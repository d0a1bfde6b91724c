// Stand-in for the game's tournament socket (no real servers here): :3008 takeSeat → the start timer ticks, then the round details (positions and prizes).
using System;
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

        TournamentSeats(ServerState s) { _s = s; }

        public static TournamentSeats Register(SocketHub hub, ServerState s)
        {
            TournamentSeats t = new TournamentSeats(s);
            hub.On(3008, "takeSeat", t.TakeSeat);
            return t;
        }

        /// <summary>
        /// `takeSeat {userId, userName, tournamentId}` from a registered player → `tournamentStartTimer [{gameStartTimer, roundName,
        /// currentRoundDeails, qualifier, noOfPrizes}]` once a second down to 1, then `tournamentRoundDetails [{postions:[{postion, prize}],
        /// nextRoundTime, finalRound}]`; anyone else gets `joinRoomMessage {status:false}`.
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
            });
        }
    }
}
