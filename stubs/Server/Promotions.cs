// Stand-in for the game's banner images, promo popup and UPI payment app side (no real servers here): the carousel and popup the settings
// and user details name, their images, and the UPI app's "pay" answer for an order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
    public static class Promotions
    {
        const string Cdn = "https://cdn.gamesite.example/banners/";
        /// <summary>The carousel ("url~value~screen|..."; value "false" = an in-app screen, else a link).</summary>
        public const string Carousel = Cdn + "addcash.png~false~AddCash|" + Cdn + "offers.png~true~https://www.gamesite.example/offers|" + Cdn + "transactions.png~false~MyTransactions";
        /// <summary>The promo popup ("url~value~screen"; a test may take it off the settings with null).</summary>
        public static string Popup = Cdn + "popup.png~false~ReferAFriend";

        public static void Register(Action<int, string, Func<Call, object>> map)
        {
            map(443, "/banners/*", c => new RawAnswer { Bytes = Png(640, 200), ContentType = "image/png" });
            map(443, "/upi/pay", UpiPay);
        }

        /// <summary>A PNG's signature and IHDR (its size is all the client's texture reads).</summary>
        static byte[] Png(int w, int h)
        {
            var b = new List<byte> { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' };
            b.AddRange(BitConverter.GetBytes(w).Reverse()); b.AddRange(BitConverter.GetBytes(h).Reverse());
            b.AddRange(new byte[] { 8, 6, 0, 0, 0, 0, 0, 0, 0 });
            return b.ToArray();
        }

        /// <summary>The UPI app paying order tr: PENDING for its first PayWindow while unpaid (the user in the app), then the app's result text.</summary>
        static object UpiPay(Call c)
        {
            Order o;
            if (!c.S.Orders.TryGetValue(c.Q("tr") ?? "", out o)) return new RawAnswer { Bytes = System.Text.Encoding.UTF8.GetBytes("Status=FAILURE&responseCode=ZM"), ContentType = "text/plain" };
            string status = o.Paid == true ? "SUCCESS" : o.Paid == null && DateTime.UtcNow - o.Created < c.S.PayWindow ? "PENDING" : "FAILURE";
            return new RawAnswer { Bytes = System.Text.Encoding.UTF8.GetBytes("txnId=UPI" + o.OrderId + "&responseCode=" + (status == "SUCCESS" ? "00" : "ZM") + "&Status=" + status + "&txnRef=" + o.OrderId), ContentType = "text/plain" };
        }
    }
}
