/*
 * Holds a single lazily created identity whose token and device id the HTTP helpers read; UserID
 * reads through Token, so Token must be set first.
 */
using Forms.Common.User;
using System;

namespace Forms.Data.Services
{
    public class Identity
    {
        private static Lazy<Identity> _user = new Lazy<Identity>(() =>
        {
            return new Identity();
        });

        public static Identity Current
        {
            get { return _user.Value; }
        }

        public int UserID
        {
            get { return Token.UserID; }
        }

        public string DeviceID { get; set; }
        public IToken Token { get; set; }
    }
}
