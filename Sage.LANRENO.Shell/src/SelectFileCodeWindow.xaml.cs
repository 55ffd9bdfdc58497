using System.Windows;
using System.Windows.Controls;
using Sage.LANRENO.Shell.ViewModels;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// Dialog in which the user picks one data file code.
    /// </summary>
    public partial class SelectFileCodeWindow : Window, ISelectFileCodeWindowViewModelView
    {
        public SelectFileCodeWindow(SelectFileCodeWindowViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            viewModel.View = this;
            DataContext = viewModel;
        }

        public SelectFileCodeWindowViewModel ViewModel { get; private set; }

        public bool DialogResultValue { get; set; }

        public void ShowHelp(string helpFile, string helpTopic)
        {
            System.Windows.Forms.Help.ShowHelp(null, helpFile, System.Windows.Forms.HelpNavigator.Topic, helpTopic);
        }

        public void CloseView()
        {
            Close();
        }

        private void TableFilenamesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection sets SelectedTableFilename without a change notice; OK is asked again here.
            ViewModel.OKCommand.RaiseCanExecuteChanged();
        }
    }
}
