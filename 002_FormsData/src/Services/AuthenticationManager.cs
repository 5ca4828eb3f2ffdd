/*
 * Wraps the account endpoints, using a new HttpClient for each call. GetCompanyDetails looks up a
 * company on a system endpoint, taken from an environment variable or a built-in default. The
 * other calls use the endpoint stored on Identity.Current.Token.Company, so that token must be set
 * first. Login, RefreshTokenAsync and ValidateFacebookUser return the raw response text, and their
 * failures surface as UnauthorizedAccessException.
 */
using Forms.Common.Core;
using Forms.Common.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Forms.Data.Services
{
    public class AuthenticationManager
    {
        public static async Task<CompanyDetails> GetCompanyDetails(string company)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // The environment variable overrides the built-in address when it is set.
                    client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("FORMS_SYSTEM_ENDPOINT") ?? "https://system.vendor.example");
                    // The company name is escaped, so any character in it reaches the server as typed.
                    var resp = await client.GetAsync("api/system/endpoint?company=" + Uri.EscapeDataString(company));
                    var respContent = await resp.Content.ReadAsStringAsync();
                    // Only a success status is deserialized; any other status is logged with the
                    // response body and falls through to the throw below.
                    if (resp.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<CompanyDetails>(respContent);
                    }
                    else
                    {
                        Logger.Log("Failed to retrieve company details", "");
                        Logger.Log("Failed to retrieve company details", respContent);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log("Company details failure", "");
                Logger.Log("Company details failure", e);
            }
            // Reached after a failing status or any caught exception, so callers get
            // UnauthorizedAccessException in both cases.
            throw new UnauthorizedAccessException();
        }

        public static async Task<string> Login(string username, string password)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(Identity.Current.Token.Company.Endpoint);

                    // Sends a password grant as a form-encoded body to the token path under the
                    // company endpoint.
                    var result = await client.PostAsync("token", new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("grant_type", "password"),
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password)
                    }));

                    // The body is returned whatever the status code, so an error reply from the
                    // server reaches the caller as text, not as an exception.
                    return await result.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
            }
            // Reached only when the request or the body read throws, e.g. on a network failure or
            // when Identity.Current.Token is null, because the exception is discarded above.
            throw new UnauthorizedAccessException();
        }

        public static async Task<string> RefreshTokenAsync(string token)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(Identity.Current.Token.Company.Endpoint);

                    // Exchanges a refresh token with the refresh_token grant; like Login, it
                    // returns the response text unparsed.
                    var response = await client.PostAsync("token", new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("grant_type", "refresh_token"),
                        new KeyValuePair<string, string>("refresh_token", token)
                    }));

                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
            }
            throw new UnauthorizedAccessException();
        }

        public static async Task<string> ValidateFacebookUser(string accessToken)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(Identity.Current.Token.Company.Endpoint);

                    var response = await client.GetAsync("/api/account/facebook?token=" + accessToken);
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
            }
            throw new UnauthorizedAccessException();
        }

        public static async Task DeviceInfo(DeviceModel deviceModel)
        {
            try
            {
                // Posts the device details as JSON with the bearer token; a failure is logged and
                // not rethrown.
                await MobileHttp.PostJsonWithTokenAsync("/api/user/deviceinfo", JsonConvert.SerializeObject(deviceModel));
            }
            catch (Exception e)
            {
                Logger.Log("Failed to submit device info", e);
            }
        }
    }
}
