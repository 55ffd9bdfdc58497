// Stand-in for the desktop layout provider base of the maker's UI library (Sage.UI.AppShell):
// picks, reads and writes the desktop layout file (.dskx). The maker's files are encrypted; this
// stand-in stores the layout text as it is, with the keys of the configuration updaters already
// applied to it in <UpdateHistory><Update Key="…"/></UpdateHistory> under the root element. The
// derived class supplies the layout rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Sage.Reflection;

namespace Sage.UI.AppShell
{
    public interface IDesktopConfigProvider
    {
        string CurrentConfigFile { get; }
        string DesktopConfigsDirectory { get; }
    }

    public abstract class DesktopConfigProvider : IDesktopConfigProvider
    {
        private const string UpdateHistoryElement = "UpdateHistory";
        protected IAppShell _appshell;
        protected string _currentConfigFile;
        /// <summary>Latest layout text, used instead of the layout built from memory until a save.</summary>
        protected string _updatedConfigContent;
        /// <summary>Keys of the configuration updaters already applied to the loaded file.</summary>
        protected Dictionary<string, object> _updateHistory = new Dictionary<string, object>();
        private string _configFolder;

        protected DesktopConfigProvider(IAppShell appShell)
        {
            _appshell = appShell;
        }

        /// <summary>Folder of the last layout loaded or saved; before any, the application's user configuration folder.</summary>
        public string DesktopConfigsDirectory
        {
            get { return _configFolder ?? ApplicationPath("BaseUserConfigPath"); }
        }

        public string CurrentConfigFile
        {
            get { return _currentConfigFile; }
            set { _currentConfigFile = value; }
        }

        public bool DoesConfigExist { get; private set; }

        /// <summary>Set when loading changed the secondary start pages: the loaded text is written back.</summary>
        protected bool IsSecondStartUpNodesChanged { get; set; }

        /// <summary>Set when updaters or migration changed the loaded text: it is written back.</summary>
        protected bool IsSageGroupNameChanged { get; set; }

        protected abstract string DefaultConfigFile { get; }
        protected abstract string DesktopConfigFileExtension { get; }
        protected abstract string DesktopConfigExtension { get; }
        protected abstract string DefaultUserConfiguration { get; }

        public abstract bool LookForUsersDefaultConfig();
        public abstract string UpdateSecondaryNodes(XmlDocument taskDocument);
        public abstract string AddSecondaryNodes(XmlDocument taskDocument);
        protected abstract string UpdateOption();
        protected abstract void LoadFromXml(string xml);
        protected abstract string GetCurrentConfig();

        /// <summary>
        /// Chooses the layout to open, in this order: the user's default, the user's
        /// Default.dskx, the application's shared default layout. Nothing is loaded.
        /// </summary>
        public void LoadConfigByPrecedence()
        {
            DoesConfigExist = LookForUsersDefaultConfig();
            if (DoesConfigExist)
            {
                return;
            }
            foreach (string candidate in new[] { DefaultUserConfiguration, ApplicationPath("BaseSharedConfigPath") + DefaultConfigFile })
            {
                if (File.Exists(candidate))
                {
                    _currentConfigFile = candidate;
                    DoesConfigExist = true;
                    return;
                }
            }
        }

        /// <summary>True when the current layout file exists; otherwise forgets it.</summary>
        public bool ConfigExistsWithReset()
        {
            if (!string.IsNullOrEmpty(_currentConfigFile) && File.Exists(_currentConfigFile))
            {
                return true;
            }
            _currentConfigFile = null;
            return false;
        }

        /// <summary>
        /// Reads fileName, lets the derived class process it and fit the secondary start pages,
        /// loads it, and writes it to saveFileName when it changed or is to be saved elsewhere.
        /// </summary>
        public void LoadConfiguration(string fileName, string saveFileName)
        {
            _updatedConfigContent = null;
            IsSecondStartUpNodesChanged = false;
            IsSageGroupNameChanged = false;

            string contents = ProcessLoadedConfig(fileName, ReadEncryptedDataFromFile(fileName));
            XmlDocument document = new XmlDocument();
            document.LoadXml(contents);
            contents = document.SelectSingleNode("//Tasks/SecondaryStartupTask") != null
                ? UpdateSecondaryNodes(document)
                : AddSecondaryNodes(document);
            LoadFromXml(contents);

            string target = string.IsNullOrEmpty(saveFileName) ? fileName : saveFileName;
            if (IsSecondStartUpNodesChanged || IsSageGroupNameChanged || target != fileName)
            {
                WriteEncryptedDataToFile(target, contents);
            }
            CurrentConfigFile = target;
            DoesConfigExist = true;
        }

        /// <summary>Takes the update history that the layout text records.</summary>
        public void GetPastUpdates(string configContents)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(configContents);
            _updateHistory.Clear();
            foreach (XmlElement update in document.DocumentElement.SelectNodes(UpdateHistoryElement + "/Update"))
            {
                _updateHistory[update.GetAttribute("Key")] = null;
            }
        }

        public void SaveCurrentConfigFolder()
        {
            if (!string.IsNullOrEmpty(_currentConfigFile))
            {
                _configFolder = Path.GetDirectoryName(_currentConfigFile);
            }
        }

        /// <summary>Saves the current layout; the derived class picks the file.</summary>
        public abstract void SaveDesktop();

        /// <summary>Writes the current layout, with its options brought up to date, and makes it the current file.</summary>
        public virtual void SaveDesktop(string fileName)
        {
            WriteEncryptedDataToFile(fileName, UpdateOption());
            _updatedConfigContent = null;
            CurrentConfigFile = fileName;
            DoesConfigExist = true;
            SaveCurrentConfigFolder();
        }

        public static string ReadEncryptedDataFromFile(string fileName)
        {
            return File.ReadAllText(fileName);
        }

        /// <summary>Writes a layout file, recording the current update history in it.</summary>
        public void WriteEncryptedDataToFile(string fileName, string data)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(data);
            XmlElement history = document.CreateElement(UpdateHistoryElement);
            foreach (string key in _updateHistory.Keys)
            {
                XmlElement update = document.CreateElement("Update");
                update.SetAttribute("Key", key);
                history.AppendChild(update);
            }
            XmlNode recorded = document.DocumentElement.SelectSingleNode(UpdateHistoryElement);
            if (recorded != null)
            {
                document.DocumentElement.RemoveChild(recorded);
            }
            document.DocumentElement.AppendChild(history);

            string folder = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(fileName, document.OuterXml);
        }

        protected virtual string ProcessLoadedConfig(string fileName, string configContents)
        {
            return configContents;
        }

        private string ApplicationPath(string name)
        {
            INamedProperty info = _appshell == null ? null : _appshell.ApplicationInfo;
            return info == null ? string.Empty : (string)info.GetPropertyValue(name);
        }
    }
}
