using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sage.Configuration;
using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;
using Sage.LANRENO.Desktop.Core.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Core.Services;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Repositories;
using Sage.LANRENO.Desktop.Infrastructure.Services;
using Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager;
using Sage.LANRENO.Desktop.Infrastructure.Services.TaskServices;
using Sage.LANRENO.SetupInfrastructure.Services;
using Sage.Messaging;
using Sage.Reflection;
using Sage.UI.AppShell;
using Sage.UI.CommonDialogs;
using Unity;

namespace Sage.Tests
{
    /// <summary>
    /// The desktop's services registered in a Unity container as the program joins them, around a
    /// plain test shell, on a temp root holding the shipped ApplicationSettings.tmbsx.
    /// </summary>
    public abstract class InfrastructureTestBase : IDisposable
    {
        private readonly string _savedRoot = Environment.GetEnvironmentVariable("SAGE_DESKTOP_ROOT");
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "InfrastructureTests-" + Guid.NewGuid().ToString("N"));
        protected readonly UnityContainer Container = new UnityContainer();
        protected readonly TestShell Shell = new TestShell();
        protected readonly ApplicationManager AppManager;

        protected InfrastructureTestBase()
        {
            Environment.SetEnvironmentVariable("SAGE_DESKTOP_ROOT", Root);
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SageData", "Shared", "Common Desktop", "Version 2.0", "ApplicationSettings.tmbsx");
            Directory.CreateDirectory(ConfigLocator.ConfigurationFolder);
            File.Copy(shipped, Path.Combine(ConfigLocator.ConfigurationFolder, "ApplicationSettings.tmbsx"));

            Container.RegisterInstance(Container);
            Container.RegisterInstance<IDesktopServicesManager>(Shell);
            Shell.ConfigurationService = new ConfigurationService(new ConfigurationRepository(), Shell);
            Container.RegisterInstance(Shell.ConfigurationService);
            Container.RegisterType<IInstalledApplicationsService, InstalledApplicationsService>();
            Container.RegisterType<IConfigHubService, ConfigHubService>();
            Container.RegisterType<IMessagingHostService, MessagingHostService>();
            Container.RegisterType<IQxmService, QxmService>();
            Container.RegisterType<IDesktopInitializationService, DesktopInitializationService>();
            Container.RegisterType<ITaskService, TaskService>();
            AppManager = new ApplicationManager(Container);
            Shell.ApplicationInfo = AppManager;
        }

