// Stand-in for BestHTTP's JSON helper (no plug-in here): Decode to Dictionary/List/double/string/bool/null, Encode back to JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BestHTTP.JSON
{
    public static class Json
    {
        /// <summary>Objects → Dictionary&lt;string,object&gt;, arrays → List&lt;object&gt;, numbers → double; null when the text is no JSON.</summary>
        public static object Decode(string json)
        {
            try
            {
                var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
                return Convert(JToken.ReadFrom(reader));
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in (JObject)t) d[p.Key] = Convert(p.Value);
                    return d;
                case JTokenType.Array:
                    var l = new List<object>();
                    foreach (var e in (JArray)t) l.Add(Convert(e));
                    return l;
                case JTokenType.Integer:
                case JTokenType.Float: return (double)t;
                case JTokenType.Boolean: return (bool)t;
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return t.ToString();
            }
        }

        /// <summary>Dictionaries, lists, strings, bools and numbers to JSON text; whole numbers are written without a fraction.</summary>
        public static string Encode(object json)
        {
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw)) Write(w, json);
            return sw.ToString();
        }

        static void Write(JsonWriter w, object o)
        {
            switch (o)
            {
                case null: w.WriteNull(); break;
                case string s: w.WriteValue(s); break;
                case bool b: w.WriteValue(b); break;
                case double _:
                case float _:
                case decimal _:
                    double v = System.Convert.ToDouble(o, CultureInfo.InvariantCulture);
                    if (Math.Floor(v) == v && Math.Abs(v) < 1e15) w.WriteValue((long)v); else w.WriteValue(v);
                    break;
                case IConvertible c when c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.UInt64:
                    w.WriteRawValue(c.ToString(CultureInfo.InvariantCulture)); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry e in dict) { w.WritePropertyName(System.Convert.ToString(e.Key, CultureInfo.InvariantCulture)); Write(w, e.Value); }
                    w.WriteEndObject(); break;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (var e in list) Write(w, e);
                    w.WriteEndArray(); break;
                default: JToken.FromObject(o).WriteTo(w); break;
            }
        }
    }
}
