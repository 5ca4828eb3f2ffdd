/*
 * Formats error reports and passes them to Logger.Log. The exception overload turns the exception
 * and its inner exceptions into text and adds the outer exception's stack trace. Every overload
 * ends in the three-argument form, which appends device details to the info text.
 */
using Forms.Data.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Forms.Data
{
    public static class Log
    {
        public static async Task ErrorAsync(string message, Exception exception)
        {
            System.Text.StringBuilder stackTrace = new System.Text.StringBuilder();
            Exception currentException = exception;
            // Walks the InnerException chain, so an exception with one inner exception gives two
            // ToString blocks before the stack trace marker.
            while (currentException != null)
            {
                stackTrace.AppendLine(currentException.ToString());
                currentException = currentException.InnerException;
            }
            stackTrace.AppendLine("======== Stack Trace ========");
            stackTrace.AppendLine(exception.StackTrace);
            await ErrorAsync(message, stackTrace.ToString(), "");
        }

        public static async Task ErrorAsync(string message, string stackTrace)
        {
            await ErrorAsync(message, stackTrace, "");
        }

        public static async Task ErrorAsync(string message, string stackTrace, string info)
        {
            var systemInfo = DependencyService.Get<ISystemInformation>();
            // A blank line separates the caller's info from the device suffix, and is added only
            // when the caller gave some info.
            if (!string.IsNullOrWhiteSpace(info))
            {
                info += "\r\n\r\n";
            }

            if (systemInfo != null)
            {
                info += $"CU:{systemInfo.CurrentUser}, VN:{systemInfo.VersionNumber}, DN:{systemInfo.DeviceName}";
            }

            Logger.Log(message, stackTrace, info);
        }
    }
}
