// Stand-in for the desktop user settings of the maker's application services library
// (Sage.ApplicationServices.UI.Desktop): per-user values kept in one XML file,
// <LibraryManager.UserConfigLocation>/Desktop/UserSettings.xml (<Settings><Setting Name Value/>…).
using System.IO;
using System.Xml;
using Sage.Configuration;

namespace Sage.ApplicationServices.UI.Desktop
{
    public static class DesktopUserSettings
    {
        /// <summary>The layout file the desktop opens at start.</summary>
        public static string DefaultConfigurationFile
        {
            get { return UserSettingsStore.Get("DefaultConfigurationFile"); }
            set { UserSettingsStore.Set("DefaultConfigurationFile", value); }
        }

        /// <summary>The layout file (old format) the previous desktop opened at start, if one was recorded.</summary>
        public static string DefaultConfigurationFileForOldDesktop
        {
            get { return UserSettingsStore.Get("DefaultConfigurationFileForOldDesktop"); }
        }
    }

    /// <summary>The per-user settings file shared by the Sage.UI stand-ins.</summary>
    public static class UserSettingsStore
    {
        private static readonly object _lock = new object();

        private static string FilePath
        {
            get { return Path.Combine(Path.Combine(LibraryManager.UserConfigLocation, "Desktop"), "UserSettings.xml"); }
        }

        public static string Get(string name)
        {
            lock (_lock)
            {
                XmlElement setting = Find(Load(), name);
                return setting == null ? null : setting.GetAttribute("Value");
            }
        }

        public static void Set(string name, string value)
        {
            lock (_lock)
            {
                XmlDocument document = Load();
                XmlElement setting = Find(document, name);
                if (setting == null)
                {
                    setting = document.CreateElement("Setting");
                    setting.SetAttribute("Name", name);
                    document.DocumentElement.AppendChild(setting);
                }
                setting.SetAttribute("Value", value ?? string.Empty);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                document.Save(FilePath);
            }
        }

        private static XmlDocument Load()
        {
            XmlDocument document = new XmlDocument();
            if (File.Exists(FilePath))
            {
                document.Load(FilePath);
            }
            else
            {
                document.LoadXml("<Settings />");
            }
            return document;
        }

        private static XmlElement Find(XmlDocument document, string name)
        {
            foreach (XmlElement setting in document.DocumentElement.SelectNodes("Setting"))
            {
                if (setting.GetAttribute("Name") == name)
                {
                    return setting;
                }
            }
            return null;
        }
    }
}
