using System;
using System.Windows.Controls;
using System.Windows.Input;
using Sage.LANRENO.MvvmInfrastructure.Commands;
using Sage.LANRENO.Shell.ViewModels;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// The report panel: parameters with the ranges and run buttons, and the report viewer.
    /// </summary>
    public partial class HostReportChildUserControl : UserControl
    {
        // CommandManager holds its handlers weakly, so this one is kept here.
        private readonly EventHandler _requerySuggested;

        public HostReportChildUserControl(ICommand openRangesWindowCommand, ICommand refreshCommand)
        {
            InitializeComponent();
            ReportParametersUserControl1.ViewModel = new ReportParametersUserControlViewModel();
            RangesButton.Command = openRangesWindowCommand;
            RefreshButton.Command = refreshCommand;
            // RelayCommand does not follow CommandManager; a requery reaches the buttons through here.
            _requerySuggested = (sender, args) =>
            {
                (openRangesWindowCommand as RelayCommand)?.RaiseCanExecuteChanged();
                (refreshCommand as RelayCommand)?.RaiseCanExecuteChanged();
            };
            CommandManager.RequerySuggested += _requerySuggested;
        }
    }
}
