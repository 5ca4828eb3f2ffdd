// Stand-in for Org.Json and Android.Util.Base64 (Mono.Android), so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses. JSON is handed on to Newtonsoft.Json.
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Org.Json
{
    public class JSONException : Exception
    {
        public JSONException(string message) : base(message) { }
    }

    public class JSONObject : Java.Lang.Object
    {
        readonly JObject _o;

        public JSONObject(string json)
        {
            try
            {
                // Date-like strings stay strings, as they do in org.json.
                var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
                _o = JObject.Load(reader);
            }
            catch (JsonReaderException e)
            {
                throw new JSONException(e.Message);
            }
        }

        public bool Has(string name) => name != null && _o.ContainsKey(name);

        // As org.json does: any value is turned into its string form; a missing key throws.
        public string GetString(string name)
        {
            var v = Get(name);
            if (v is JValue jv)
            {
                if (jv.Type == JTokenType.Null)
                {
                    return "null";
                }
                if (jv.Type == JTokenType.Boolean)
                {
                    return (bool)jv ? "true" : "false";
                }
                return Convert.ToString(jv.Value, CultureInfo.InvariantCulture);
            }
            return v.ToString(Formatting.None);
        }

        public long GetLong(string name) => (long)Math.Truncate(GetNumber(name, "long"));

        public int GetInt(string name) => (int)Math.Truncate(GetNumber(name, "int"));

        JToken Get(string name)
        {
            if (!Has(name))
            {
                throw new JSONException("No value for " + name);
            }
            return _o[name];
        }

        // Numbers and numeric strings are accepted, as org.json's getLong/getInt accept them.
        double GetNumber(string name, string type)
        {
            var v = Get(name);
            if (v.Type == JTokenType.Integer || v.Type == JTokenType.Float)
            {
                return (double)v;
            }
            if (v.Type == JTokenType.String
                && double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
            {
                return d;
            }
            throw new JSONException("Value " + v.ToString(Formatting.None) + " at " + name + " cannot be converted to " + type);
        }
    }
}

namespace Android.Util
{
    [Flags] public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, UrlSafe = 8 }

    public static class Base64
    {
        // As Android's decoder: characters outside the alphabet are skipped, padding is optional,
        // and UrlSafe uses '-' and '_' in place of '+' and '/'.
        public static byte[] Decode(byte[] input, Base64Flags flags)
        {
            var urlSafe = (flags & Base64Flags.UrlSafe) != 0;
            var chars = new System.Text.StringBuilder(input.Length + 3);
            foreach (var b in input)
            {
                var c = (char)b;
                if (c == '=')
                {
                    break;
                }
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
                {
                    chars.Append(c);
                }
                else if (urlSafe && (c == '-' || c == '_'))
                {
                    chars.Append(c == '-' ? '+' : '/');
                }
                else if (!urlSafe && (c == '+' || c == '/'))
                {
                    chars.Append(c);
                }
            }
            if (chars.Length % 4 == 1)
            {
                throw new ArgumentException("bad base-64");
            }
            while (chars.Length % 4 != 0)
            {
                chars.Append('=');
            }
            return Convert.FromBase64String(chars.ToString());
        }
    }
}
