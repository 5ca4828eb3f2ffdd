/*
 * Holds a signed-in session taken from a JSON token response whose access_token is a JWT, and
 * keeps it as JSON in private shared preferences. The constructors and UpdateToken call ParseToken
 * to fill the expiry, user, role and group claims. Get restores a saved instance under the same
 * key that Save writes. Logout and ClearCompany blank fields in memory and then save, so the
 * stored copy matches.
 */
using Android.Content;
using Android.Util;
using Forms.Data.Services;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using Forms.Common.Core;

namespace Forms.Mobile.Droid
{
    class Token : IToken
    {
        private string _token;

        public TokenProvider Provider { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime Expires { get; set; }
        /// <summary>
        /// Both sides are UTC clock values, because Expires comes from the JWT exp seconds through
        /// FromUnixTimeSeconds, so the token counts as valid only while that instant is still
        /// ahead.
        /// </summary>
        public bool IsValid => Expires > DateTimeOffset.UtcNow.DateTime;
        public int UserID { get; set; }

        public string Username { get; set; }

        public int[] Groups { get; set; }

        public CompanyDetails Company { get; set; }

        public string[] Roles { get; set; }

        /// <summary>
        /// Json.NET calls this constructor when Get rebuilds a saved token, then sets the
        /// properties from the stored JSON.
        /// </summary>
        public Token()
        {
        }

        public Token(string token)
        {
            Provider = TokenProvider.Local;
            ParseToken(token);
        }

        public Token(string token, TokenProvider provider)
        {
            Provider = provider;
            ParseToken(token);
        }

        /// <summary>
        /// Returns true and saves only when the newly parsed expiry lies in the future; otherwise
        /// the fields changed by parsing stay in memory but nothing is written.
        /// </summary>
        public bool UpdateToken(string token, Context context)
        {
            ParseToken(token);

            if (IsValid)
            {
                Save(context);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when nothing was saved or the stored string is blank.
        /// </summary>
        public static Token Get(Context context)
        {
            var prefs = context.GetSharedPreferences("TOKEN", FileCreationMode.Private);
            Token t = null;
            if (prefs.Contains("auth_token"))
            {
                string json = prefs.GetString("auth_token", "");
                if (!string.IsNullOrWhiteSpace(json))
                {
                    t = JsonConvert.DeserializeObject<Token>(json);
                }
            }
            return t;
        }

        public void Save(Context context)
        {
            var prefs = context.GetSharedPreferences("TOKEN", FileCreationMode.Private);
            var editor = prefs.Edit();
            // Serializes every public property, Company and Provider included, so Get can restore
            // the whole object.
            string val = JsonConvert.SerializeObject(this);
            editor.PutString("auth_token", val);
            editor.Commit();
        }

        /// <summary>
        /// Company and Provider are kept, and setting Expires to MinValue makes IsValid false
        /// before the blanked token is written.
        /// </summary>
        public void Logout(Context context)
        {
            AccessToken = "";
            RefreshToken = null;
            Username = "";
            UserID = 0;
            Groups = null;
            Expires = DateTime.MinValue;
            Roles = null;
            Save(context);
        }

        public void ClearCompany(Context context)
        {
            Company = null;
            Logout(context);
        }

        /// <summary>
        /// Fields are set only when their claims are present, so RefreshToken, Roles and Groups
        /// keep earlier values when absent; any exception is logged and leaves whatever was
        /// assigned before it.
        /// </summary>
        private void ParseToken(string token)
        {
            try
            {
                var t = new Org.Json.JSONObject(token);
                if (t.Has("refresh_token"))
                {
                    RefreshToken = t.GetString("refresh_token");
                }

                AccessToken = t.GetString("access_token");

                var split = AccessToken.Split('.');
                if (split.Length != 3)
                {
                    throw new ArgumentException("Malformed JWT.");
                }

                // The middle JWT segment is the base64url-encoded JSON payload.
                var body = split[1];
                byte[] decodedBody = Encoding.UTF8.GetBytes(body);
                string p = Encoding.UTF8.GetString(Base64.Decode(decodedBody, Base64Flags.UrlSafe));

                var payload = new Org.Json.JSONObject(p);

                long exp = payload.GetLong("exp");
                Expires = DateTimeOffset.FromUnixTimeSeconds(exp).DateTime;
                UserID = payload.GetInt("nameid");
                Username = payload.GetString("unique_name");

                if (payload.Has("role"))
                {
                    Roles = payload.GetString("role").Split(',').ToArray();
                }

                if (payload.Has("com.forms.groups"))
                {
                    // A claim of "1,2,5" becomes [1, 2, 5]; a non-numeric entry throws, and the
                    // catch below logs it.
                    Groups = payload.GetString("com.forms.groups").Split(',').Select(s => int.Parse(s)).ToArray();
                }
            }
            catch (Exception e)
            {
                Logger.Log("Failed to parse token", e);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match; false when no roles were parsed.
        /// </summary>
        public bool InRole(string role)
        {
            return Roles != null && Roles.Any(a => a == role);
        }
    }
}
