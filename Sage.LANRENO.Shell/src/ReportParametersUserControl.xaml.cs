/*
 * Code-behind for a WPF control whose ViewModel property is a typed view onto DataContext.
 */
using System.Windows.Controls;
using Sage.LANRENO.Shell.ViewModels;

namespace Sage.LANRENO.Shell
{
    internal partial class ReportParametersUserControl : UserControl
    {
        public ReportParametersUserControl()
        {
            InitializeComponent();
        }

        public ReportParametersUserControlViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }

            get
            {
                // Yields null, not an exception, when DataContext is empty or holds some other
                // type.
                return this.DataContext as ReportParametersUserControlViewModel;
            }
        }
    }
}
