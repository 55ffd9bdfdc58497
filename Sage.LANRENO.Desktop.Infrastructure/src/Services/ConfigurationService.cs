/*
 * Loads, converts and saves desktop configuration files with the .dskx extension for the app
 * shell. It turns their Tasks XML into favourites groups, startup and secondary startup tasks,
 * display options and a default web page and report, and turns them back again.
 * ConfigurationService overrides DesktopConfigProvider hooks: ProcessLoadedConfig runs the
 * registered configuration updaters over the loaded text, LoadFromXml rebuilds the in-memory
 * objects, and GetCurrentConfig returns either the text cached in _updatedConfigContent or XML
 * rebuilt by ToXml. Save paths write the base output first and then rewrite the file with the
 * default web page and report nodes. Files with the repository's old extension are converted by
 * moving a single startup task to a default node and adding the SCPC and SSO task and option
 * nodes.
 */
namespace Sage.LANRENO.Desktop.Infrastructure.Services
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using MvvmInfrastructure;
    using Sage.Activation;
    using Sage.ApplicationServices.UI.Desktop;
    using Sage.LANRENO.Desktop.Core.Entities;
    using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;
    using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
    using Sage.Configuration;
    using Sage.Desktop;
    using Sage.Diagnostics;
    using Sage.Messaging;
    using Sage.UI.AppShell;
    using Sage.Xml;

    /// <summary>
    /// Keeps the loaded configuration as live objects (tasks, favourites, settings) and rebuilds
    /// the XML from them on demand, so the objects and _updatedConfigContent are the two sources
    /// GetCurrentConfig chooses between.
    /// </summary>
    public class ConfigurationService : DesktopConfigProvider, IConfigurationService
    {
        /// <summary>
        /// Supplies the old file extension, the shared path, the task factory and the current file
        /// path and document; every extension test that involves old-format files goes through it.
        /// </summary>
        private readonly IConfigurationRepository _configurationRepository;
        /// <summary>
        /// SaveFileDialog filter in "description|pattern" form, so the dialog shows only .dskx
        /// files.
        /// </summary>
        private readonly string DSK_FILE_FILTER_EX = "Desktop Configuration (*.dskx)|*.dskx";
        /// <summary>
        /// One entry per startup content window: Item1 is the task ID, Item2 the report path or
        /// URL, Item3 the window's Settings XML. ToXml matches entries to _startupTasks by ID to
        /// put the Settings back under each task.
        /// </summary>
        private Collection<Tuple<string, string, string>> _startupContentWindowsInfo = new Collection<Tuple<string, string, string>>();
        /// <summary>
        /// ID-keyed lookup consulted only by the fallback in LoadStartupTasks and
        /// LoadSecondaryStartupTasks, where the Tasks element names a task through an attribute
        /// instead of holding a child node.
        /// </summary>
        private SortedList _tasks = new SortedList();
        private Collection<ITask> _startupTasks = new Collection<ITask>();
        private Collection<ITask> _secondaryStartupTasks = new Collection<ITask>();
        private ConfigurationSettings _desktopSettings = new ConfigurationSettings();
        /// <summary>
        /// Set by LoadDesktop for an old-format file and read by LoadDefaultOptions; it is cleared
        /// only inside MigrateStartupTaskToDefaultTasks.
        /// </summary>
        private bool _migrateStartupTaskToDefaultTasks;
        /// <summary>
        /// Set by LoadDesktop for an old-format file; while it is set, LoadSecondaryStartupTasks
        /// forces ShowMySage to true and then clears it.
        /// </summary>
        private bool _migrateOptions;
        /// <summary>
        /// Starts true and is set to false after every successful load or save and after a failed
        /// load.
        /// </summary>
        private bool _userModifiedConfig = true;
        private Favorites _favorites = new Favorites();

        /// <summary>
        /// Both dependencies are required; the app shell also goes to the base provider, which
        /// exposes it here as _appshell.
        /// </summary>
        public ConfigurationService(IConfigurationRepository configurationRepository, IAppShell appShell)
            : base(appShell)
        {
            if (configurationRepository == null)
            {
                throw new ArgumentNullException("configurationRepository");
            }

            if (appShell == null)
            {
                throw new ArgumentNullException("appShell");
            }

            this._configurationRepository = configurationRepository;
        }

        public event EventHandler<GenericEventArgs<string>> DisplayErrorHandler;

        public event EventHandler OpenDesktopMessageHandler;

        /// <summary>
        /// The setter replaces the whole collection, so any code holding the old instance no longer
        /// sees later loads.
        /// </summary>
        public Collection<ITask> StartupTasks
        {
            get { return this._startupTasks; }
            set { this._startupTasks = value; }
        }

        public Favorites FavoritesEntities
        {
            get { return this._favorites; }
            set { this._favorites = value; }
        }

        public bool UserModifiedConfig
        {
            get { return this._userModifiedConfig; }
            set { this._userModifiedConfig = value; }
        }

        /// <summary>
        /// Read-only reference: callers see the same collection that SaveContentWindows and
        /// LoadStartupTasks clear and refill.
        /// </summary>
        public Collection<Tuple<string, string, string>> StartupContentWindowsInfo
        {
            get
            {
                return this._startupContentWindowsInfo;
            }
        }

        public Collection<ITask> SecondaryStartupTasks
        {
            get
            {
                return this._secondaryStartupTasks;
            }
        }

        public ConfigurationSettings DesktopSettings
        {
            get { return this._desktopSettings; }
            set { this._desktopSettings = value; }
        }

        /// <summary>
        /// Shortcut to DesktopSettings.DefaultWebPage. LoadDefaultOptions sets it to
        /// Strings.SageDefaultUrl when a loaded file has none, so after any load it is never empty.
        /// </summary>
        public string DefaultWebPage
        {
            get { return DesktopSettings.DefaultWebPage; }
            set { DesktopSettings.DefaultWebPage = value; }
        }

        /// <summary>
        /// Relative path with a leading backslash; the base provider decides what it is joined to.
        /// </summary>
        protected override string DefaultConfigFile
        {
            get { return @"\Default\Default.dskx"; }
        }

        protected override string DesktopConfigFileExtension
        {
            get { return "*.dskx"; }
        }

        protected override string DesktopConfigExtension
        {
            get { return ".dskx"; }
        }

        /// <summary>
        /// Adds a backslash only when the folder lacks one. For example, a folder "C:\Configs"
        /// gives "C:\Configs\Default.dskx", and "C:\Configs\" gives the same path.
        /// </summary>
        protected override string DefaultUserConfiguration
        {
            get
            {
                var defaultFileName = this.DesktopConfigsDirectory.EndsWith(@"\", StringComparison.OrdinalIgnoreCase)
                    ? "Default.dskx"
                    : @"\Default.dskx";
                return string.Format(CultureInfo.InvariantCulture,
                    "{0}{1}", this.DesktopConfigsDirectory, defaultFileName);
            }
        }

        public string OldDesktopConfigExtension
        {
            get { return this._configurationRepository.OldDesktopConfigExtension; }
        }

        public string GetFilePath()
        {
            return this._configurationRepository.GetFilePath();
        }

        public XmlDocument GetDocument()
        {
            return this._configurationRepository.GetDocument();
        }

        /// <summary>
        /// Only files whose extension matches the repository's old one, compared
        /// case-insensitively, are handled; other files are left alone and the default setting is
        /// not touched.
        /// </summary>
        public void ConvertConfigFileToNewFormat(string configFile)
        {
            if (Path.HasExtension(configFile) && Path.GetExtension(configFile).ToUpperInvariant() ==
                this._configurationRepository.OldDesktopConfigExtension.ToUpperInvariant())
            {
                // "Mine" with the old extension maps to "Mine.dskx" in the same folder. An
                // existing converted file is reused instead of being converted again.
                var enhancedConfigFile = Path.ChangeExtension(configFile, this.DesktopConfigExtension);

                var finalConfig = string.Empty;
                if (File.Exists(enhancedConfigFile))
                {
                    finalConfig = enhancedConfigFile;
                }
                else
                {
                    finalConfig = this.ConvertFileToNewConfiguration(configFile);
                }

                // SetConfigAsDefault ignores the result if the converted file does not exist, so a
                // failed conversion leaves the user's default unchanged.
                this.SetConfigAsDefault(finalConfig);
            }
        }

        /// <summary>
        /// Empty names and files that are not on disk are ignored silently, so the stored default
        /// always points at an existing file when this method changes it.
        /// </summary>
        public void SetConfigAsDefault(string configFileName)
        {
            if (string.IsNullOrEmpty(configFileName) || !File.Exists(configFileName))
            {
                return;
            }

            DesktopUserSettings.DefaultConfigurationFile = configFileName;
        }

        /// <summary>
        /// Starts from GetCurrentConfig, so the result reflects _updatedConfigContent when one is
        /// cached. When DefaultWebPage is empty the text comes back unchanged apart from
        /// reserialisation.
        /// </summary>
        public string SaveDefaultWebPage()
        {
            var config = this.GetCurrentConfig();
            var document = new XmlDocument();
            document.LoadXml(config);
            var documentBuilder = new XmlDocumentBuilder(document);

            if (!string.IsNullOrEmpty(this.DesktopSettings.DefaultWebPage))
            {
                // ToXml already writes a DefaultWebPage node whenever the setting is non-empty, so
                // the create branch is reached mainly with cached text that lacks the node.
                if (document.SelectSingleNode("//Tasks/DefaultWebPage") == null)
                {
                    this.CreateDefaultWebPageNode(documentBuilder);
                }
                else
                {
                    // The update path rewrites only the URL attribute; ShortName and LongName keep
                    // whatever the file already had.
                    this.UpdateDefaultWebPageNode(document);
                }
            }

            return document.OuterXml;
        }

        /// <summary>
        /// Same pattern as SaveDefaultWebPage. A null DefaultCrystalReport leaves any report node
        /// already in the text as it is.
        /// </summary>
        public string SaveDefaultCrystalReport()
        {
            var config = this.GetCurrentConfig();
            var document = new XmlDocument();
            document.LoadXml(config);
            var documentBuilder = new XmlDocumentBuilder(document);

            if (this.DesktopSettings.DefaultCrystalReport != null)
            {
                if (document.SelectSingleNode("//Tasks/DefaultCrystalReport") == null)
                {
                    this.CreateDefaultCrystalReportNode(documentBuilder);
                }
                else
                {
                    this.UpdateDefaultCrystalReportNode(documentBuilder);
                }
            }

            return document.OuterXml;
        }

        /// <summary>
        /// UserModifiedConfig is cleared before loading, and LoadDesktop clears it again
        /// afterwards, so startup never begins in a modified state.
        /// </summary>
        public void LoadInitialDesktopConfiguration()
        {
            base.LoadConfigByPrecedence();
            this.UserModifiedConfig = false;

            if (this.DoesConfigExist)
            {
                this.LoadDesktop(this.CurrentConfigFile);
            }
        }

        /// <summary>
        /// Prefers the user's default .dskx file. If it is unset or missing, it falls back to the
        /// old desktop's default file: that file becomes current, and its .dskx name is stored as
        /// the new default even though that file may not exist yet.
        /// </summary>
        public override bool LookForUsersDefaultConfig()
        {
            this._currentConfigFile = DesktopUserSettings.DefaultConfigurationFile;

            if (string.IsNullOrEmpty(this._currentConfigFile) || !File.Exists(this._currentConfigFile))
            {
                var oldDesktopConfig = DesktopUserSettings.DefaultConfigurationFileForOldDesktop;
                if (!string.IsNullOrEmpty(oldDesktopConfig) && File.Exists(oldDesktopConfig))
                {
                    this._currentConfigFile = oldDesktopConfig;
                    // For example, an old default "Mine" with the old extension is recorded as
                    // "Mine.dskx". ConvertConfigFileToNewFormat can later create that file from
                    // the current one.
                    DesktopUserSettings.DefaultConfigurationFile = Path.ChangeExtension(
                        this._currentConfigFile, this.DesktopConfigExtension);
                }
            }

            return this.ConfigExistsWithReset();
        }

        /// <summary>
        /// Replaces all startup tasks with one task per open content window. Item2 ending in ".rpt"
        /// (any case) becomes a Crystal report task; anything else is treated as a web window whose
        /// URL is read from Item3.
        /// </summary>
        public void SaveContentWindows(Collection<Tuple<string, string, string>> contentWindowsInfo)
        {
            if (contentWindowsInfo == null)
            {
                throw new ArgumentNullException("contentWindowsInfo");
            }

            this._startupTasks.Clear();
            this._startupContentWindowsInfo.Clear();

            foreach (var windowContentInfo in contentWindowsInfo)
            {
                // The report path in Item2 is passed to Initialize and also kept in the stored
                // tuple, so the window can be rebuilt from the path alone.
                if (windowContentInfo.Item2.EndsWith(".rpt", StringComparison.OrdinalIgnoreCase))
                {
                    var task = new CrystalReportTask();
                    task.Initialize(this._appshell, windowContentInfo.Item2);
                    task.ID = windowContentInfo.Item1;
                    this._startupTasks.Add(task);

                    this._startupContentWindowsInfo.Add(new Tuple<string, string, string>(
                        task.ID, windowContentInfo.Item2, windowContentInfo.Item3));
                }
                else
                {
                    // Item3 must be XML with a Settings root element that has a URL child; if
                    // either is missing, Element returns null and reading Value throws, which
                    // stops the loop with the earlier windows already added.
                    var element = XDocument.Parse(windowContentInfo.Item3).Element("Settings").Element("URL");
                    // Trailing slashes are removed so the comparison with Strings.SageUrl and the
                    // stored URL do not depend on them; for example, "site/" and "site" both
                    // become "site".
                    var url = element.Value.TrimEnd('/');

                    var task = new WebLinkTask();
                    task.Initialize(this._appshell, url);
                    task.ID = windowContentInfo.Item1;

                    // The known home page gets the resource names; any other URL uses itself as
                    // both names.
                    if (url == Strings.SageUrl)
                    {
                        task.ShortName = Strings.SageHomePageShortName;
                        task.LongName = Strings.SageHomePageLongName;
                    }
                    else
                    {
                        task.LongName = url;
                        task.ShortName = url;
                    }

                    this._startupTasks.Add(task);
                    this._startupContentWindowsInfo.Add(new Tuple<string, string, string>(task.ID, url, windowContentInfo.Item3));
                }
            }
        }

        /// <summary>
        /// Asks for a file name every time, starting in the configs folder with the current file
        /// preselected. Cancelling the dialog returns without saving or changing any state.
        /// </summary>
        public override void SaveDesktop()
        {
            var saveFileName = this.GetConfigFilenameForSave(
                this.DesktopConfigsDirectory, this.CurrentConfigFile);
            if (string.IsNullOrEmpty(saveFileName))
            {
                return;
            }

            var fileExtension = Path.GetExtension(saveFileName);
            // The .dskx extension is appended only when the name already has a different
            // extension, so "Mine.xml" becomes "Mine.xml.dskx"; a name with no extension is passed
            // on unchanged.
            if (!string.IsNullOrEmpty(fileExtension) &&
                fileExtension.ToLowerInvariant() != this.DesktopConfigExtension)
            {
                saveFileName = saveFileName + this.DesktopConfigExtension;
            }

            this.SaveDesktop(saveFileName);
            // The cached text is dropped so that GetCurrentConfig rebuilds from the in-memory
            // objects after the save.
            this._updatedConfigContent = null;
            this.UserModifiedConfig = false;
            // Tells the shell to refresh the window title, which reflects the newly chosen file.
            this._appshell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor(
                tsAppShellMessages.REFRESH_WINDOW_TITLE).Xml, null);
        }

        /// <summary>
        /// Saves to a given path. A read-only target produces a warning and a Save As dialog;
        /// cancelling that dialog abandons the save.
        /// </summary>
        public override void SaveDesktop(string fileName)
        {
            if (File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Cannot overwrite {0}. The file is read-only.",
                        fileName),
                    (string)this._appshell.ApplicationInfo.GetPropertyValue("Name"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                fileName = this.GetConfigFilenameForSave(this.DesktopConfigsDirectory, fileName);
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }
            }

            // A name with the old extension is turned into its .dskx twin, so old files are never
            // overwritten in the old format.
            if (Path.HasExtension(fileName) &&
                Path.GetExtension(fileName).ToLowerInvariant() ==
                this._configurationRepository.OldDesktopConfigExtension)
            {
                fileName = Path.ChangeExtension(fileName, this.DesktopConfigExtension);
            }

            // Any other extension that is still not .dskx gets it appended, as in the
            // parameterless overload.
            if (Path.HasExtension(fileName) &&
                Path.GetExtension(fileName).ToLowerInvariant() !=
                this.DesktopConfigExtension)
            {
                fileName += this.DesktopConfigExtension;
            }

            try
            {
                base.SaveDesktop(fileName);
                // Each call writes the whole configuration to the same file again, and the report
                // write comes last. The stored update text is cleared first, so both writes are
                // built from the objects in memory and the last one keeps the default web page.
                this._updatedConfigContent = null;
                WriteEncryptedDataToFile(fileName, this.SaveDefaultWebPage());
                WriteEncryptedDataToFile(fileName, this.SaveDefaultCrystalReport());
                this.UserModifiedConfig = false;
            }
            catch (UnauthorizedAccessException)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format(CultureInfo.InvariantCulture, Strings.CannotSaveFileIsReadOnlyFormat, fileName),
                    (string)this._appshell.ApplicationInfo.GetPropertyValue("Name"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                // After an access error the user is sent to the parameterless SaveDesktop, which
                // opens the Save As dialog. Saving from there re-enters this method, and
                // cancelling ends the chain.
                this.SaveDesktop();
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format(CultureInfo.InvariantCulture, Strings.ErrorOccuredSavingFormat, fileName),
                    (string)this._appshell.ApplicationInfo.GetPropertyValue("Name"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                // Any other failure takes the same route to Save As after the error message, so
                // the user can pick another location.
                this.SaveDesktop();
            }
        }

        /// <summary>
        /// Saves straight to the current file when one exists; otherwise it falls back to the Save
        /// As dialog.
        /// </summary>
        public void SaveCurrentDesktop()
        {
            if (this.DoesConfigExist)
            {
                this.SaveDesktop(this.CurrentConfigFile);
            }
            else
            {
                this.SaveDesktop();
            }
        }

        public void SaveDesktopAs()
        {
            this.SaveDesktop();
        }

        /// <summary>
        /// Loads and later saves to the same path.
        /// </summary>
        public void LoadDesktop(string fileName)
        {
            this.LoadDesktop(fileName, fileName);
        }

        /// <summary>
        /// Loads fileName while telling the base loader which name to save under. Any exception is
        /// logged and reported through the events instead of being rethrown.
        /// </summary>
        public void LoadDesktop(string fileName, string saveFileName)
        {
            try
            {
                // Old-format files arm both migration flags before loading; LoadDefaultOptions and
                // LoadSecondaryStartupTasks act on them during the load.
                if (Path.HasExtension(fileName) &&
                    Path.GetExtension(fileName).ToUpperInvariant() ==
                    this._configurationRepository.OldDesktopConfigExtension.ToUpperInvariant())
                {
                    this._migrateStartupTaskToDefaultTasks = true;
                    this._migrateOptions = true;
                }

                // Active task references are cleared before loading, so tasks from the previous
                // configuration do not carry over into the new one.
                TaskReferenceFactory.ClearActiveTasks();
                base.LoadConfiguration(fileName, saveFileName);
                this.UserModifiedConfig = false;

                // The title-refresh message is sent only after a successful load.
                var message = new MessageTypeDescriptor(tsAppShellMessages.REFRESH_WINDOW_TITLE);
                this._appshell.LocalMessageBoard.SendMessage(message.Xml, null);
            }
            catch (Exception ex)
            {
                // The log entry holds the exception message; the user only sees the file name in
                // the error shown through DisplayErrorHandler.
                this.LogError(string.Format(
                    CultureInfo.InvariantCulture,
                    Strings.ErrorLoadingDesktopConfigurationFormat,
                    fileName,
                    ex.Message));

                this.DisplayError(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Strings.InvalidDesktopConfigurationFormat,
                        fileName));

                this.UserModifiedConfig = false;
                // After a failed load, subscribers to OpenDesktopMessageHandler are told, so they
                // can let the user open another desktop.
                this.OnOpenDesktopMessageHandler();
            }
        }

        /// <summary>
        /// Normalises the secondary startup section of a task document and caches the result in
        /// _updatedConfigContent, so GetCurrentConfig returns it afterwards.
        /// IsSecondStartUpNodesChanged is set whenever a node is added or an attribute is
        /// rewritten.
        /// </summary>
        public override string UpdateSecondaryNodes(XmlDocument taskDocument)
        {
            if (taskDocument == null)
            {
                throw new ArgumentNullException("taskDocument");
            }

            var secondaryConfigToSave = taskDocument.OuterXml;
            // Exactly one Task under SecondaryStartupTask marks a file that lacks the SCPC and SSO
            // tasks, so both are appended and the section then holds three tasks.
            if (taskDocument.SelectNodes("//Tasks/SecondaryStartupTask/Task").Count > 0 &&
                taskDocument.SelectNodes("//Tasks/SecondaryStartupTask/Task").Count == 1)
            {
                taskDocument = this.AddSCPCandSSOTaskNodes(taskDocument);
                base.IsSecondStartUpNodesChanged = true;
            }

            if (taskDocument.SelectNodes("//Tasks/SecondaryStartupTask/Task").Count > 0)
            {
                foreach (XmlNode taskNode in taskDocument.SelectNodes("//Tasks/SecondaryStartupTask/Task"))
                {
                    var taskInfoNode = taskNode.SelectSingleNode("child::TaskInfo");
                    // This is the same ID that AddAllSecondaryTaskNodes writes. Only that task has
                    // its URL, LongName and ShortName forced back to the current resource strings.
                    if (taskInfoNode.Attributes["ID"].Value == "79B78ECE-CFDD-4366-853C-CE6E1EAB71B9")
                    {
                        var currentCount = taskInfoNode.Attributes.Count;
                        // Attributes are walked by index. SetNamedItem replaces an attribute of
                        // the same name in place, so the count taken before the loop stays valid.
                        for (var i = 0; i <= currentCount - 1; i++)
                        {
                            var attributeName = taskInfoNode.Attributes[i].Name.ToString();

                            if (attributeName.Equals("URL") &&
                                !taskInfoNode.Attributes.GetNamedItem("URL").Value.Equals(Strings.MySageTaskURL))
                            {
                                base.IsSecondStartUpNodesChanged = true;
                                var attrCol = taskInfoNode.Attributes;
                                if (attrCol != null)
                                {
                                    var attrib = attrCol.GetNamedItem("URL", string.Empty);
                                    attrib.Value = Strings.MySageTaskURL;
                                    taskInfoNode.Attributes.SetNamedItem(attrib);
                                }
                            }

                            if (attributeName.Equals("LongName") &&
                                !taskInfoNode.Attributes.GetNamedItem("LongName").Value.Equals(Strings.MySageTaskLongName))
                            {
                                var attrCol = taskInfoNode.Attributes;
                                if (attrCol != null)
                                {
                                    base.IsSecondStartUpNodesChanged = true;
                                    var attrib = attrCol.GetNamedItem("LongName", string.Empty);
                                    attrib.Value = Strings.MySageTaskLongName;
                                    taskInfoNode.Attributes.SetNamedItem(attrib);
                                }
                            }

                            if (attributeName.Equals("ShortName") &&
                                !taskInfoNode.Attributes.GetNamedItem("ShortName").Value.Equals(Strings.MySageTaskShortName))
                            {
                                var attrCol = taskInfoNode.Attributes;
                                if (attrCol != null)
                                {
                                    base.IsSecondStartUpNodesChanged = true;
                                    var attrib = attrCol.GetNamedItem("ShortName", string.Empty);
                                    attrib.Value = Strings.MySageTaskShortName;
                                    taskInfoNode.Attributes.SetNamedItem(attrib);
                                }
                            }
                        }
                    }
                }
            }

            // The text is always cached and returned, even when nothing changed.
            secondaryConfigToSave = taskDocument.OuterXml;
            this._updatedConfigContent = secondaryConfigToSave;
            return secondaryConfigToSave;
        }

        /// <summary>
        /// Appends a complete SecondaryStartupTask section (three tasks) and an Options section
        /// (three options, all "True") to the first Tasks element, caches the text and returns it.
        /// The document must already contain a Tasks element.
        /// </summary>
        public override string AddSecondaryNodes(XmlDocument taskDocument)
        {
            var secondaryConfigToSave = string.Empty;
            taskDocument = this.AddAllSecondaryTaskNodes(taskDocument);
            taskDocument = this.AddAllOptionNodes(taskDocument);

            secondaryConfigToSave = taskDocument.OuterXml;
            this._updatedConfigContent = secondaryConfigToSave;
            return secondaryConfigToSave;
        }

        /// <summary>
        /// Sets the Codebase attribute of every Crystal report viewer TaskInfo to the repository's
        /// shared path. Matching nodes that have no Codebase attribute are skipped, not given one.
        /// </summary>
        internal void ResolveCrystalViewerCodebases(XmlNode taskListDocument)
        {
            var windowNodes = taskListDocument.SelectNodes(@"//TaskInfo[@Type=""Sage.UI.AppShell.CrystalReportViewerWindow""]");

            if (windowNodes == null)
            {
                return;
            }

            var codebase = this._configurationRepository.GetSharedPath();

            // The query maps each node to its Codebase attribute or null and keeps only the
            // non-null ones, so nodes without attributes are skipped too.
            var crystalViewerCodebaseAttributes = (from XmlNode infoNode in windowNodes
                                                   select infoNode.Attributes == null ? null : infoNode.Attributes["Codebase"]
                into codeBase
                                                   where codeBase != null
                                                   select codeBase);

            foreach (var crystalViewerCodebaseAttribute in crystalViewerCodebaseAttributes)
            {
                crystalViewerCodebaseAttribute.Value = codebase;
            }
        }

        /// <summary>
        /// Rebuilds favourites, startup tasks, secondary startup tasks and default options from
        /// task XML. The order matters: LoadDefaultOptions may migrate a startup task, so
        /// LoadStartupTasks must run first.
        /// </summary>
        internal void LocalLoadFromXml(string xmlTaskList)
        {
            // Before the groups are cleared, every single-instance task reached through a
            // favourites task reference is unregistered from messages, so the replaced tasks stop
            // handling shell messages.
            foreach (var task in this.FavoritesEntities.FavoritesGroups.SelectMany(group => group.Items).Select(item => item.Task).OfType<TaskReference>().Select(task => task.ReferencedTask).OfType<SingleInstanceTask>())
            {
                task.UnregisterForMessages();
            }

            this.FavoritesEntities.FavoritesGroups.Clear();
            var taskListDocument = new XmlDocument();
            taskListDocument.LoadXml(xmlTaskList);

            // This edits only the parsed document, before any task is made from it, so favourite,
            // startup and default tasks all get the shared path as their Codebase.
            ResolveCrystalViewerCodebases(taskListDocument);

            var factory = this._configurationRepository.CreateTaskFactory();
            factory.Initialize(this._appshell);
            // Each Group element becomes one favourites group, and it must have a Name attribute;
            // without one GetNamedItem returns null and reading Value throws.
            foreach (XmlNode groupElement in taskListDocument.SelectNodes("//Tasks/Group"))
            {
                var groupName = groupElement.Attributes.GetNamedItem("Name").Value;
                var group = new FavoritesGroup { Name = groupName };

                // Let's iterate over all task records
                foreach (XmlNode taskElement in groupElement.SelectNodes("child::Task"))
                {
                    try
                    {
                        // Web page task XML is converted to its out-of-process form before the
                        // factory builds it. The same conversion is used for startup and secondary
                        // startup tasks.
                        var task = new FavoritesItem(factory.CreateTask(
                            BaseTask.ConvertWebPageTaskXMLToOutOfProcess(taskElement.OuterXml, "Task")));
                        group.Add(task);
                    }
                    catch (Exception ex)
                    {
                        var errMsg = string.Format(CultureInfo.InvariantCulture,
                            Strings.ErrorAddingTaskFromXmlFormat, ex.Message);
                        EventLogger.WriteMessage(this.GetType().Name, errMsg, MessageType.Error);
                    }
                }

                this.FavoritesEntities.AddGroup(group);
            }

            this.LoadStartupTasks(taskListDocument, factory);
            this.LoadSecondaryStartupTasks(taskListDocument, factory);
            this.LoadDefaultOptions(taskListDocument, factory);
        }

        /// <summary>
        /// Writes the three Show flags from DesktopSettings into the Option nodes and returns the
        /// text without caching it. Missing Options are created first, and a file with only one
        /// Option gets the SCPC and SSO options added.
        /// </summary>
        protected override string UpdateOption()
        {
            var config = this.GetCurrentConfig();
            var doc = new XmlDocument();
            doc.LoadXml(config);

            if (doc.SelectNodes("//Tasks/Options").Count == 0)
            {
                doc = this.AddAllOptionNodes(doc);
            }

            // Exactly one Option marks a file from before the SCPC and SSO options, mirroring the
            // task check in UpdateSecondaryNodes.
            if (doc.SelectNodes("//Tasks/Options/Option").Count == 1)
            {
                doc = this.AddSCPCandSSOOptionNodes(doc);
            }
            if (doc.SelectNodes("//Tasks/Options").Count > 0)
            {
                foreach (XmlNode optionsNode in doc.SelectNodes("//Tasks/Options"))
                {
                    foreach (XmlNode node in optionsNode.SelectNodes("child::Option"))
                    {
                        // Values are written with bool.ToString, giving "True" or "False", which
                        // Convert.ToBoolean in LoadSecondaryStartupTasks reads back.
                        if (node.Attributes["ID"].Value == "ViewSecondaryStartupTask")
                        {
                            var valueAttribute = node.Attributes.GetNamedItem("Value", string.Empty);
                            valueAttribute.Value = this.DesktopSettings.ShowMySage.ToString();
                            node.Attributes.SetNamedItem(valueAttribute);
                        }

                        if (node.Attributes["ID"].Value == "ViewSCPCPage")
                        {
                            var valueAttribute = node.Attributes.GetNamedItem("Value", string.Empty);
                            valueAttribute.Value = this.DesktopSettings.ShowSCPC.ToString();
                            node.Attributes.SetNamedItem(valueAttribute);
                        }

                        if (node.Attributes["ID"].Value == "ViewSSOPage")
                        {
                            var valueAttribute = node.Attributes.GetNamedItem("Value", string.Empty);
                            valueAttribute.Value = this.DesktopSettings.ShowSSO.ToString();
                            node.Attributes.SetNamedItem(valueAttribute);
                        }
                    }
                }
            }

            return doc.OuterXml;
        }

        protected override void LoadFromXml(string xml)
        {
            this.LocalLoadFromXml(xml);
        }

        /// <summary>
        /// Cached text wins over a fresh ToXml. The updater pipeline, UpdateSecondaryNodes and
        /// AddSecondaryNodes fill the cache, and SaveDesktop clears it.
        /// </summary>
        protected override string GetCurrentConfig()
        {
            if (this._updatedConfigContent != null)
            {
                return this._updatedConfigContent;
            }
            else
            {
                return this.ToXml();
            }
        }

        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            Justification = "Factory objects will be Disposed by the application.")]
        protected override string ProcessLoadedConfig(string fileName, string configContents)
        {
            // The file name is recorded before the updaters run, so it is current even if no
            // updater changes anything.
            this.CurrentConfigFile = fileName;
            this.SaveCurrentConfigFolder();
            // Fills _updateHistory from the contents. Extensions already recorded there are
            // skipped below, so each updater set is applied to a file only once.
            this.GetPastUpdates(configContents);

            var extensions = DesktopRegistrar.GetRegistrar("ConfigurationUpdaters").GetRegisteredExtensions();

            if (extensions.Length != 0)
            {
                var contentsUpdated = false;
                foreach (IExtensionSet extension in extensions)
                {
                    // The key is recorded before the updater file is read, so a missing file or a
                    // failing updater is not retried on the next load either.
                    if (!this._updateHistory.ContainsKey(extension.Key))
                    {
                        this._updateHistory.Add(extension.Key, null);
                        var codePath = PathRegistrar.ResolveUrl(extension.Path);
                        if (File.Exists(codePath))
                        {
                            try
                            {
                                var doc = new XmlDocument();
                                doc.Load(codePath);
                                foreach (XmlNode updateElement in doc.SelectNodes("//Component"))
                                {
                                    // Each Component element names an IConfigUpdateProvider built
                                    // by TypeFactory. Updaters run in chain, each receiving the
                                    // previous one's output; if the first of two changes the text
                                    // and the second does not, the first one's output is kept.
                                    var updateProvider = (IConfigUpdateProvider)TypeFactory.CreateObject(updateElement);
                                    if (updateProvider.Update(configContents))
                                    {
                                        configContents = updateProvider.UpdatedConfig;
                                        // At least one updater changed the contents: the updated
                                        // text is kept as the current configuration so it gets saved.
                                        contentsUpdated = true;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                var errMsg = string.Format(CultureInfo.CurrentCulture, Strings.ErrorOccuredLoadingUpdateComponentsFormat, ex.Message);
                                EventLogger.WriteMessage("DesktopDriver", errMsg, MessageType.Error);
                            }
                        }
                    }
                }

                // IsSageGroupNameChanged is raised together with the cache, as
                // MigrateStartupTaskToDefaultTasks does after its changes.
                if (contentsUpdated)
                {
                    this.IsSageGroupNameChanged = true;
                    this._updatedConfigContent = configContents;
                }
            }

            return configContents;
        }

        /// <summary>
        /// Writes a converted copy next to the old file, under the same name with the .dskx
        /// extension, and returns that path. The old file is only read.
        /// </summary>
        private string ConvertFileToNewConfiguration(string configFile)
        {
            var newConfigFile = Path.ChangeExtension(configFile, this.DesktopConfigExtension);

            var config = ReadEncryptedDataFromFile(configFile);

            // The primary conversion runs first; both steps parse the text they receive, so each
            // sees the previous step's changes.
            config = this.ConvertPrimaryTasks(config);
            config = this.ConvertSecondaryTasks(config);

            WriteEncryptedDataToFile(newConfigFile, config);

            return newConfigFile;
        }

        /// <summary>
        /// Only the first DefaultWebPage TaskInfo is updated, and only its URL. If the node has no
        /// Task/TaskInfo child nothing happens.
        /// </summary>
        private void UpdateDefaultWebPageNode(XmlDocument doc)
        {
            var taskNode = doc.SelectSingleNode("//Tasks/DefaultWebPage/Task/TaskInfo");
            if (taskNode != null)
            {
                var URL = taskNode.Attributes.GetNamedItem("URL");
                URL.Value = this.DesktopSettings.DefaultWebPage;
                taskNode.Attributes.SetNamedItem(URL);
            }
        }

        /// <summary>
        /// Appends a DefaultWebPage task built from DesktopSettings.DefaultWebPage under the first
        /// Tasks element. ID and ReferenceID share one fixed value, so favourites items can point
        /// at this node.
        /// </summary>
        private void CreateDefaultWebPageNode(XmlDocumentBuilder docBuilder)
        {
            var tasksNode = docBuilder.Document.SelectSingleNode("//Tasks");
            var webPage = docBuilder.CreateElement(tasksNode, "DefaultWebPage");
            var webPageTaskNode = docBuilder.CreateElement(webPage, "Task");
            docBuilder.AddAttribute(webPageTaskNode, "ActivationType", "DOT_NET");
            docBuilder.AddAttribute(webPageTaskNode, "Assembly", "tsShellTasks");
            docBuilder.AddAttribute(webPageTaskNode, "Type", "Sage.UI.AppShell.WebLinkTask");

            var taskInfo = docBuilder.CreateElement(webPageTaskNode, "TaskInfo");
            docBuilder.AddAttribute(taskInfo, "ID", "D55406D0-A945-4974-B9D2-2FF7DEA0D81F");
            // Strings.SageUrl and Strings.SageDefaultUrl are treated as the same page: both get
            // the default home page names, and the URL below is written as SageDefaultUrl. Any
            // other page uses its URL as both names.
            if (this.DesktopSettings.DefaultWebPage == Strings.SageUrl ||
                this.DesktopSettings.DefaultWebPage == Strings.SageDefaultUrl)
            {
                docBuilder.AddAttribute(taskInfo, "ShortName", Strings.SageDefaultHomePageShortName);
                docBuilder.AddAttribute(taskInfo, "LongName", Strings.SageDefaultHomePageLongName);
            }
            else
            {
                docBuilder.AddAttribute(taskInfo, "ShortName", this.DesktopSettings.DefaultWebPage);
                docBuilder.AddAttribute(taskInfo, "LongName", this.DesktopSettings.DefaultWebPage);
            }

            docBuilder.AddAttribute(taskInfo, "ActivationType", "DOT_NET");
            docBuilder.AddAttribute(taskInfo, "Assembly", "tsShellTasks");
            docBuilder.AddAttribute(taskInfo, "Type", "Sage.UI.AppShell.ProxyWebBrowserContentWindow");
            if (this.DesktopSettings.DefaultWebPage == Strings.SageUrl ||
                this.DesktopSettings.DefaultWebPage == Strings.SageDefaultUrl)
            {
                docBuilder.AddAttribute(taskInfo, "URL", Strings.SageDefaultUrl);
            }
            else
            {
                docBuilder.AddAttribute(taskInfo, "URL", this.DesktopSettings.DefaultWebPage);
            }

            ////add "ReferenceID" attribute to enable items to default web page in Favorites group
            docBuilder.AddAttribute(taskInfo, "ReferenceID", "D55406D0-A945-4974-B9D2-2FF7DEA0D81F");
        }

        /// <summary>
        /// Overload used by conversion: it keeps the ID and names of the old startup task instead
        /// of deriving them from settings, while the ReferenceID stays the fixed default one.
        /// </summary>
        private void CreateDefaultWebPageNode(XmlDocumentBuilder docBuilder, string ID, string shortName, string longName, string URL)
        {
            var tasksNode = docBuilder.Document.SelectSingleNode("//Tasks");
            var webPage = docBuilder.CreateElement(tasksNode, "DefaultWebPage");
            var webPageTaskNode = docBuilder.CreateElement(webPage, "Task");
            docBuilder.AddAttribute(webPageTaskNode, "ActivationType", "DOT_NET");
            docBuilder.AddAttribute(webPageTaskNode, "Assembly", "tsShellTasks");
            docBuilder.AddAttribute(webPageTaskNode, "Type", "Sage.UI.AppShell.WebLinkTask");
            var taskInfo = docBuilder.CreateElement(webPageTaskNode, "TaskInfo");
            docBuilder.AddAttribute(taskInfo, "ID", ID);
            docBuilder.AddAttribute(taskInfo, "ShortName", shortName);
            docBuilder.AddAttribute(taskInfo, "LongName", longName);
            docBuilder.AddAttribute(taskInfo, "ActivationType", "DOT_NET");
            docBuilder.AddAttribute(taskInfo, "Assembly", "tsShellTasks");
            docBuilder.AddAttribute(taskInfo, "Type", "Sage.UI.AppShell.ProxyWebBrowserContentWindow");
            docBuilder.AddAttribute(taskInfo, "URL", URL);

            ////add "ReferenceID" attribute to enable items to default web page in Favorites group
            docBuilder.AddAttribute(taskInfo, "ReferenceID", "D55406D0-A945-4974-B9D2-2FF7DEA0D81F");
        }

        /// <summary>
        /// Replaces the report task with the current DefaultCrystalReport XML. Only the first Task
        /// child is removed before the new one is added, and nothing happens when the
        /// DefaultCrystalReport element is absent.
        /// </summary>
        private void UpdateDefaultCrystalReportNode(XmlDocumentBuilder docBuilder)
        {
            var crystalReportTask = docBuilder.Document.SelectSingleNode(@"//Tasks/DefaultCrystalReport");
            var taskNode = docBuilder.Document.SelectSingleNode(@"//Tasks/DefaultCrystalReport/Task");
            if (crystalReportTask != null)
            {
                if (taskNode != null)
                {
                    crystalReportTask.RemoveChild(taskNode);
                }

                docBuilder.AddElementsFromXml(crystalReportTask, this.DesktopSettings.DefaultCrystalReport.Xml);
            }
        }

        /// <summary>
        /// Appends a new DefaultCrystalReport element holding the current report's XML; callers
        /// check that the report is non-null first.
        /// </summary>
        private void CreateDefaultCrystalReportNode(XmlDocumentBuilder docBuilder)
        {
            if (docBuilder == null)
            {
                throw new ArgumentNullException("docBuilder");
            }
            else
            {
                var tasksNode = docBuilder.Document.SelectSingleNode("//Tasks");
                var crystalReportTask = docBuilder.CreateElement(tasksNode, "DefaultCrystalReport");
                docBuilder.AddElementsFromXml(crystalReportTask, this.DesktopSettings.DefaultCrystalReport.Xml);
            }
        }

        /// <summary>
        /// Same as the overload above, but takes the task to write; used by ConvertPrimaryTasks.
        /// </summary>
        private void CreateDefaultCrystalReportNode(XmlDocumentBuilder docBuilder, ITask crystalTask)
        {
            if (docBuilder == null)
            {
                throw new ArgumentNullException("docBuilder");
            }
            else
            {
                var tasksNode = docBuilder.Document.SelectSingleNode("//Tasks");
                var crystalReportTask = docBuilder.CreateElement(tasksNode, "DefaultCrystalReport");
                docBuilder.AddElementsFromXml(crystalReportTask, crystalTask.Xml);
            }
        }

        /// <summary>
        /// Runs only with exactly one startup task. A web task's description, minus its first 13
        /// characters and untrimmed, becomes the default web page; a Crystal task itself becomes
        /// the default report. The flag is cleared whatever the outcome.
        /// </summary>
        private void MigrateStartupTaskToDefaultTasks()
        {
            if (this.StartupTasks.Count == 1)
            {
                var task = this.StartupTasks[0];

                if (task.TypeDescription.StartsWith("Web", StringComparison.OrdinalIgnoreCase))
                {
                    // The description must be at least 13 characters long, or Substring throws.
                    this.DesktopSettings.DefaultWebPage = task.TypeDescription.Substring(13);
                    this.IsSageGroupNameChanged = true;
                }

                if (task.TypeDescription.StartsWith("Crystal", StringComparison.OrdinalIgnoreCase))
                {
                    this.DesktopSettings.DefaultCrystalReport = task;
                    this.IsSageGroupNameChanged = true;
                }
            }

            this._migrateStartupTaskToDefaultTasks = false;
        }

        /// <summary>
        /// Turns the first task under StartupTask into a default web page or default report node.
        /// If there is no such task, the factory returns null, or the type matches neither prefix,
        /// the original text is returned unchanged. The StartupTask element itself stays in the
        /// output.
        /// </summary>
        private string ConvertPrimaryTasks(string xml)
        {
            var convertedPrimaryConfig = xml;
            var document = new XmlDocument();
            document.LoadXml(xml);
            var documentBuilder = new XmlDocumentBuilder(document);

            if (document.SelectSingleNode("//Tasks/StartupTask") != null)
            {
                var node = document.SelectSingleNode("//Tasks/StartupTask/Task");

                if (node != null)
                {
                    // A fresh TaskReferenceFactory is used here because conversion runs before any
                    // load has created the repository's factory.
                    var factory = new TaskReferenceFactory();
                    factory.Initialize(this._appshell);

                    var task = factory.CreateTask(BaseTask.ConvertWebPageTaskXMLToOutOfProcess(node.OuterXml, "Task"));
                    if (task != null)
                    {
                        if (task.TypeDescription.StartsWith("Web", StringComparison.OrdinalIgnoreCase))
                        {
                            // The URL is taken from the task's type description by
                            // TypeDescriptionToDocumentName.
                            this.CreateDefaultWebPageNode(documentBuilder, task.ID, task.ShortName, task.LongName, TypeDescriptionToDocumentName(task.TypeDescription));
                            convertedPrimaryConfig = documentBuilder.Document.OuterXml;
                        }
                        else if (task.TypeDescription.StartsWith("Crystal", StringComparison.OrdinalIgnoreCase))
                        {
                            this.CreateDefaultCrystalReportNode(documentBuilder, task);
                            convertedPrimaryConfig = documentBuilder.Document.OuterXml;
                        }
                    }
                }
            }

            return convertedPrimaryConfig;
        }

        /// <summary>
        /// Adds the SCPC and SSO task nodes when a SecondaryStartupTask section exists, and the
        /// SCPC and SSO options when Options exists. Both helpers change the document in place, so
        /// their return values are not needed.
        /// </summary>
        private string ConvertSecondaryTasks(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);

            if (document.SelectSingleNode("//Tasks/SecondaryStartupTask") != null)
            {
                this.AddSCPCandSSOTaskNodes(document);
            }

            if (document.SelectSingleNode("//Tasks/Options") != null)
            {
                this.AddSCPCandSSOOptionNodes(document);
            }

            return document.OuterXml;
        }

        /// <summary>
        /// Web descriptions lose their first 13 characters and Crystal descriptions their first 16,
        /// and the rest is trimmed; other types give an empty string. Prefixes are matched
        /// case-insensitively.
        /// </summary>
        private string TypeDescriptionToDocumentName(string typeDescription)
        {
            if (typeDescription.StartsWith("Web", StringComparison.OrdinalIgnoreCase))
            {
                return typeDescription.Substring(13).Trim();
            }
            else if (typeDescription.StartsWith("Crystal", StringComparison.OrdinalIgnoreCase))
            {
                return typeDescription.Substring(16).Trim();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog is cancelled; every caller
        /// treats empty as "abandon the save".
        /// </summary>
        private string GetConfigFilenameForSave(string configsDir, string configFile)
        {
            var retVal = string.Empty;

            using (var sdlg = new System.Windows.Forms.SaveFileDialog())
            {
                sdlg.Title = Strings.SaveDesktopConfiguration;
                sdlg.Filter = this.DSK_FILE_FILTER_EX;
                sdlg.FilterIndex = 1;
                sdlg.InitialDirectory = configsDir;
                sdlg.RestoreDirectory = true;
                // The current file is preselected so that Save just confirms the existing name.
                sdlg.FileName = string.IsNullOrEmpty(configFile) ? string.Empty : configFile;
                if (sdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    retVal = sdlg.FileName;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Resets both defaults, then reads them from the document. A web page and a report found
        /// in the file block the startup-task migration; if no web page is found, the default URL
        /// is used.
        /// </summary>
        private void LoadDefaultOptions(XmlDocument taskDocument, ITaskFactory factory)
        {
            this.DesktopSettings.DefaultWebPage = string.Empty;
            this.DesktopSettings.DefaultCrystalReport = null;
            if (taskDocument.SelectSingleNode("//Tasks/DefaultWebPage") != null)
            {
                var taskNode = taskDocument.SelectSingleNode("//Tasks/DefaultWebPage/Task/TaskInfo");
                if (taskNode != null)
                {
                    // The TaskInfo must carry a URL attribute; otherwise GetNamedItem returns null
                    // and reading Value throws.
                    this.DesktopSettings.DefaultWebPage = taskNode.Attributes.GetNamedItem("URL").Value;
                }
            }

            if (taskDocument.SelectSingleNode("//Tasks/DefaultCrystalReport") != null)
            {
                var taskNode = taskDocument.SelectSingleNode("//Tasks/DefaultCrystalReport/Task");
                if (taskNode != null)
                {
                    this.DesktopSettings.DefaultCrystalReport = factory.CreateTask(taskNode.OuterXml);
                }
            }
            else
            {
                this.DesktopSettings.DefaultCrystalReport = null;
            }

            // Migration needs the old-format flag, exactly one startup task and no default web
            // page or report, so a file that already has defaults keeps them.
            if (this._migrateStartupTaskToDefaultTasks &&
                this.StartupTasks.Count == 1 &&
                string.IsNullOrEmpty(this.DesktopSettings.DefaultWebPage) &&
                this.DesktopSettings.DefaultCrystalReport == null)
            {
                this.MigrateStartupTaskToDefaultTasks();
            }

            // This fallback runs after migration, so a migrated web page is not overwritten.
            if (string.IsNullOrEmpty(this.DesktopSettings.DefaultWebPage))
            {
                this.DesktopSettings.DefaultWebPage = Strings.SageDefaultUrl;
            }
        }

        /// <summary>
        /// Prefers the explicit StartupTask section. Without it, the ID in the Tasks element's
        /// StartupTask attribute is looked up in _tasks. Every task found is marked as a startup
        /// task.
        /// </summary>
        private void LoadStartupTasks(XmlDocument taskDocument, ITaskFactory factory)
        {
            this._startupTasks.Clear();
            this._startupContentWindowsInfo.Clear();
            var startupTasksNode = taskDocument.SelectSingleNode("//Tasks/StartupTask");
            if (startupTasksNode != null)
            {
                foreach (XmlNode taskElement in startupTasksNode.SelectNodes("child::Task"))
                {
                    var task = factory.CreateTask(BaseTask.ConvertWebPageTaskXMLToOutOfProcess(taskElement.OuterXml, "Task"));
                    this._startupTasks.Add(task);
                    // A Settings child holds the content window state; it is kept as XML so ToXml
                    // can put it back under the same task.
                    var contentWindowInfoNode = taskElement.SelectSingleNode("child::Settings");
                    if (contentWindowInfoNode != null)
                    {
                        var taskName = TypeDescriptionToDocumentName(task.TypeDescription);
                        this._startupContentWindowsInfo.Add(new Tuple<string, string, string>(task.ID, taskName, contentWindowInfoNode.OuterXml));
                    }
                }
            }
            else
            {
                var tasksNode = taskDocument.SelectSingleNode("//Tasks");
                if (tasksNode != null)
                {
                    string startupTaskId = null;
                    if (tasksNode.Attributes.GetNamedItem("StartupTask") != null)
                    {
                        startupTaskId = tasksNode.Attributes.GetNamedItem("StartupTask").Value;
                    }

                    if (startupTaskId != null && this._tasks.Contains(startupTaskId))
                    {
                        this._startupTasks.Add((ITask)this._tasks[startupTaskId]);
                    }
                }
            }

            if (this._startupTasks.Count > 0)
            {
                foreach (var task in this._startupTasks)
                {
                    task.TaskType = TaskType.StartUp;
                }
            }
        }

        /// <summary>
        /// Mirrors LoadStartupTasks for SecondaryStartupTask, then reads the Options section. All
        /// three Show flags default to true when Options exists, so a missing Option keeps its flag
        /// true.
        /// </summary>
        private void LoadSecondaryStartupTasks(XmlDocument taskDocument, ITaskFactory factory)
        {
            this._secondaryStartupTasks.Clear();
            var secondaryStartupTasksNode = taskDocument.SelectSingleNode("//Tasks/SecondaryStartupTask");
            if (secondaryStartupTasksNode != null)
            {
                foreach (XmlNode taskElement in secondaryStartupTasksNode.SelectNodes("child::Task"))
                {
                    var taskReference = factory.CreateTask(BaseTask.ConvertWebPageTaskXMLToOutOfProcess(taskElement.OuterXml, "Task"));
                    this._secondaryStartupTasks.Add(taskReference);
                }
            }
            else
            {
                var tasksNode = taskDocument.SelectSingleNode("//Tasks");
                if (tasksNode != null)
                {
                    string secondaryStartupTaskId = null;
                    if (tasksNode.Attributes.GetNamedItem("SecondaryStartupTask") != null)
                    {
                        secondaryStartupTaskId = tasksNode.Attributes.GetNamedItem("SecondaryStartupTask").Value;
                    }

                    if (secondaryStartupTaskId != null && this._tasks.Contains(secondaryStartupTaskId))
                    {
                        this._secondaryStartupTasks.Add((ITask)this._tasks[secondaryStartupTaskId]);
                    }
                }
            }

            if (this._secondaryStartupTasks.Count > 0)
            {
                foreach (var task in this._secondaryStartupTasks)
                {
                    task.TaskType = TaskType.SecondStartup;
                }
            }

            if (taskDocument.SelectSingleNode("//Tasks/Options") != null
                && taskDocument.SelectNodes("//Tasks/Options").Count > 0)
            {
                this.DesktopSettings.ShowMySage = true;
                this.DesktopSettings.ShowSCPC = true;
                this.DesktopSettings.ShowSSO = true;
                // Only the first Options element is read. Each Option needs ID and Value
                // attributes, and Value must parse as a boolean such as "True" or "False".
                foreach (XmlNode node in taskDocument.SelectSingleNode("//Tasks/Options").SelectNodes("child::Option"))
                {
                    if (node.Attributes["ID"].Value == "ViewSecondaryStartupTask")
                    {
                        this.DesktopSettings.ShowMySage = Convert.ToBoolean(
                            XmlHelper.GetRequiredAttribute(node, "Value"), CultureInfo.InvariantCulture);
                        // For migrated old files the stored value is ignored once, and ShowMySage
                        // is forced to true.
                        if (this._migrateOptions)
                        {
                            this.DesktopSettings.ShowMySage = true;
                            this._migrateOptions = false;
                        }
                    }

                    if (node.Attributes["ID"].Value == "ViewSCPCPage")
                    {
                        this.DesktopSettings.ShowSCPC = Convert.ToBoolean(
                            XmlHelper.GetRequiredAttribute(node, "Value"), CultureInfo.InvariantCulture);
                    }

                    if (node.Attributes["ID"].Value == "ViewSSOPage")
                    {
                        this.DesktopSettings.ShowSSO = Convert.ToBoolean(
                            XmlHelper.GetRequiredAttribute(node, "Value"), CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new document from the in-memory state and returns its text; GetCurrentConfig
        /// uses it when nothing is cached.
        /// </summary>
        private string ToXml()
        {
            var document = new XmlDocument();
            ToXml(document, null);
            return document.OuterXml;
        }

        private void ToXml(XmlDocument document, XmlNode root)
        {
            ArgumentValidator.ValidateNonNullReference(document, "document", this.GetType().Name);
            var documentBuilder = new XmlDocumentBuilder(document);
            var tasksNode = documentBuilder.CreateElement(root, "Tasks");
            // The StartupTask section is written only when there are startup tasks, so an empty
            // list leaves no StartupTask element.
            if (this._startupTasks.Count > 0)
            {
                var startupTasks = documentBuilder.CreateElement(tasksNode, "StartupTask");
                foreach (var task in this._startupTasks)
                {
                    documentBuilder.AddElementsFromXml(startupTasks, task.Xml);
                    var currentTaskId = task.ID;
                    var currentTaskContentsInfo = string.Empty;
                    // The last tuple whose ID matches (ignoring case) wins if there are
                    // duplicates.
                    foreach (var taskContentInfo in this._startupContentWindowsInfo)
                    {
                        if (taskContentInfo.Item1.Equals(currentTaskId, StringComparison.OrdinalIgnoreCase))
                        {
                            currentTaskContentsInfo = taskContentInfo.Item3;
                        }
                    }

                    if (!string.IsNullOrEmpty(currentTaskContentsInfo))
                    {
                        // The Settings XML is attached by looking the task up again by its
                        // TaskInfo ID in the document built so far.
                        foreach (XmlNode taskNode in documentBuilder.Document.SelectNodes("//Tasks/StartupTask/Task"))
                        {
                            if (taskNode.SelectSingleNode("child::TaskInfo").Attributes["ID"].Value == task.ID)
                            {
                                documentBuilder.AddElementsFromXml(taskNode, currentTaskContentsInfo);
                            }
                        }
                    }
                }
            }

            // Options are written only together with secondary startup tasks; with none, the Show
            // flags are not saved at all.
            if (this._secondaryStartupTasks.Count > 0)
            {
                var secondaryStartupTasks = documentBuilder.CreateElement(tasksNode, "SecondaryStartupTask");
                foreach (var task in this._secondaryStartupTasks)
                {
                    documentBuilder.AddElementsFromXml(secondaryStartupTasks, task.Xml);
                }

                var optionsNode = documentBuilder.CreateElement(tasksNode, "Options");
                {
                    var option = documentBuilder.CreateElement(optionsNode, "Option");
                    documentBuilder.AddAttribute(option, "ID", "ViewSecondaryStartupTask");
                    documentBuilder.AddAttribute(option, "Value", this.DesktopSettings.ShowMySage.ToString());
                    {
                        var scpcOption = documentBuilder.CreateElement(optionsNode, "Option");
                        documentBuilder.AddAttribute(scpcOption, "ID", "ViewSCPCPage");
                        documentBuilder.AddAttribute(scpcOption, "Value", this.DesktopSettings.ShowSCPC.ToString());
                        {
                            var ssoOption = documentBuilder.CreateElement(optionsNode, "Option");
                            documentBuilder.AddAttribute(ssoOption, "ID", "ViewSSOPage");
                            documentBuilder.AddAttribute(ssoOption, "Value", this.DesktopSettings.ShowSSO.ToString());
                        }
                    }
                }
            }

            // Each favourites group becomes a Group element whose Task children come from the
            // items' task XML, in list order.
            if (this.FavoritesEntities != null)
            {
                foreach (var group in this.FavoritesEntities.FavoritesGroups)
                {
                    var groupElement = documentBuilder.CreateElement(tasksNode, "Group");
                    documentBuilder.AddAttribute(groupElement, "Name", group.Name);
                    foreach (var item in group.Items)
                    {
                        var task = item.Task;
                        documentBuilder.AddElementsFromXml(groupElement, task.Xml);
                    }
                }
            }

            // The default nodes come last. SaveDefaultWebPage and SaveDefaultCrystalReport find
            // them in this output and go down their update paths.
            if (!string.IsNullOrEmpty(this.DesktopSettings.DefaultWebPage))
            {
                this.CreateDefaultWebPageNode(documentBuilder);
            }

            if (this.DesktopSettings.DefaultCrystalReport != null)
            {
                this.CreateDefaultCrystalReportNode(documentBuilder);
            }
        }

        /// <summary>
        /// Appends a new SecondaryStartupTask element to the first Tasks element, holding one task
        /// with the ID that UpdateSecondaryNodes maintains, and then adds the SCPC and SSO tasks,
        /// so the section holds three tasks.
        /// </summary>
        private XmlDocument AddAllSecondaryTaskNodes(XmlDocument taskDocument)
        {
            var tasksNode = taskDocument.SelectSingleNode("//Tasks");
            var documentBuilder = new XmlDocumentBuilder(taskDocument);
            var secondaryStartupTask = taskDocument.CreateElement("SecondaryStartupTask");
            tasksNode.AppendChild(secondaryStartupTask);
            var taskNode = taskDocument.CreateElement("Task");
            documentBuilder.AddAttribute(taskNode, "ActivationType", "DOT_NET");
            documentBuilder.AddAttribute(taskNode, "Assembly", "tsShellTasks");
            documentBuilder.AddAttribute(taskNode, "Type", "Sage.UI.AppShell.WebLinkTask");
            var taskInfo = taskDocument.CreateElement("TaskInfo");
            documentBuilder.AddAttribute(taskInfo, "ID", "79B78ECE-CFDD-4366-853C-CE6E1EAB71B9");
            documentBuilder.AddAttribute(taskInfo, "ShortName", Strings.MySageTaskShortName);
            documentBuilder.AddAttribute(taskInfo, "LongName", Strings.MySageTaskLongName);
            documentBuilder.AddAttribute(taskInfo, "ActivationType", "DOT_NET");
            documentBuilder.AddAttribute(taskInfo, "Assembly", "tsShellTasks");
            documentBuilder.AddAttribute(taskInfo, "Type", "Sage.UI.AppShell.ProxyWebBrowserContentWindow");
            documentBuilder.AddAttribute(taskInfo, "URL", Strings.MySageTaskURL);
            documentBuilder.AddAttribute(taskInfo, "ReferenceID", "9BF31F7E-1BFA-4a23-BE27-20F0B08FED62");

            taskNode.AppendChild(taskInfo);
            secondaryStartupTask.AppendChild(taskNode);
            taskDocument = this.AddSCPCandSSOTaskNodes(taskDocument);

            return taskDocument;
        }

        /// <summary>
        /// Appends the SCPC and SSO web tasks to the first SecondaryStartupTask element anywhere in
        /// the document, which must exist. The same document instance is returned.
        /// </summary>
        private XmlDocument AddSCPCandSSOTaskNodes(XmlDocument taskDocument)
        {
            var documentBuilder = new XmlDocumentBuilder(taskDocument);
            var secondaryStartupTask = taskDocument.SelectSingleNode("//SecondaryStartupTask");
            var taskNode = taskDocument.CreateElement("Task");
            documentBuilder.AddAttribute(taskNode, "ActivationType", "DOT_NET");
            documentBuilder.AddAttribute(taskNode, "Assembly", "tsShellTasks");
            documentBuilder.AddAttribute(taskNode, "Type", "Sage.UI.AppShell.WebLinkTask");
            var taskInfo = taskDocument.CreateElement("TaskInfo");
            documentBuilder.AddAttribute(taskInfo, "ID", "B854FF1C-9C6B-4568-BFDB-270F5C764C4B");
            documentBuilder.AddAttribute(taskInfo, "ShortName", Strings.SCPCTaskShortName);
            documentBuilder.AddAttribute(taskInfo, "LongName", Strings.SCPCTaskLongName);
            documentBuilder.AddAttribute(taskInfo, "ActivationType", "DOT_NET");
            documentBuilder.AddAttribute(taskInfo, "Assembly", "tsShellTasks");
            documentBuilder.AddAttribute(taskInfo, "Type", "Sage.UI.AppShell.ProxyWebBrowserContentWindow");
            documentBuilder.AddAttribute(taskInfo, "URL", Strings.SCPCTaskURL);
            documentBuilder.AddAttribute(taskInfo, "ReferenceID", "4CE11ED8-8331-411E-9768-03209BE34E67");
            taskNode.AppendChild(taskInfo);
            secondaryStartupTask.AppendChild(taskNode);
            var ssoTaskNode = taskDocument.CreateElement("Task");
            documentBuilder.AddAttribute(ssoTaskNode, "ActivationType", "DOT_NET");
            documentBuilder.AddAttribute(ssoTaskNode, "Assembly", "tsShellTasks");
            documentBuilder.AddAttribute(ssoTaskNode, "Type", "Sage.UI.AppShell.WebLinkTask");
            var ssoTaskInfo = taskDocument.CreateElement("TaskInfo");
            documentBuilder.AddAttribute(ssoTaskInfo, "ID", "8B4A6388-9366-4345-A969-C036D425F623");
            documentBuilder.AddAttribute(ssoTaskInfo, "ShortName", Strings.SSOTaskShortName);
            documentBuilder.AddAttribute(ssoTaskInfo, "LongName", Strings.SSOTaskLongName);
            documentBuilder.AddAttribute(ssoTaskInfo, "ActivationType", "DOT_NET");
            documentBuilder.AddAttribute(ssoTaskInfo, "Assembly", "tsShellTasks");
            documentBuilder.AddAttribute(ssoTaskInfo, "Type", "Sage.UI.AppShell.ProxyWebBrowserContentWindow");
            documentBuilder.AddAttribute(ssoTaskInfo, "URL", Strings.SSOTaskURL);
            documentBuilder.AddAttribute(ssoTaskInfo, "ReferenceID", "F651E069-93B2-45C6-8DFB-C187301ED523");
            ssoTaskNode.AppendChild(ssoTaskInfo);
            secondaryStartupTask.AppendChild(ssoTaskNode);
            return taskDocument;
        }

        /// <summary>
        /// Appends an Options element with a ViewSecondaryStartupTask option set to "True", then
        /// the SCPC and SSO options, so all three start enabled.
        /// </summary>
        private XmlDocument AddAllOptionNodes(XmlDocument taskDocument)
        {
            var tasksNode = taskDocument.SelectSingleNode("//Tasks");
            var documentBuilder = new XmlDocumentBuilder(taskDocument);
            var OptionElement = taskDocument.CreateElement("Options");
            tasksNode.AppendChild(OptionElement);
            var optionNode = taskDocument.CreateElement("Option");
            documentBuilder.AddAttribute(optionNode, "ID", "ViewSecondaryStartupTask");
            documentBuilder.AddAttribute(optionNode, "Value", "True");
            OptionElement.AppendChild(optionNode);
            taskDocument = this.AddSCPCandSSOOptionNodes(taskDocument);
            return taskDocument;
        }

        /// <summary>
        /// Appends ViewSCPCPage and ViewSSOPage options, both "True", to the first Options element,
        /// which must exist.
        /// </summary>
        private XmlDocument AddSCPCandSSOOptionNodes(XmlDocument taskDocument)
        {
            var documentBuilder = new XmlDocumentBuilder(taskDocument);
            var OptionElement = taskDocument.SelectSingleNode("//Options");
            var optionNode = taskDocument.CreateElement("Option");
            documentBuilder.AddAttribute(optionNode, "ID", "ViewSCPCPage");
            documentBuilder.AddAttribute(optionNode, "Value", "True");
            OptionElement.AppendChild(optionNode);
            var ssoOptionNode = taskDocument.CreateElement("Option");
            documentBuilder.AddAttribute(ssoOptionNode, "ID", "ViewSSOPage");
            documentBuilder.AddAttribute(ssoOptionNode, "Value", "True");
            OptionElement.AppendChild(ssoOptionNode);
            return taskDocument;
        }

        private void LogError(string errorMessage)
        {
            EventLogger.WriteMessage(this.GetType().Name, errorMessage, MessageType.Error);
        }

        private void DisplayError(string errorMessage)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            EventHandler<GenericEventArgs<string>> handler = this.DisplayErrorHandler;
            if (handler != null)
            {
                handler(this, new GenericEventArgs<string>(errorMessage));
            }
        }

        private void OnOpenDesktopMessageHandler()
        {
            // Same copy-then-check pattern as DisplayError.
            EventHandler handler = this.OpenDesktopMessageHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
