using System.IO;
using Sage.Configuration;
using Sage.Business.CRE;

// In this namespace rather than in Utilities: code that imports both Utilities and
// Sage.Configuration (which has a Paths of its own) finds this one first.
namespace Sage.LANRENO.Desktop.Infrastructure
{
    /// <summary>
    /// Folders of the accounting program and the shared files, from the registered paths: each
    /// tspath key is its registered folder, else the configuration library's default for it.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// The accounting program's folders.
        /// </summary>
        public static IPaths GetSolvinorPaths()
        {
            return new Sage.Configuration.Paths();
        }

        /// <summary>
        /// The folder of the shared assemblies.
        /// </summary>
        public static string SharedFolder
        {
            get { return PathRegistrar.ResolveUrl("tspath://shared"); }
        }

        public static string ResolveUrl(string url)
        {
            return PathRegistrar.ResolveUrl(url);
        }

        public static AccountingPaths AccountingPaths
        {
            get { return GetSolvinorPaths().AccountingPaths; }
        }

        public static AccountingFolders Accounting
        {
            get { return new AccountingFolders(); }
        }

        /// <summary>
        /// Folders and files of the accounting install.
        /// </summary>
        public class AccountingFolders
        {
            /// <summary>
            /// Holds the screen file ts.scr.
            /// </summary>
            public string ScreenFolder
            {
                get { return PathRegistrar.ResolveUrl("tspath://Accounting.Screens"); }
            }

            public string SystemFolder
            {
                get { return AccountingPaths.SystemFolder; }
            }

            public string ApplicationDataFolder
            {
                get { return PathRegistrar.ResolveUrl("tspath://Accounting.ApplicationData"); }
            }

            /// <summary>
            /// "Setup" while the system folder's data is in setup mode, else "Normal".
            /// </summary>
            public string SystemMode
            {
                get { return new DatabaseFolderSettings(SystemFolder).SetupMode ? "Setup" : "Normal"; }
            }

            /// <summary>
            /// A file (Country.txt, Client.txt, license.rtf, ...) in the miscellaneous folder.
            /// </summary>
            public string MiscellaneousFolderItem(string fileName)
            {
                return Path.Combine(PathRegistrar.ResolveUrl("tspath://Accounting.Miscellaneous"), fileName);
            }
        }
    }
}
