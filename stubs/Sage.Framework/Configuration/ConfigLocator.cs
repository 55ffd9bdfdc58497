// Stand-in for Sage.Configuration.ConfigLocator (the maker's configuration library): where the
// desktop's configuration lies under LibraryManager.SharedConfigLocation.
using System.Globalization;
using System.IO;

namespace Sage.Configuration
{
    public static class ConfigLocator
    {
        /// <summary>Configuration folder of the desktop, relative to the shared configuration location.</summary>
        public static string BaseConfigPath
        {
            get { return @"Common Desktop\Version 2.0"; }
        }

        /// <summary>Language folder name: the LCID of the current UI culture.</summary>
        public static int LangId
        {
            get { return CultureInfo.CurrentUICulture.LCID; }
        }

        /// <summary>The folder holding the desktop's settings files (ApplicationSettings.tmbsx).</summary>
        public static string ConfigurationFolder
        {
            get { return PathRegistrar.ResolveUrl(@"specialpath://librarymanager.SharedConfigLocation\" + BaseConfigPath); }
        }
    }
}
