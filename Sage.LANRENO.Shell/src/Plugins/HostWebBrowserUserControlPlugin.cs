using System.Windows;
using Sage.LANRENO.Shell.ViewModels;
using Sage.LANRENO.ShellInterfaces;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Shell.Plugins
{
    /// <summary>
    /// The web browser tab, built in the plug-in host from the initial and home URLs.
    /// </summary>
    public class HostWebBrowserUserControlPlugin : ILocalPlugin
    {
        public FrameworkElement CreateWindow(string[] arguments)
        {
            var viewModel = new HostWebBrowserUserControlViewModel();
            var control = new HostWebBrowserUserControl(viewModel);
            Settings = new DispatcherSettings(viewModel, control.Dispatcher);
            viewModel.LoadCommand.Execute(arguments);
            return control;
        }

        public ISettings Settings { get; set; }
    }
}
