/*
 * Builds the desktop program's object graph in a Unity container on a temporary root, so tests
 * drive the real services, shell and view models while only the window, content pane and
 * favourites manager views are recording doubles. The constructor first puts the shipped
 * ApplicationSettings.tmbsx and an empty master.qxm where the services look for them, then
 * registers the services, then joins the main window view model to the content pane view model and
 * the shell. StartDesktop must come after construction: it replaces the product manifest
 * registration, writes the layout file and blocks until the main view model has initialized.
 * Dispose clears the active task list before the base class cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Sage.Configuration;
using Sage.Diagnostics;
using Sage.LANRENO.Desktop.Core.Interfaces;
using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;
using Sage.LANRENO.Desktop.Core.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Core.Services;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Repositories;
using Sage.LANRENO.Desktop.Infrastructure.Services;
using Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager;
using Sage.LANRENO.Desktop.Infrastructure.Services.TaskServices;
using Sage.LANRENO.Desktop.ViewModels.ViewModels;
using Sage.LANRENO.Desktop.ViewModels.ViewModelViews;
using Sage.LANRENO.SetupInfrastructure.Services;
using Sage.Messaging;
using Sage.UI.AppShell;
using Sage.UI.CommonDialogs;
using Unity;

namespace Sage.Tests
{
    /// <summary>
    /// The desktop's services, shell and view models joined in a Unity container as the desktop
    /// program does, on a temp root holding the shipped ApplicationSettings.tmbsx and master.qxm.
    /// Only the views are test doubles.
    /// </summary>
    public abstract class DesktopTestBase : TempRootTestBase
    {
        /// <summary>
        /// The container registers itself, so anything that resolves UnityContainer gets this same
        /// instance, and the shell is built on it.
        /// </summary>
        protected readonly UnityContainer Container = new UnityContainer();
        protected readonly RecordingServicesManager Shell;
        protected readonly MainWindowViewModel Main;
        protected readonly TestMainWindowView View = new TestMainWindowView();
        protected readonly TestContentView ContentView = new TestContentView();
        protected readonly ContentUserControlViewModel Content;

        protected DesktopTestBase()
        {
            // The file is read from beside the test binaries; File.Copy is called without
            // overwrite, so it throws if the file is missing or already present in the
            // configuration folder.
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SageData", "Shared", "Common Desktop", "Version 2.0", "ApplicationSettings.tmbsx");
            Directory.CreateDirectory(ConfigLocator.ConfigurationFolder);
            File.Copy(shipped, Path.Combine(ConfigLocator.ConfigurationFolder, "ApplicationSettings.tmbsx"));
            // The tspath URL is resolved through PathRegistrar, and master.qxm is written empty
            // there; its content is not set by this class.
            string global = PathRegistrar.ResolveUrl("tspath://Accounting.Global");
            Directory.CreateDirectory(global);
            File.WriteAllText(Path.Combine(global, "master.qxm"), string.Empty);

            // As the desktop's App registers them.
            Container.RegisterInstance(Container);
            // One recording shell is registered under three interfaces, and its GlobalDataStore is
            // registered as well, so every resolve of any of them gets this object.
            Shell = new RecordingServicesManager(Container);
            Container.RegisterInstance<IDesktopServicesManager>(Shell);
            Container.RegisterInstance<IAppShell>(Shell);
            Container.RegisterInstance<IActiveTaskRegistryProvider>(Shell);
            Container.RegisterInstance(Shell.GlobalDataStore);
            // RegisterType gives a new instance on each resolve, while RegisterSingleton shares
            // one instance per container, so configuration and task services keep their state
            // between resolves.
            Container.RegisterType<IConfigurationRepository, ConfigurationRepository>();
            Container.RegisterSingleton<IConfigurationService, ConfigurationService>();
            Container.RegisterType<IInstalledApplicationsService, InstalledApplicationsService>();
            Container.RegisterSingleton<ITaskService, TaskService>();
            Container.RegisterSingleton<IProductManifest, DesktopProductManifest>();
            Container.RegisterType<IConfigHubService, ConfigHubService>();
            Container.RegisterType<IMessagingHostService, MessagingHostService>();
            Container.RegisterType<IQxmService, QxmService>();
            Container.RegisterType<IDesktopInitializationService, DesktopInitializationService>();
            Container.RegisterType<ITaskInfoService, TaskInfoService>();
            Container.RegisterInstance<IMessageTargetDispatchers>(new MessageTargetDispatchers());
            Container.RegisterInstance<IEventLogger>(new EventLoggerService());

            // As the desktop's main window joins itself and its content pane.
            Main = new MainWindowViewModel(Container) { View = View };
            Content = new ContentUserControlViewModel(Main, ContentView);
            ContentView.ViewModel = Content;
            Main.ContentUserControlViewModel = Content;
            // Last step: the shell's content windows point at the same pane the main view model
            // uses.
            Shell.ContentWindows = Content;
        }

        /// <summary>
        /// Writes the layout as the user's default desktop and starts the desktop. Mono aborts (a
        /// runtime assertion, not an exception) when the accounting driver creates its COM version
        /// checker, so its product manifest fails to resolve and the application manager goes on
        /// without that driver, as it does whenever the driver cannot be built.
        /// </summary>
        protected bool StartDesktop(string layoutXml)
        {
            // This registration for IProductManifest replaces the singleton registered in the
            // constructor, so from here on every resolve of it throws NotSupportedException.
            Container.RegisterFactory<IProductManifest>(c => { throw new NotSupportedException("No accounting driver under Mono."); });
            // WriteAllText overwrites an existing Default.dskx, so the last layout passed in is
            // the one the desktop loads.
            string folder = Path.Combine(LibraryManager.UserConfigLocation, "Common Desktop", "Version 2.0");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Default.dskx"), layoutXml);
            // Result blocks until initialization ends; a failure inside InitializeAsync reaches
            // the caller wrapped in an AggregateException.
            return Main.InitializeAsync().Result;
        }

        /// <summary>A layout task element for a web page.</summary>
        protected static string WebTask(string id, string name, string url)
        {
            // The arguments go unescaped into single-quoted attributes, so they must not contain
            // an apostrophe, ampersand or less-than sign; WebTask("1", "News", "u") gives a Task
            // element whose TaskInfo has ID='1', ShortName and LongName 'News' and URL='u'.
            return "<Task ActivationType='DOT_NET' Assembly='Sage.UI' Type='Sage.UI.AppShell.WebLinkTask'><TaskInfo ID='" + id
                + "' ShortName='" + name + "' LongName='" + name + "' URL='" + url + "'/></Task>";
        }

        /// <summary>Runs action while another thread closes every form it opens (message boxes); returns their captions.</summary>
        protected static List<string> ClosingMessageBoxes(Action action)
        {
            // The list is filled by the closer thread, so each add is made under a lock on it.
            var captions = new List<string>();
            var done = false;
            // The thread is a background thread, so it does not keep the process alive if it is
            // still looping.
            var closer = new Thread(() =>
            {
                // The volatile read makes the loop see the flag set in the finally block on the
                // calling thread.
                while (!Volatile.Read(ref done))
                {
                    // ToArray takes a snapshot because closing forms changes OpenForms while it is
                    // being walked.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        lock (captions) { captions.Add(form.Text); }
                        // Close is posted to the form's own thread; a form still open at the next
                        // pass is recorded again, so one box can yield its caption more than once.
                        form.BeginInvoke(new Action(form.Close));
                    }
                    // Open forms are looked for every 200 milliseconds.
                    Thread.Sleep(200);
                }
            }) { IsBackground = true };
            closer.Start();
            // The flag is set even when the action throws, which stops the closer; the exception
            // then propagates and no captions are returned.
            try { action(); }
            finally { Volatile.Write(ref done, true); }
            return captions;
        }

        public override void Dispose()
        {
            // TaskReferenceFactory is used statically, so its active tasks outlive this instance
            // unless they are cleared here.
            TaskReferenceFactory.ClearActiveTasks();
            base.Dispose();
        }
    }

    /// <summary>The desktop's shell with the help window's start recorded instead of run.</summary>
    public sealed class RecordingServicesManager : DesktopServicesManager
    {
        /// <summary>
        /// Each entry is the file name without its folder, a space, and the arguments: dir/help.exe
        /// with arguments topic gives "help.exe topic".
        /// </summary>
        public readonly List<string> Started = new List<string>();

        public RecordingServicesManager(UnityContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// The base method is not called, so no process is started.
        /// </summary>
        protected override void StartProcess(string fileName, string arguments)
        {
            Started.Add(Path.GetFileName(fileName) + " " + arguments);
        }
    }

    /// <summary>The main window as its view model sees it: records what it is asked to show.</summary>
    public sealed class TestMainWindowView : IMainWindowViewModelView
    {
        /// <summary>
        /// ShowError messages and the full text of handled exceptions land in Errors; titles are
        /// dropped in both lists.
        /// </summary>
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Messages = new List<string>();
        public string ConfigName;
        public string ExtensionConfigPath;
        public FavoritesManagerViewModel FavoritesManager;
        public string ConfigFile;

        public void ShowMessage(string message) { Messages.Add(message); }
        public void ShowMessage(string message, string title) { Messages.Add(message); }
        public void ShowError(string message) { Errors.Add(message); }
        public void ShowError(string message, string title) { Errors.Add(message); }
        /// <summary>
        /// Prompts answer false and the save question answers No, so the view model always takes
        /// the declining branch.
        /// </summary>
        public bool ShowPromptMessage(string message) { return false; }
        public bool ShowPromptMessage(string message, string title) { return false; }
        public void HandleException(Exception exception) { Errors.Add(exception.ToString()); }
        public void LogExceptionAndStackTrace(Exception exception) { }
        public void ShowHelp(string helpTopic) { }
        /// <summary>
        /// Returns whatever the test put in ConfigFile, null by default.
        /// </summary>
        public string GetConfigFilename(string desktopConfigsFolder) { return ConfigFile; }
        public PromptResult AskToSaveConfiguration() { return PromptResult.No; }
        public bool AskToUpgradeFile() { return false; }
        public bool AskToOverwriteFile() { return false; }
        public string GetFileNameForSave(string filename) { return null; }
        /// <summary>
        /// The file name comes back unchanged and nothing is upgraded.
        /// </summary>
        public string UpgradeFile(IConfigurationService configurationService, string fileName) { return fileName; }
        public bool ShowNewConfigurationForm(IDesktopServicesManager desktopServicesManager, IConfigurationService configurationService) { return false; }
        public bool ShowDesktopSettingsForm(IDesktopServicesManager desktopServicesManager, IConfigurationService configurationService) { return false; }
        /// <summary>
        /// The view model is kept for the test instead of a window being shown.
        /// </summary>
        public void LaunchFavoritesManager(FavoritesManagerViewModel viewModel) { FavoritesManager = viewModel; }
        public void ShowAboutDialog(IDesktopServicesManager desktopServicesManager, IGetAboutBoxData aboutData) { }

        public void InitConfigValues(string baseApplicationConfig, string baseExtensionConfig)
        {
            ConfigName = baseApplicationConfig;
            ExtensionConfigPath = baseExtensionConfig;
        }
    }

    /// <summary>The content pane as its view model sees it: a tab per inserted window, as the pane builds them.</summary>
    public sealed class TestContentView : IContentUserControl
    {
        /// <summary>
        /// It must be set before InsertTab is called.
        /// </summary>
        public ContentUserControlViewModel ViewModel;
        public readonly List<int> Shown = new List<int>();

        public void InsertTab(int index, ITask task, IContentWindow window)
        {
            // The tab header is the task's short name.
            ViewModel.Tabs.Insert(index, new TaskTabViewModel { Task = task, Window = window, HeaderText = task.ShortName });
        }

        /// <summary>
        /// Indexes are kept in call order.
        /// </summary>
        public void ShowWindowAt(int index) { Shown.Add(index); }
        public void EnsureTabSelected(object tabViewModel) { }
    }

    /// <summary>The favourites manager window as its view model sees it: gives the set answers.</summary>
    public sealed class TestFavoritesManagerView : IFavoritesManagerViewModelView
    {
        /// <summary>
        /// Every naming and group-choosing prompt returns Answer, and ConfirmMessage returns
        /// Confirm.
        /// </summary>
        public string Answer;
        public bool Confirm;
        public AddedTask AddedTask;

        public void SendMessage(string message) { }
        public void SendError(string errorMessage) { }
        public string AddGroup(string defaultValue, int maxlength, Func<string, Tuple<bool, string, string>> validator) { return Answer; }
        public string CopyGroup(string defaultValue, int maxlength, Func<string, Tuple<bool, string, string>> validator) { return Answer; }
        public string RenameGroup(string currentValue, int maxlength, Func<string, Tuple<bool, string, string>> validator) { return Answer; }
        public string RenameTask(string currentValue, int maxlength) { return Answer; }
        public bool ConfirmMessage(string message, string title) { return Confirm; }
        public string MoveToGroup(IList<string> groups, string current) { return Answer; }
        public string CopyToGroup(IList<string> groups, string current) { return Answer; }

        public Tuple<bool, AddedTask> AddTask(string groupName, Func<string, Tuple<bool, string, string>> webValidator, int maxUrlLength, int maxDescriptionLength)
        {
            // Success is reported exactly when AddedTask is set; with it null the result is
            // (false, null).
            return Tuple.Create(AddedTask != null, AddedTask);
        }
    }
}
