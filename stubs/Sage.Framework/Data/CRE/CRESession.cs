// Stand-in for the sessions of the maker's company data layer (Sage.Data.CRE): a session is the
// company connection current when it is created (CurrentConnectionInfo).
using System;

namespace Sage.Data.CRE
{
    public class CRESession
    {
        internal CRESession(AccountingConnectionInfo info)
        {
            CompanyDataFolder = info == null ? string.Empty : info.DataFolder;
        }

        /// <summary>The company's data folder; empty when no company is open.</summary>
        public string CompanyDataFolder { get; private set; }
    }

    public static class CRESessionFactory
    {
        public static CRESession GetCRESession()
        {
            return new CRESession(CurrentConnectionInfo.AccountingInfo);
        }
    }

    /// <summary>Holds a session for the code run inside its scope.</summary>
    public class CRESessionService : IDisposable
    {
        /// <param name="statusPresenter">Where progress would be shown; the stand-in shows none.</param>
        public CRESessionService(object statusPresenter)
        {
        }

        /// <summary>The session, or null before InitializeFromCurrentSession and after Dispose.</summary>
        public CRESession Session { get; private set; }

        public void InitializeFromCurrentSession()
        {
            Session = CRESessionFactory.GetCRESession();
        }

        public void Dispose()
        {
            Session = null;
        }
    }
}
