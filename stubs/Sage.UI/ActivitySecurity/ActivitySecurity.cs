// Stand-in for the activity security of the maker's UI library
// (Sage.Windows.Forms.ActivitySecurity.STO): sign-in for the desktop and access checks. Plain:
// log-on signs in the user the process runs as (no dialog); a signed-in user may use every
// activity; security administration needs the "Security Administrator" role; the "user prefers
// disabled" choice is a per-user setting (default no).
using System;
using System.Windows.Forms;
using Sage.ApplicationServices.UI.Desktop;
using Sage.Security;
using Sage.UI.AppShell;

namespace Sage.Windows.Forms.ActivitySecurity.STO
{
    public static class DefaultSecurityManager
    {
        /// <summary>The checks need nothing from the shell.</summary>
        public static void Initialize(IAppShell appShell)
        {
        }

        public static bool Login(string encodedUserId, string encodedPassword)
        {
            return SecurityServices.SignIn(StringEncoder.DecodeKey(encodedUserId), StringEncoder.DecodeKey(encodedPassword));
        }

        public static void Logout()
        {
            SecurityServices.SignOut();
        }

        public static bool IsAccessAllowed(string applicationId, string taskId)
        {
            return SecurityServices.IsSignedIn;
        }

        public static bool UserPrefersDisabled()
        {
            return UserSettingsStore.Get("UserPrefersDisabled") == "true";
        }
    }

    public static class LogonHelper
    {
        public static bool useEnforceSecurityDirect;

        public static bool Logon(Control owner)
        {
            return SecurityServices.SignIn(Environment.UserName, string.Empty);
        }
    }

    public static class SecurityAdminHelper
    {
        public static bool AccessAllowed()
        {
            return SecurityServices.CurrentUserIsRoleMember("Security Administrator");
        }
    }
}
