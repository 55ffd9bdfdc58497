// Stand-in for Sage.Configuration.LibraryManager (the maker's configuration library).
// All stand-in folders lie under one root: the environment variable SAGE_DESKTOP_ROOT,
// read at each call, else the folder "SageData" beside the running program.
using System;
using System.IO;

namespace Sage.Configuration
{
    public static class LibraryManager
    {
        internal static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SAGE_DESKTOP_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SageData") : root;
            }
        }

        public static string SharedConfigLocation
        {
            get { return Path.Combine(Root, "Shared"); }
        }

        public static string UserConfigLocation
        {
            get { return Path.Combine(Root, "User"); }
        }
    }
}
