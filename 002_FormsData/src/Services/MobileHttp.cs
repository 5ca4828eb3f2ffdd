/*
 * Makes authorized HTTP calls against the company endpoint held in Identity.Current and turns the
 * replies into objects or bytes. Each call builds a new HttpClient through Client(), which sets
 * the base address and, when a token exists, the bearer and Device headers; the client is disposed
 * when the call ends. Every reply passes through ProcessExceptionsAsync: a 401 becomes
 * UnauthorizedException, and any other failing status becomes HttpRequestException carrying the
 * body. Successful JSON replies are then deserialized with Json.NET.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Forms.Data;
using System;
using System.Net;

namespace Forms.Data.Services
{
    public static class MobileHttp
    {
        /// <summary>
        /// Relative URLs passed to the public methods resolve against this address.
        /// </summary>
        private static string Endpoint()
        {
            return Identity.Current.Token.Company.Endpoint;
        }

        private static HttpClient Client()
        {
            var client = new HttpClient
            {
                BaseAddress = new Uri(Endpoint())
            };

            if (Identity.Current.Token != null)
            {
                // These headers go on every request from this client; the token is read when the
                // client is created, so a refreshed token takes effect from the next call.
                client.DefaultRequestHeaders.Add("Authorization", "bearer " + Identity.Current.Token.AccessToken);
                client.DefaultRequestHeaders.Add("Device", Identity.Current.DeviceID);
            }

            return client;
        }

        /// <summary>
        /// Method intended to delete an object on the remote server and return the new object state, for example deleting a record and getting the updated list of records
        /// </summary>
        public static async Task<T> DeleteAsync<T>(string url)
        {
            using (var client = Client())
            {
                var response = await client.DeleteAsync(url);

                return await ProcessJsonResponseAsync<T>(response);
            }
        }

        /// <summary>
        /// Method intended to post an object to the remote server and return a resulting object, for example asking for a like list based on a physical list
        /// </summary>
        public static async Task<T> PostJsonAsync<T>(string url, string json)
        {
            using (var client = Client())
            {
                var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));

                return await ProcessJsonResponseAsync<T>(response);
            }
        }

        public static async Task<T> PostJsonWithTokenAsync<T>(string url)
        {
            // Posts an empty body with the JSON content type.
            return await PostJsonWithTokenAsync<T>(url, "");
        }

        public static async Task PostJsonWithTokenAsync(string url)
        {
            await PostJsonWithTokenAsync(url, "");
        }

        public static async Task<T> PostJsonWithTokenAsync<T>(string url, string json)
        {
            using (var client = Client())
            {
                var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));

                return await ProcessJsonResponseAsync<T>(response);
            }
        }

        public static async Task PostJsonWithTokenAsync(string url, string json)
        {
            using (var client = Client())
            {
                var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));

                await ProcessExceptionsAsync(response);
            }
        }

        /// <summary>
        /// Take the JSON response and turn it into our object type
        /// </summary>
        private static async Task<T> ProcessJsonResponseAsync<T>(HttpResponseMessage response)
        {
            // Checking the status first keeps a failing reply away from the deserializer, so
            // callers get the status-based exception and not a JSON error.
            await ProcessExceptionsAsync(response);

            string respText = await response.Content.ReadAsStringAsync();
            // A body of null deserializes to default(T).
            return JsonConvert.DeserializeObject<T>(respText);
        }

        /// <summary>
        /// Get a JSON result and turn it into our object type
        /// </summary>
        public static async Task<T> GetAsync<T>(string url)
        {
            using (var client = Client())
            {
                var response = await client.GetAsync(url);

                return await ProcessJsonResponseAsync<T>(response);
            }
        }

        /// <summary>
        /// Get a raw result, most likely a file
        /// </summary>
        public static async Task<byte[]> GetRawAsync(string url)
        {
            // Unlike the JSON helpers, this returns the body as raw bytes once the status check
            // passes.
            using (var client = Client())
            {
                var response = await client.GetAsync(url);

                await ProcessExceptionsAsync(response);

                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        private static async Task ProcessExceptionsAsync(HttpResponseMessage response)
        {
            // A 401 is tested before the general success check so that it maps to
            // UnauthorizedException; e.g. a 401 throws that, while a 404 or 500 throws
            // HttpRequestException with the response body as its message.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException();
            }
            else if (!response.IsSuccessStatusCode)
            {
                string respText = await response.Content.ReadAsStringAsync();
                throw new HttpRequestException(respText);
            }
        }

        public static async Task<T> GetWithTokenAsync<T>(string url)
        {
            using (var client = Client())
            {
                var resp = await client.GetAsync(url);

                await ProcessExceptionsAsync(resp);

                // ProcessJsonResponseAsync checks the status again before it reads the body.
                return await ProcessJsonResponseAsync<T>(resp);
            }
        }

        public static async Task<bool> GetWithTokenAsync(string url)
        {
            using (var client = Client())
            {
                var resp = await client.GetAsync(url);

                await ProcessExceptionsAsync(resp);

                // Returns true only when the status check passed; a failing status throws instead
                // of returning false.
                return true;
            }
        }

        public static async Task<(byte[] Data, string FileName)> DownloadFile(string url)
        {
            using (var client = Client())
            {
                var resp = await client.GetAsync(url);

                await ProcessExceptionsAsync(resp);

                // The file name comes from the reply's Content-Disposition header.
                return (await resp.Content.ReadAsByteArrayAsync(), resp.Content.Headers.ContentDisposition.FileName);
            }
        }

        public static async Task PostFileAsync(string url, byte[] data, string fileName, string mediaType)
        {
            using (var client = Client())
            {
                var fileContent = new ByteArrayContent(data);
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(mediaType);
                // The file travels as the single part of a multipart form, labeled with the given
                // file name and media type.
                fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    FileName = fileName
                };
                var formData = new MultipartFormDataContent { fileContent };
                var resp = await client.PostAsync(url, formData);
                await ProcessExceptionsAsync(resp);
            }
        }
    }

    /// <summary>
    /// Thrown by ProcessExceptionsAsync for a 401 reply.
    /// </summary>
    public class UnauthorizedException : Exception
    {
    }
}
