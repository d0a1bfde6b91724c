// Stand-in for the game's private-table lobby socket (no real servers here): :3004 createPrivateRoom gives a room code, getPrivateRoomDetails looks one up.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public class PrivateRooms
    {
        /// <summary>Room code → roomId of the private rooms created so far (one server per process; use under the state lock).</summary>
        public static readonly Dictionary<string, string> Codes = new Dictionary<string, string>();
        readonly ServerState _s;

        PrivateRooms(ServerState s) { _s = s; }

        public static PrivateRooms Register(SocketHub hub, ServerState s)
        {
            PrivateRooms p = new PrivateRooms(s);
            hub.On(3004, "createPrivateRoom", p.Create);
            hub.On(3004, "getPrivateRoomDetails", p.Details);
            return p;
        }

        /// <summary>`createPrivateRoom {roomId, playersCount, pointOrEntry, userId}` → `getPrivateRoomDetails {success:1, result:{roomId, tableId: code}}`.</summary>
        void Create(SocketClient c, JArray args)
        {
            JObject o = args.FirstOrDefault() as JObject ?? new JObject();
            string roomId = (string)o["roomId"];
            if (roomId == null || _s.FindRoom(roomId) == null) { Answer(c, null, null, "Room not found"); return; }
            c.UserId = (string)o["userId"];
            string code;
            do code = Random.Shared.Next(100000, 1000000).ToString(); while (Codes.ContainsKey(code));
            Codes[code] = roomId;
            Answer(c, roomId, code, "Private room created");
        }

        /// <summary>`getPrivateRoomDetails {tableId: code}` → the room of that code, or success 0 with a message.</summary>
        void Details(SocketClient c, JArray args)
        {
            string code = ((string)(args.FirstOrDefault() as JObject)?["tableId"] ?? "").Trim();
            string roomId;
            if (Codes.TryGetValue(code, out roomId)) Answer(c, roomId, code, "Room found");
            else Answer(c, null, null, "Invalid room code");
        }

        static void Answer(SocketClient c, string roomId, string code, string message)
        {
            c.Emit("getPrivateRoomDetails", new { success = roomId != null ? 1 : 0, result = roomId != null ? new { roomId = roomId, tableId = code } : null, message = message });
        }
    }
}
