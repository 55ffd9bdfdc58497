// Stand-in for Sage.Configuration.SSV.SSVAppStartupChecker (the maker's system verifier run at start-up):
// the system counts as set up when the shared configuration folder exists.
using System.IO;

namespace Sage.Configuration.SSV
{
    public static class SSVAppStartupChecker
    {
        /// <summary>False when the set-up is invalid and the program must not go on.</summary>
        public static bool Exec()
        {
            return Directory.Exists(LibraryManager.SharedConfigLocation);
        }
    }
}
