/*
 * Base activity that keeps the user signed in. On each resume, if the current identity lacks a
 * valid token and TryAuthenticate is true, it tries to renew the token from the stored refresh
 * token. If renewal fails, it opens the login screen and finishes every activity in the task below
 * it. Subclasses can set TryAuthenticate to false to skip the automatic check and call
 * AuthenticateOrLogoutAsync themselves.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;

using AndroidX.AppCompat.App;

using Forms.Data;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Activities
{
    public class SecurityActivity : AppCompatActivity
    {
        public bool IsValidatedUser
        {
            get
            {
                // A null identity or null token counts as not validated; otherwise the token's own
                // IsValid decides.
                return Identity.Current?.Token != null && (Identity.Current.Token as Token).IsValid;
            }
        }

        /// <summary>
        /// On by default, so every subclass checks the token on resume unless it opts out.
        /// </summary>
        public bool TryAuthenticate { get; set; } = true;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override async void OnResume()
        {
            base.OnResume();

            if (!IsValidatedUser && TryAuthenticate)
            {
                await AuthenticateOrLogoutAsync();
            }
        }

        /// <summary>
        /// Renews the token from the stored refresh token.
        /// </summary>
        /// <returns>bool</returns>
        public async Task<bool> AuthenticateFromRefreshToken()
        {
            try
            {
                if (Identity.Current.Token != null)
                {
                    var refreshToken = Identity.Current.Token.RefreshToken;

                    // An empty or whitespace refresh token skips renewal and falls through to
                    // return false.
                    if (!string.IsNullOrWhiteSpace(refreshToken))
                    {
                        try
                        {
                            var json = await AuthenticationManager.RefreshTokenAsync(refreshToken);

                            // An "invalid_grant" reply means the refresh token was rejected, so
                            // the user is logged out. Any other reply is handed to UpdateToken,
                            // and a false result from it is only logged.
                            if (!json.Contains("invalid_grant"))
                            {
                                if ((Identity.Current.Token as Token).UpdateToken(json, this))
                                {
                                    return true;
                                }
                                await Log.ErrorAsync("Failed to update token", "AuthenticateFromRefreshToken");
                            }
                            else
                            {
                                (Identity.Current.Token as Token).Logout(this);
                                await Log.ErrorAsync("Invalid grant", json);

                            }
                        }
                        catch (System.UnauthorizedAccessException)
                        {
                            // Only this exception returns at once; any other error reaches the
                            // outer catch and also ends in false.
                            await Log.ErrorAsync("Unauthorized", "AuthenticateFromRefreshToken");
                            return false;
                        }
                    }
                }
                else
                {
                    await Log.ErrorAsync("Token is null", "AuthenticateOrLogoutAsync");
                }
            }
            catch (Exception ex)
            {
                await Log.ErrorAsync("Failed to refesh token", ex);
            }

            // Every path that did not renew the token ends here: null token, blank refresh token,
            // invalid grant, failed update or an exception.
            return false;
        }

        /// <summary>
        /// Authenticates the or logout asynchronous.
        /// </summary>
        /// <returns>bool</returns>
        public async Task<bool> AuthenticateOrLogoutAsync()
        {
            var isValid = await AuthenticateFromRefreshToken();

            if (isValid) return true;

            // NewTask with ClearTop starts the login screen on a fresh stack, and FinishAffinity
            // closes this activity and those below it in the task.
            var intent = new Intent(this, typeof(LoginActivity));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            StartActivity(intent);
            FinishAffinity();
            return false;
        }
    }
}
