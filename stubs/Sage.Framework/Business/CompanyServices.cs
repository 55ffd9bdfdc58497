// Stand-in for the company services of the maker's business libraries (Sage.Business.CRE,
// Sage.Business.Security): publishing a company connection, a company folder's setup mode and
// the company access check. Plain rules: a published connection becomes the current company;
// a folder is in setup mode while it exists and holds nothing yet; the signed-in user may open
// any existing company folder.
using System;
using System.IO;
using Sage.AOF;
using Sage.Security;

namespace Sage.Business.CRE
{
    public class CompanyManagementService
    {
        internal static string CurrentCompanyFolder { get; private set; }

        public void PublishCompanyConnection(string alias, string folder, string user, string password)
        {
            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentException("A company folder is required.", "folder");
            }
            CurrentCompanyFolder = folder;
        }
    }

    public class DatabaseFolderSettings
    {
        private readonly string _folder;

        /// <summary>Settings of the company folder last published.</summary>
        public DatabaseFolderSettings()
            : this(CompanyManagementService.CurrentCompanyFolder)
        {
        }

        public DatabaseFolderSettings(string folder)
        {
            _folder = folder;
        }

        public bool SetupMode
        {
            get
            {
                return !string.IsNullOrEmpty(_folder) && Directory.Exists(_folder)
                    && Directory.GetFileSystemEntries(_folder).Length == 0;
            }
        }
    }
}

namespace Sage.Business.Security
{
    public class CompanySecurityRole
    {
        /// <param name="session">The stand-in's rules need no session.</param>
        public CompanySecurityRole(ISession session)
        {
        }

        public bool CompanyRoleExists(string company, string folder)
        {
            return !string.IsNullOrEmpty(company) && !string.IsNullOrEmpty(folder);
        }

        public bool CurrentUserCanAccessCompany(string company, string folder)
        {
            return SecurityServices.IsSignedIn && !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
        }
    }
}
