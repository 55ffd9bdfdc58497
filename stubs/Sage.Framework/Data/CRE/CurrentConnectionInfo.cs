// Stand-in for the connection state of the maker's company data layer (Sage.Data.CRE):
// the process-wide current accounting (company folder and user) and system (user) connections.
namespace Sage.Data.CRE
{
    public class AccountingConnectionInfo
    {
        public AccountingConnectionInfo(string dataFolder, string userID, string password)
        {
            DataFolder = dataFolder;
            UserID = userID;
            Password = password;
        }

        public string DataFolder { get; private set; }
        public string UserID { get; private set; }
        public string Password { get; private set; }
    }

    public class SystemConnectionInfo
    {
        public SystemConnectionInfo(string userID, string password)
        {
        }
    }

    public static class CurrentConnectionInfo
    {
        private static readonly object _lock = new object();
        private static AccountingConnectionInfo _accounting;

        /// <summary>The current company connection, or null before one is set.</summary>
        public static AccountingConnectionInfo AccountingInfo
        {
            get { lock (_lock) { return _accounting; } }
        }

        public static void SetAccountingInfo(AccountingConnectionInfo info)
        {
            lock (_lock) { _accounting = info; }
        }

        /// <summary>Nothing in this code base reads the system connection back, so the stand-in keeps none.</summary>
        public static void SetSystemInfo(SystemConnectionInfo info)
        {
        }
    }
}
