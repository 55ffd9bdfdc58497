// Stand-in for the sign-in services of the maker's security library (Sage.Security): holds the
// signed-in user of this process. Sign-in is plain: any non-empty user ID is accepted, and the
// authentication token is a hash of the user ID and password.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Sage.Security
{
    public static class SecurityServices
    {
        private static readonly object _lock = new object();
        private static string _userId;
        private static string _token;
        private static readonly List<string> _roles = new List<string>();

        public static bool SecurityIsCompatible()
        {
            return true;
        }

        public static bool SignIn(string userId, string password, params string[] roles)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return false;
            }
            using (SHA256 sha = SHA256.Create())
            {
                lock (_lock)
                {
                    _userId = userId;
                    _token = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(userId + "\n" + password)));
                    _roles.Clear();
                    _roles.AddRange(roles);
                }
            }
            return true;
        }

        public static void SignOut()
        {
            lock (_lock)
            {
                _userId = null;
                _token = null;
                _roles.Clear();
            }
        }

        public static bool IsSignedIn
        {
            get { return _userId != null; }
        }

        public static string CurrentUserIdentifier()
        {
            return _userId;
        }

        public static string CurrentUserAuthenticationToken()
        {
            return _token;
        }

        public static bool CurrentUserIsRoleMember(string role)
        {
            lock (_lock)
            {
                return _roles.Exists(r => string.Equals(r, role, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

    /// <summary>Encodes credentials for passing in messages (Base64 of the UTF-16 text).</summary>
    public static class StringEncoder
    {
        public static string EncodeKey(string text)
        {
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(text));
        }

        public static string DecodeKey(string encoded)
        {
            return Encoding.Unicode.GetString(Convert.FromBase64String(encoded));
        }
    }
}
