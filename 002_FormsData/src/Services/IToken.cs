/*
 * Describes an authenticated session: the company, the access and refresh tokens, the expiry and
 * validity, and the user's identity.
 */
using Forms.Common.Core;
using System;

namespace Forms.Data.Services
{
    public interface IToken
    {
        CompanyDetails Company { get; }
        string AccessToken { get; }
        string RefreshToken { get; }
        DateTime Expires { get; }
        bool IsValid { get; }

        int UserID { get; }
        string Username { get; }
        /// <summary>
        /// Groups holds numeric IDs and Roles holds names, and InRole tests membership by role
        /// name.
        /// </summary>
        int[] Groups { get; }
        string[] Roles { get; }

        bool InRole(string role);
    }
}
