using System.Windows.Controls;
using Sage.LANRENO.Shell.ViewModels;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// The web browser plug-in's window; its view model puts the browser in as Content.
    /// </summary>
    internal class HostWebBrowserUserControl : UserControl
    {
        public HostWebBrowserUserControl(HostWebBrowserUserControlViewModel viewModel)
        {
            DataContext = viewModel;
            viewModel.View = this;
        }
    }
}
