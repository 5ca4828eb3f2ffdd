/*
 * Reports errors to a remote logging service as JSON and keeps them in the local Logs table when
 * they cannot be sent. Every overload funnels into the four-argument Log. The exception overload
 * flattens the exception chain into one text, the message gains details of the current identity's
 * token when one is available, and the result is posted with a blocking wait, so each call is
 * synchronous for its caller.
 */
using Forms.Common.Core;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Forms.Data.Services
{
    /// <summary>
    /// Its lower-case property names become the JSON field names of the posted body, since the
    /// object is serialized as is.
    /// </summary>
    public class ErrorObj
    {
        public string appKey { get; set; }
        public string message { get; set; }
        public string exception { get; set; }
        public string info { get; set; }
    }

    public abstract class Logger
    {
        public static void Log(Exception e)
        {
            Log("", e);
        }

        /// <summary>
        /// Builds the exception text before delegating: first the chain, then a header line, then
        /// the outer stack trace. A null exception yields only the header line.
        /// </summary>
        public static void Log(string message, Exception e)
        {

            var stackTrace = new StringBuilder();

            var current = e;

            // Walks the outer exception and then each InnerException in turn. Each ToString
            // includes that exception's type, message and stack trace, so an exception wrapping
            // one inner exception contributes two entries.
            while (current != null)
            {
                stackTrace.AppendLine(current.ToString());
                current = current.InnerException;
            }

            stackTrace.AppendLine("======== Stack Trace ========");
            if (e != null)
            {
                stackTrace.AppendLine(e.StackTrace);
            }

            Log(message, stackTrace.ToString());

        }

        public static void Log(string message, string exception)
        {
            Log(message, exception, "");
        }

        public static void Log(string message, string exception, string info)
        {
            try
            {
                //log message with current token info attached.
                var token = Identity.Current.Token;
                if (token != null && token.Company != null)
                {
                    var tokData = new StringBuilder();
                    tokData.AppendLine($"Company: {token.Company.Name}");
                    tokData.AppendLine($"User: {token.Username} [{token.UserID}]");
                    tokData.AppendLine($"Expires: {token.Expires}");
                    // Aggregate throws on an empty sequence, which is why Any is checked first.
                    // Groups 3 and 7 give "3,7", and a null or empty list gives an empty value.
                    tokData.AppendLine($"Groups: {(token.Groups != null && token.Groups.Any() ? token.Groups.Select(s => s.ToString()).Aggregate((a, b) => a + "," + b) : "")}");
                    tokData.AppendLine($"Roles: {(token.Roles != null && token.Roles.Any() ? token.Roles.Select(s => s.ToString()).Aggregate((a, b) => a + "," + b) : "")}");
                    tokData.AppendLine($"App Version: {AppInfo.VersionString}");
                    tokData.AppendLine();
                    tokData.Append(message);
                    message = tokData.ToString();
                }
            }
            catch (Exception)
            {
                // it fails just continue with logging without token.
            }

            try
            {
                using (var client = new HttpClient())
                {
                    // The endpoint comes from the FORMS_ERROR_LOGGER environment variable when it
                    // is set, and from a fixed default address otherwise.
                    client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("FORMS_ERROR_LOGGER") ?? "https://errors.example/");
                    var data = JsonConvert.SerializeObject(new ErrorObj
                    {
                        appKey = "YOUR_APP_KEY",
                        message = message,
                        exception = exception,
                        info = info
                    });

                    var encodedContent = new StringContent(data, Encoding.UTF8, "application/json");
                    // Result blocks the calling thread until the post completes or fails.
                    var response = client.PostAsync("ErrorLogger.svc/log", encodedContent).Result;

                    if (!response.IsSuccessStatusCode)
                    {
                        // A refused entry is kept in the local Logs table, as an unsent one is.
                        var content = response.Content.ReadAsStringAsync().Result;
                        throw new HttpRequestException(content);
                    }
                }
            }
            catch (Exception)
            {
                // If sending fails or is refused, the entry is stored in the local Logs table by a
                // task that is not awaited, so this method returns before the entry is saved.
                Task.Run(async () =>
                {
                    // The stored message is the one already prefixed with token details.
                    await DatabaseManager.Database.Logs.InsertOrReplaceAsync(new LogModel
                    {
                        Message = message,
                        StackTrace = exception,
                        Info = info
                    });
                });
            }
        }

        public static void Debug(string message)
        {
        }
    }
}