        public void Dispose()
        {
            TaskReferenceFactory.ClearActiveTasks();
            Environment.SetEnvironmentVariable("SAGE_DESKTOP_ROOT", _savedRoot);
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        /// <summary>Runs action while another thread closes every form it opens (message boxes); returns their captions.</summary>
        protected static List<string> ClosingMessageBoxes(Action action)
        {
            var captions = new List<string>();
            var done = false;
            var closer = new Thread(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        lock (captions) { captions.Add(form.Text); }
                        form.BeginInvoke(new Action(form.Close));
                    }
                    Thread.Sleep(200);
                }
            }) { IsBackground = true };
            closer.Start();
            try { action(); }
            finally { Volatile.Write(ref done, true); }
            return captions;
        }
    }

    /// <summary>The shell as the services see it; the members these tests do not reach throw.</summary>
    public sealed class TestShell : IDesktopServicesManager
    {
        public string ID { get { return "TestShell"; } }
        public IMessageBoard LocalMessageBoard { get; } = new MessageBoard();
        public IMessageBoard BroadcastMessageBoard { get; } = new MessageBoard();
        public IGlobalDataStore GlobalDataStore { get; } = new GlobalDataStore();
        public IActiveTaskRegistry ActiveTaskRegistry { get; } = new ActiveTaskRegistry();
        public INamedProperty ApplicationInfo { get; set; }
        public IStatusBar StatusBar { get; } = new MockStatusBar();
        public IImageManager ImageManager { get; } = new ImageManager();
        public IContentWindows ContentWindows { get; } = new TestContentWindows();
        public IEnumerable<string> CommandLine { get; } = new string[0];
        public bool IsClosing { get { return false; } }
        public int WindowHandle { get; set; }
        public string DefaultWebPage { get; set; }
        public IConfigurationService ConfigurationService { get; set; }
        public bool IsTaskFolderExpansionTrackingEnabled { get; set; }
        public event EventHandler<TitleUpdateEventArgs> BeforeWindowTitleUpdate;
        public event ResetApplicationsListEventHandler OnResetApplicationsList;

        public bool DesktopSettingsAllowed { get { throw new NotSupportedException(); } }
        public bool SecurityAdminAllowed { get { throw new NotSupportedException(); } }
        public bool SystemAdministratorAllowed { get { throw new NotSupportedException(); } }
        public bool LicenseAdminAllowed { get { throw new NotSupportedException(); } }
        public bool NewConfigAllowed { get { throw new NotSupportedException(); } }
        public bool OpenConfigAllowed { get { throw new NotSupportedException(); } }
        public bool SaveConfigAllowed { get { throw new NotSupportedException(); } }
        public bool SaveConfigAsAllowed { get { throw new NotSupportedException(); } }
        public bool ManageFavoritesAllowed { get { throw new NotSupportedException(); } }
        public bool NewCompanyFolderAllowed { get { throw new NotSupportedException(); } }
        public bool OpenCompanyFolderAllowed { get { throw new NotSupportedException(); } }
        public bool UserPrefersDisabled { get { throw new NotSupportedException(); } }
        public string DesktopTitle { get { throw new NotSupportedException(); } }
        public SortedList ApplicationHelpMap { get { throw new NotSupportedException(); } }
        public IGetAboutBoxData GetAboutDialogData { get { throw new NotSupportedException(); } }
        public IThemeManager ThemeManager { get { throw new NotSupportedException(); } }
        public Task<Tuple<bool, string>> InitializeAsync() { throw new NotSupportedException(); }
        public Task<Tuple<bool, string>> ActivateAsync() { throw new NotSupportedException(); }
        public Tuple<bool, string> LoadAdditionalDrivers() { throw new NotSupportedException(); }
        public Tuple<bool, string> FinishActivation() { throw new NotSupportedException(); }
        public void ExecuteAdministerSecurityTask() { throw new NotSupportedException(); }
        public void LaunchSystemAdministrator() { throw new NotSupportedException(); }
        public void LaunchLicenseAdmin() { throw new NotSupportedException(); }
        public bool NewDataFolderHandler() { throw new NotSupportedException(); }
        public bool OpenDataFolderHandler() { throw new NotSupportedException(); }
        public void LaunchInitialStartupTasks(Collection<Tuple<string, string, string>> info) { throw new NotSupportedException(); }
        public void LaunchSecondaryStartupTasks(Dictionary<int, Tuple<ITask, IContentWindow>> tabs) { throw new NotSupportedException(); }
        public bool AppShell_Closing() { throw new NotSupportedException(); }
        public void LaunchDesktopHelp() { throw new NotSupportedException(); }
        public void DoQuickSearch(string helpSource, string keyword) { throw new NotSupportedException(); }
        public void EvaluateInScannerCacheContext(Action action) { throw new NotSupportedException(); }
        public void SetTaskFolderIsExpandedState(string id, bool expanded) { throw new NotSupportedException(); }
        public bool GetTaskFolderIsExpandedState(string id) { throw new NotSupportedException(); }
    }

    /// <summary>The shell's content windows as a plain list.</summary>
    public sealed class TestContentWindows : IContentWindows
    {
        public readonly List<IContentWindow> Windows = new List<IContentWindow>();
        public int Count { get { return Windows.Count; } }
        public bool Contains(string id) { return Windows.Any(w => w.ID == id); }
        public IContentWindow ItemAt(int index) { return Windows[index]; }
        public void AddWindow(ITask task, IContentWindow window) { Windows.Add(window); }
        public void AddWindow(ITask task, IContentWindow window, int index) { Windows.Insert(index, window); }
        public void ShowWindow(string id) { }
        public void ShowWindowAt(int index) { }
        public void RemoveAt(int index) { Windows.RemoveAt(index); }
    }
}
