using System.Windows;
using Sage.Diagnostics;
using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;
using Sage.LANRENO.Desktop.Core.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Core.Services;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Repositories;
using Sage.LANRENO.Desktop.Infrastructure.Services;
using Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager;
using Sage.LANRENO.Desktop.Infrastructure.Services.TaskServices;
using Sage.LANRENO.Desktop.ViewModels.ViewModels;
using Sage.LANRENO.SetupInfrastructure.Services;
using Sage.LANRENO.Shell;
using Sage.LANRENO.Shell.Interfaces;
using Sage.LANRENO.Shell.Interfaces.Services;
using Sage.LANRENO.Shell.Services;
using Sage.Messaging;
using Sage.UI.AppShell;
using Unity;

namespace Sage.LANRENO.Desktop
{
    /// <summary>
    /// The desktop program: builds the Unity container with the desktop's services, shows the main
    /// window as the view of the main view model and starts the view model.
    /// </summary>
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Plug-in hosts left by a desktop that is no longer running are ended.
            TaskService.KillOrphanedChildProcesses();

            // The services take the concrete container, so it is registered as itself.
            var container = new UnityContainer();
            container.RegisterInstance(container);
            container.RegisterInstance<IEventLogger>(new EventLoggerService());
            container.RegisterInstance<IMessageTargetDispatchers>(new MessageTargetDispatchers());
            container.RegisterType<IConfigHubService, ConfigHubService>();
            container.RegisterType<IMessagingHostService, MessagingHostService>();
            container.RegisterType<IInstalledApplicationsService, InstalledApplicationsService>();
            container.RegisterType<IQxmService, QxmService>();
            container.RegisterSingleton<IProductManifest, DesktopProductManifest>();
            container.RegisterType<IConfigurationRepository, ConfigurationRepository>();
            container.RegisterSingleton<IConfigurationService, ConfigurationService>();
            container.RegisterSingleton<ITaskService, TaskService>();
            container.RegisterType<IDesktopInitializationService, DesktopInitializationService>();
            container.RegisterType<ITaskInfoService, TaskInfoService>();
            // The report tabs' view models resolve these; web and report tabs run in the plug-in host.
            container.RegisterType<ICrystalReportService, CrystalReportService>();
            container.RegisterType<IPluginHostProxy, PluginHostProxy>();

            // The services manager is the shell: its task registry and data store serve the view models.
            var servicesManager = new DesktopServicesManager(container);
            container.RegisterInstance<IDesktopServicesManager>(servicesManager);
            container.RegisterInstance<IAppShell>(servicesManager);
            container.RegisterInstance<IActiveTaskRegistryProvider>(servicesManager);
            container.RegisterInstance(servicesManager.GlobalDataStore);

            var mainViewModel = new MainWindowViewModel(container);
            var mainWindow = new Windows.MainWindow(mainViewModel);
            mainViewModel.View = mainWindow;
            var contentViewModel = new ContentUserControlViewModel(mainViewModel, mainWindow.ContentUserControl);
            mainWindow.ContentUserControl.ViewModel = contentViewModel;
            mainViewModel.ContentUserControlViewModel = contentViewModel;
            // Tasks open their windows as tabs through the shell.
            servicesManager.ContentWindows = contentViewModel;
            MainWindow = mainWindow;
            // An error no caller handles, such as a report tab refused for want of an open company,
            // is logged and shown, and the desktop goes on.
            DispatcherUnhandledException += (sender, args) =>
            {
                mainWindow.HandleException(args.Exception);
                args.Handled = true;
            };
            mainWindow.Show();

            await mainViewModel.InitializeAsync();
        }
    }
}
