// Stand-in for Org.Json and Android.Util.Base64 (Mono.Android), so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly Newtonsoft.Json.Linq.JObject _o;
        public JSONObject(string json) { _o = Newtonsoft.Json.Linq.JObject.Parse(json); }
        public bool Has(string name) => _o.ContainsKey(name);
        public string GetString(string name) => (string)_o[name] ?? throw new System.Exception("JSONException: No value for " + name);
        public long GetLong(string name) => (long)_o[name];
        public int GetInt(string name) => (int)_o[name];
    }
}

namespace Android.Util
{
    [Flags] public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, UrlSafe = 8 }
    public static class Base64 { public static byte[] Decode(byte[] input, Base64Flags flags) => input; }
}
