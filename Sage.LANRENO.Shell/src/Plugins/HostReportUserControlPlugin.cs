/*
 * Builds the report tab inside the plug-in host. A fresh Unity container that maps
 * ICrystalReportService to CrystalReportService feeds the view model, and the control wraps that
 * view model. Settings becomes a DispatcherSettings over the view model, bound to the control's
 * Dispatcher. The arguments then go to LoadCommand before the control is returned.
 */
using System.Windows;
using Sage.LANRENO.Shell.Interfaces.Services;
using Sage.LANRENO.Shell.Services;
using Sage.LANRENO.ShellInterfaces;
using Sage.UI.AppShell;
using Unity;

namespace Sage.LANRENO.Shell.Plugins
{
    /// <summary>
    /// The report tab, built in the plug-in host from the nine arguments of
    /// <see cref="ReportUserControlViewModel"/>.
    /// </summary>
    public class HostReportUserControlPlugin : ILocalPlugin
    {
        public FrameworkElement CreateWindow(string[] arguments)
        {
            var container = new UnityContainer();
            container.RegisterType<ICrystalReportService, CrystalReportService>();
            var viewModel = new HostReportUserControlViewModel(container);
            var control = new HostReportUserControl(viewModel);
            Settings = new DispatcherSettings(viewModel, control.Dispatcher);
            viewModel.LoadCommand.Execute(arguments);
            return control;
        }

        public ISettings Settings { get; set; }
    }
}
