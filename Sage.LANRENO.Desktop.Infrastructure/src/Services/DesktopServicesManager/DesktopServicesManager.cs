/*
 * Acts as the shell that drivers and tasks talk to, and drives desktop start-up through one
 * ApplicationManager. The stages must run in order: InitializeAsync creates and loads the manager,
 * then ActivateAsync, LoadAdditionalDrivers and FinishActivation call into it. Each stage is
 * wrapped by RunStage, so a failure comes back as false with a message rather than an exception.
 * The permission properties read false until the manager exists. Shell messages arriving on the
 * local board are turned into the BeforeWindowTitleUpdate and OnResetApplicationsList events. Help
 * is opened by starting a separate executable with quoted arguments.
 */
namespace Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Unity;
    using Sage.Desktop;
    using Sage.Diagnostics;
    using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
    using Sage.Messaging;
    using Sage.Reflection;
    using Sage.UI.AppShell;
    using Sage.UI.CommonDialogs;

    /// <summary>
    /// The desktop's shell: the IAppShell handed to the drivers, tasks and task providers. It runs
    /// the start-up stages through ApplicationManager, answers the shell messages the drivers send
    /// and opens the help window.
    /// </summary>
    public class DesktopServicesManager : IDesktopServicesManager, IActiveTaskRegistryProvider, IDisposable
    {
        /// <summary>The help window; it lies beside the desktop.</summary>
        public const string HelpWindowFileName = "Sage.LS1.UserAssistance.exe";

        /// <summary>The topic the desktop help opens.</summary>
        public const string DesktopHelpTopic = "Welcome";

        /// <summary>
        /// LaunchSecondaryStartupTasks compares task IDs with these three, in this order, and ties
        /// each to ShowMySage, ShowSCPC or ShowSSO of the desktop settings; a secondary task with
        /// any other ID is always shown.
        /// </summary>
        private const string MySageTaskId = "79B78ECE-CFDD-4366-853C-CE6E1EAB71B9";
        private const string ScpcTaskId = "B854FF1C-9C6B-4568-BFDB-270F5C764C4B";
        private const string SsoTaskId = "8B4A6388-9366-4345-A969-C036D425F623";

        /// <summary>
        /// The dispatcher created in the constructor listens on this board, and the about-box
        /// request and the load-complete notice are sent on it; the broadcast board is only handed
        /// out.
        /// </summary>
        private readonly MessageBoard _localMessageBoard = new MessageBoard();
        private readonly MessageBoard _broadcastMessageBoard = new MessageBoard();
        private readonly MessageTargetDispatcher _messageTargetDispatcher;
        /// <summary>
        /// Keyed by task folder ID; both accessors take a lock on this dictionary, and a folder
        /// never set reads as collapsed.
        /// </summary>
        private readonly Dictionary<string, bool> _taskFolderExpandedStates = new Dictionary<string, bool>();
        private IConfigurationService _configurationService;
        /// <summary>
        /// Null until InitializeAsync runs; every member except the three later stages checks for
        /// null before using it.
        /// </summary>
        private ApplicationManager _applicationManager;

        public DesktopServicesManager(UnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            Container = container;
            // A new GUID per instance; it also prefixes the GlobalDataStore key that DesktopTitle
            // reads and is the first argument passed to the help window.
            ID = Guid.NewGuid().ToString();
            GlobalDataStore = new GlobalDataStore();
            ActiveTaskRegistry = new ActiveTaskRegistry();
            StatusBar = new MockStatusBar();
            ImageManager = new ImageManager();
            ThemeManager = new ThemeManager();
            IsTaskFolderExpansionTrackingEnabled = true;

            // The drivers send these to the shell: the title and the task catalogue follow them.
            _messageTargetDispatcher = new MessageTargetDispatcher(_localMessageBoard);
            // The targets are named by string and must match the private methods
            // OnRefreshWindowTitle and OnReloadCatalog below; LOAD_CATALOG and RELOAD_CATALOG
            // share one handler.
            _messageTargetDispatcher.RegisterMessageTargetDelegate(tsAppShellMessages.REFRESH_WINDOW_TITLE, this, "OnRefreshWindowTitle");
            _messageTargetDispatcher.RegisterMessageTargetDelegate(tsAppShellMessages.LOAD_CATALOG, this, "OnReloadCatalog");
            _messageTargetDispatcher.RegisterMessageTargetDelegate(tsAppShellMessages.RELOAD_CATALOG, this, "OnReloadCatalog");
        }

        public event ResetApplicationsListEventHandler OnResetApplicationsList;

        public event EventHandler<TitleUpdateEventArgs> BeforeWindowTitleUpdate;

        /// <summary>Whether the accounting driver refreshes the task information file in the background.</summary>
        public static bool IsUseTaskInformationFileEnabled => Properties.Settings.UseTaskInformationFile;

        public static int UpdateTaskInformationFileIntervalInMinutes => Properties.Settings.UpdateTaskInformationFileIntervalInMinutes;

        public string ID { get; private set; }

        public IMessageBoard LocalMessageBoard
        {
            get { return _localMessageBoard; }
        }

        public IMessageBoard BroadcastMessageBoard
        {
            get { return _broadcastMessageBoard; }
        }

        public IGlobalDataStore GlobalDataStore { get; private set; }

        public IActiveTaskRegistry ActiveTaskRegistry { get; private set; }

        /// <summary>The application manager, once InitializeAsync has loaded it.</summary>
        public INamedProperty ApplicationInfo
        {
            get { return _applicationManager; }
        }

        public IStatusBar StatusBar { get; private set; }

        /// <summary>Start-up progress text goes to the status bar.</summary>
        public StatusBarPresenter StatusPresenter
        {
            // Each read builds a new presenter, but every presenter writes to the same StatusBar.
            get { return new StatusBarPresenter(StatusBar); }
        }

        public IImageManager ImageManager { get; private set; }

        /// <summary>The content pane's windows (the content view model), set by the main window.</summary>
        public IContentWindows ContentWindows { get; set; }

        public IEnumerable<string> CommandLine
        {
            // The first command-line element is the program path, so it is skipped; "Desktop.exe
            // /a /b" yields "/a" and "/b".
            get { return Environment.GetCommandLineArgs().Skip(1); }
        }

        public bool IsClosing { get; private set; }

        public int WindowHandle { get; set; }

        public string DefaultWebPage { get; set; }

        public IThemeManager ThemeManager { get; private set; }

        public bool IsTaskFolderExpansionTrackingEnabled { get; set; }

        /// <summary>The configuration service; the container's, unless one is set.</summary>
        public IConfigurationService ConfigurationService
        {
            // Resolved on first read and then cached; setting null makes the next read resolve
            // from the container again.
            get { return _configurationService ?? (_configurationService = Container.Resolve<IConfigurationService>()); }
            set { _configurationService = value; }
        }

        public bool DesktopSettingsAllowed
        {
            // This and every permission property below read false before InitializeAsync, and
            // otherwise pass through the manager's answer.
            get { return _applicationManager != null && _applicationManager.DesktopSettingsAllowed; }
        }

        public bool SecurityAdminAllowed
        {
            get { return _applicationManager != null && _applicationManager.SecurityAdminAllowed; }
        }

        public bool SystemAdministratorAllowed
        {
            get { return _applicationManager != null && _applicationManager.SystemAdministratorAllowed; }
        }

        public bool LicenseAdminAllowed
        {
            get { return _applicationManager != null && _applicationManager.LicenseAdminAllowed; }
        }

        public bool NewConfigAllowed
        {
            get { return _applicationManager != null && _applicationManager.NewConfigAllowed; }
        }

        public bool OpenConfigAllowed
        {
            get { return _applicationManager != null && _applicationManager.OpenConfigAllowed; }
        }

        public bool SaveConfigAllowed
        {
            get { return _applicationManager != null && _applicationManager.SaveConfigAllowed; }
        }

        public bool SaveConfigAsAllowed
        {
            get { return _applicationManager != null && _applicationManager.SaveConfigAsAllowed; }
        }

        public bool ManageFavoritesAllowed
        {
            get { return _applicationManager != null && _applicationManager.ManageFavoritesAllowed; }
        }

        public bool NewCompanyFolderAllowed
        {
            get { return _applicationManager != null && _applicationManager.NewCompanyFolderAllowed; }
        }

        public bool OpenCompanyFolderAllowed
        {
            get { return _applicationManager != null && _applicationManager.OpenCompanyFolderAllowed; }
        }

        public bool CrystalReportsFromContentPaneAllowed
        {
            get { return _applicationManager != null && _applicationManager.CrystalReportsFromContentPaneAllowed; }
        }

        public bool UserPrefersDisabled
        {
            get { return _applicationManager != null && _applicationManager.UserPrefersDisabled; }
        }

        /// <summary>
        /// The application name, then the company folder and the desktop configuration when there
        /// are such, e.g. "Desktop - C:\Data\Company - Default".
        /// </summary>
        public string DesktopTitle
        {
            get
            {
                var parts = new List<string>();
                // The manager's name is used unless it is empty, in which case the resource title
                // is used, so the title always has at least one part.
                parts.Add(_applicationManager == null || string.IsNullOrEmpty(_applicationManager.Name) ? Strings.DesktopTitle : _applicationManager.Name);
                var dataFolderKey = ID + "DataFolder";
                // The data folder is stored under the key ID + "DataFolder"; a value that is not a
                // string becomes null through "as" and is left out.
                var dataFolder = GlobalDataStore.Contains(dataFolderKey) ? GlobalDataStore.GetData(dataFolderKey) as string : null;
                if (!string.IsNullOrEmpty(dataFolder))
                {
                    parts.Add(dataFolder);
                }

                // The null check comes first, so reading the title before InitializeAsync never
                // resolves the configuration service.
                if (_applicationManager != null && !string.IsNullOrEmpty(ConfigurationService.CurrentConfigFile))
                {
                    parts.Add(Path.GetFileNameWithoutExtension(ConfigurationService.CurrentConfigFile));
                }

                return string.Join(" - ", parts);
            }
        }

        /// <summary>The help sources registered through the desktop's "Help" registrar, by key.</summary>
        public SortedList ApplicationHelpMap
        {
            get
            {
                var helpMap = new SortedList();
                // A later extension with the same key overwrites an earlier one, and the
                // SortedList keeps the keys in order.
                foreach (IExtensionSet helpSource in DesktopRegistrar.GetRegistrar("Help").GetRegisteredExtensions())
                {
                    helpMap[helpSource.Key] = helpSource.Path;
                }

                return helpMap;
            }
        }

        /// <summary>Asks the drivers for the about box data (the accounting driver answers).</summary>
        public IGetAboutBoxData GetAboutDialogData
        {
            get
            {
                var container = new ReferenceReturnContainer();
                // The container is read right after SendMessage returns, so only an answer given
                // during the send is seen; with no answer, or one of another type, the result is
                // null.
                _localMessageBoard.SendMessage(new MessageTypeDescriptor(Commands.DesktopMessageIds.GetAboutBoxData).Xml, container);
                return container.ReferenceValue as IGetAboutBoxData;
            }
        }

        private UnityContainer Container { get; set; }

        /// <summary>Reads the application settings.</summary>
        public Task<Tuple<bool, string>> InitializeAsync()
        {
            // Task.FromResult means the stage runs at once on the caller's thread, and the
            // returned task is already complete.
            return Task.FromResult(RunStage(() =>
            {
                // The manager is assigned before Load, so if Load throws it stays set and the
                // permission properties then read from it.
                _applicationManager = new ApplicationManager(Container);
                _applicationManager.Load();
            }));
        }

        /// <summary>Loads the main (desktop) driver.</summary>
        public Task<Tuple<bool, string>> ActivateAsync()
        {
            // Relies on InitializeAsync having run; otherwise the stage throws and RunStage
            // returns false with that exception's message.
            return Task.FromResult(RunStage(() => _applicationManager.LoadAppDrivers()));
        }

        /// <summary>Loads the accounting driver and the registered extenders.</summary>
        public Tuple<bool, string> LoadAdditionalDrivers()
        {
            return RunStage(() => _applicationManager.LoadSecondaryAppDrivers());
        }

        /// <summary>Tells the drivers that loading is done: the desktop driver then loads the layout.</summary>
        public Tuple<bool, string> FinishActivation()
        {
            return RunStage(() =>
            {
                _applicationManager.FinishLoading();
                // Sent only after FinishLoading succeeds, with no attachment; if FinishLoading
                // throws, the message is not sent.
                _localMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APP_LOAD_COMPLETE).Xml, null);
            });
        }

        public void ExecuteAdministerSecurityTask()
        {
            // The code names no tool for these three commands; nothing is started.
        }

        public void LaunchSystemAdministrator()
        {
        }

        public void LaunchLicenseAdmin()
        {
        }

        public bool NewDataFolderHandler()
        {
            return _applicationManager != null && _applicationManager.NewDataFolderHandler();
        }

        public bool OpenDataFolderHandler()
        {
            return _applicationManager != null && _applicationManager.OpenDataFolderHandler();
        }

        /// <summary>
        /// Executes the layout's start-up tasks; a task with a saved window gets that window's
        /// settings first (a task reference hands them to the task it refers to).
        /// </summary>
        public void LaunchInitialStartupTasks(Collection<Tuple<string, string, string>> startupTasksParamInfo)
        {
            // The collection is copied first, so executing a task that changes StartupTasks does
            // not disturb the loop; an exception from Execute ends the loop and the remaining
            // tasks are not run.
            foreach (var task in ConfigurationService.StartupTasks.ToList())
            {
                // Item1 is matched against the task ID and Item3 is the saved window XML; with
                // duplicate IDs the first entry wins, and Item2 is not used here.
                var windowInfo = startupTasksParamInfo == null ? null : startupTasksParamInfo.FirstOrDefault(info => info.Item1 == task.ID);
                // A task that is not ISettings, either itself or through its reference, is
                // executed without the saved settings.
                var settings = (task is TaskReference ? ((TaskReference)task).ReferencedTask : task) as ISettings;
                if (windowInfo != null && settings != null)
                {
                    settings.XML = windowInfo.Item3;
                }

                task.Execute();
            }
        }

        /// <summary>Executes the secondary start pages that the settings show and no tab shows yet.</summary>
        public void LaunchSecondaryStartupTasks(Dictionary<int, Tuple<ITask, IContentWindow>> currentTabs)
        {
            var settings = ConfigurationService.DesktopSettings;
            foreach (var task in ConfigurationService.SecondaryStartupTasks.ToList())
            {
                // For example, a task with the ID ScpcTaskId runs only while ShowSCPC is true; a
                // new ConfigurationSettings has all three flags true.
                var shown = task.ID == MySageTaskId ? settings.ShowMySage
                    : task.ID == ScpcTaskId ? settings.ShowSCPC
                    : task.ID == SsoTaskId ? settings.ShowSSO
                    : true;
                // A null dictionary counts as no open tabs, and tabs with no task are ignored; a
                // tab whose task has the same ID prevents a second launch.
                if (shown && (currentTabs == null || !currentTabs.Values.Any(tab => tab.Item1 != null && tab.Item1.ID == task.ID)))
                {
                    task.Execute();
                }
            }
        }

        /// <summary>The drivers decide; when they agree the shell closes them.</summary>
        public bool AppShell_Closing()
        {
            // A refusal returns before IsClosing is set, so nothing changes; before
            // InitializeAsync there is no manager, so closing is accepted at once.
            if (_applicationManager != null && !_applicationManager.CanClose())
            {
                return false;
            }

            IsClosing = true;
            if (_applicationManager != null)
            {
                _applicationManager.Close();
            }

            return true;
        }

        /// <summary>Opens the help window at the desktop's topic.</summary>
        public void LaunchDesktopHelp()
        {
            StartHelpWindow(ID, DesktopHelpTopic);
        }

        /// <summary>Opens the help window with the results of the keyword in the help source.</summary>
        public void DoQuickSearch(string helpSource, string keyword)
        {
            StartHelpWindow(ID, helpSource, keyword);
        }

        public void EvaluateInScannerCacheContext(Action action)
        {
            action();
        }

        public void SetTaskFolderIsExpandedState(string strTaskFolderID, bool bIsExpanded)
        {
            lock (_taskFolderExpandedStates)
            {
                _taskFolderExpandedStates[strTaskFolderID] = bIsExpanded;
            }
        }

        public bool GetTaskFolderIsExpandedState(string strTaskFolderID)
        {
            lock (_taskFolderExpandedStates)
            {
                bool isExpanded;
                // TryGetValue fails for an unknown ID, and the && then gives false.
                return _taskFolderExpandedStates.TryGetValue(strTaskFolderID, out isExpanded) && isExpanded;
            }
        }

        public void Dispose()
        {
            _messageTargetDispatcher.Dispose();
            // The application manager disposes its main driver unchecked, so only once it has one.
            if (_applicationManager != null && _applicationManager.AppDrivers != null)
            {
                _applicationManager.Dispose();
            }
        }

        /// <summary>Starts the process; the arguments are already quoted.</summary>
        protected virtual void StartProcess(string fileName, string arguments)
        {
            // With UseShellExecute off, fileName must be the path of an executable; the Process
            // object is disposed at once, and the started window is not tracked. Overriding
            // replaces how the help window is started.
            Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }).Dispose();
        }

        private void StartHelpWindow(params string[] arguments)
        {
            var helpWindow = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpWindowFileName);
            // Each argument is wrapped in quotes, with inner quotes escaped and null turned into
            // empty; for example ID and "Welcome" become "<id>" "Welcome", and a keyword a"b
            // becomes "a\"b".
            StartProcess(helpWindow, string.Join(" ", arguments.Select(a => "\"" + (a ?? string.Empty).Replace("\"", "\\\"") + "\"")));
        }

        /// <summary>A failed stage gives false and the failure's message.</summary>
        private Tuple<bool, string> RunStage(Action stage)
        {
            try
            {
                stage();
                return new Tuple<bool, string>(true, string.Empty);
            }
            catch (Exception error)
            {
                // The full exception text is logged under the runtime type's name, while the
                // caller receives only Message.
                EventLogger.WriteMessage(GetType().Name, error.ToString(), MessageType.Error);
                return new Tuple<bool, string>(false, error.Message);
            }
        }

        private void OnRefreshWindowTitle(string message, object attachment)
        {
            // The delegate is copied before the null check, so an unsubscribe between the check
            // and the call cannot leave a null handler to invoke.
            var handler = BeforeWindowTitleUpdate;
            if (handler != null)
            {
                // Both the message and its attachment are ignored; listeners get empty event args
                // and read the title themselves, for example from DesktopTitle.
                handler(this, new TitleUpdateEventArgs());
            }
        }

        private void OnReloadCatalog(string message, object attachment)
        {
            var handler = OnResetApplicationsList;
            if (handler != null)
            {
                // Raised for both the load and the reload catalog messages; listeners cannot tell
                // which one it was.
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Shows start-up progress on the shell's status bar.</summary>
        public class StatusBarPresenter
        {
            private readonly IStatusBar _statusBar;

            public StatusBarPresenter(IStatusBar statusBar)
            {
                _statusBar = statusBar;
            }

            public void ShowStatus(string text)
            {
                // Each call replaces the previous text; nothing is appended.
                _statusBar.Text = text;
            }
        }
    }
}
