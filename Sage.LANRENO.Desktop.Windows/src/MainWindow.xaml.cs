using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using Sage.Diagnostics;
using Sage.LANRENO.AccountingUI;
using Sage.LANRENO.AccountingUI.CustomControls;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.ViewModels.ViewModels;
using Sage.LANRENO.Desktop.ViewModels.ViewModelViews;
using Sage.UI.CommonDialogs;

namespace Sage.LANRENO.Desktop.Windows
{
    /// <summary>
    /// The desktop's main window: menus, the task tree or favourites pane, and the task tabs. It is
    /// the view of its MainWindowViewModel (DataContext) and answers the view model's dialogs.
    /// </summary>
    public partial class MainWindow : Window, IMainWindowViewModelView
    {
        private const string HelpFile = "SageDesktop.chm";
        private const string DesktopConfigExtension = ".dskx";

        public MainWindow(MainWindowViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            DataContext = ViewModel = viewModel;
            InitializeComponent();
            viewModel.IsApplicationsRadioButtonChecked = true;
            viewModel.InitializationComplete += OnInitializationComplete;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public MainWindowViewModel ViewModel { get; private set; }

        #region IMainWindowViewModelView

        public void ShowMessage(string message)
        {
            ShowMessage(message, Title);
        }

        public void ShowMessage(string message, string title)
        {
            MessageBox.Show(this, message, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowError(string message)
        {
            ShowError(message, Title);
        }

        public void ShowError(string message, string title)
        {
            MessageBox.Show(this, message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public bool ShowPromptMessage(string message)
        {
            return ShowPromptMessage(message, Title);
        }

        public bool ShowPromptMessage(string message, string title)
        {
            return MessageBox.Show(this, message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public void HandleException(Exception exception)
        {
            LogExceptionAndStackTrace(exception);
            ShowError(exception.Message);
        }

        public void LogExceptionAndStackTrace(Exception exception)
        {
            ViewModel.Logger?.WriteMessage(Title, exception.ToString(), MessageType.Error);
        }

        public void ShowHelp(string helpTopic)
        {
            new WindowsHelp().ShowHelp(HelpFile, helpTopic);
        }

        /// <returns>the chosen file, or null when the choice is cancelled</returns>
        public string GetConfigFilename(string desktopConfigsFolder)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = desktopConfigsFolder,
                Filter = Properties.Resources.DesktopConfigurationOpenFilter
            };
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        public PromptResult AskToSaveConfiguration()
        {
            switch (MessageBox.Show(this, Properties.Resources.SaveConfigurationPrompt, Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    return PromptResult.Yes;
                case MessageBoxResult.No:
                    return PromptResult.No;
                default:
                    return PromptResult.Cancel;
            }
        }

        public bool AskToUpgradeFile()
        {
            return ShowPromptMessage(Properties.Resources.UpgradeConfigurationPrompt);
        }

        public bool AskToOverwriteFile()
        {
            return ShowPromptMessage(Properties.Resources.OverwriteConfigurationPrompt);
        }

        /// <returns>the chosen file, or an empty string when the choice is cancelled</returns>
        public string GetFileNameForSave(string filename)
        {
            var dialog = new SaveFileDialog
            {
                InitialDirectory = Path.GetDirectoryName(filename),
                FileName = Path.GetFileName(filename),
                Filter = Properties.Resources.DesktopConfigurationSaveFilter
            };
            return dialog.ShowDialog(this) == true ? dialog.FileName : string.Empty;
        }

        /// <summary>
        /// The file a loaded configuration is saved to: the file itself, or for a file of the old
        /// format the upgraded file the user agrees to. Empty when nothing is to be loaded.
        /// </summary>
        public string UpgradeFile(IConfigurationService configurationService, string fileName)
        {
            if (string.IsNullOrEmpty(fileName) ||
                !string.Equals(Path.GetExtension(fileName), configurationService.OldDesktopConfigExtension, StringComparison.OrdinalIgnoreCase))
            {
                return fileName;
            }
            if (!AskToUpgradeFile())
            {
                return string.Empty;
            }
            string upgradedFile = Path.ChangeExtension(fileName, DesktopConfigExtension);
            return File.Exists(upgradedFile) && !AskToOverwriteFile() ? GetFileNameForSave(upgradedFile) : upgradedFile;
        }

        /// <summary>
        /// Saves the current desktop under a new name, which becomes the current configuration.
        /// </summary>
        public bool ShowNewConfigurationForm(IDesktopServicesManager desktopServicesManager, IConfigurationService configurationService)
        {
            var dialog = new SaveFileDialog
            {
                Title = Properties.Resources.NewConfigurationTitle,
                InitialDirectory = configurationService.DesktopConfigsDirectory,
                Filter = Properties.Resources.DesktopConfigurationSaveFilter
            };
            if (dialog.ShowDialog(this) != true)
            {
                return false;
            }
            configurationService.SaveDesktop(dialog.FileName);
            return true;
        }

        /// <summary>
        /// Edits the default web page; true when it changed.
        /// </summary>
        public bool ShowDesktopSettingsForm(IDesktopServicesManager desktopServicesManager, IConfigurationService configurationService)
        {
            var inputBox = new InputBox(Properties.Resources.DesktopSettingsTitle, configurationService.DefaultWebPage, 0)
            {
                Owner = this,
                Label = Properties.Resources.DefaultWebPageLabel
            };
            if (inputBox.ShowDialog() != true || inputBox.Value == (configurationService.DefaultWebPage ?? string.Empty))
            {
                return false;
            }
            configurationService.DefaultWebPage = inputBox.Value;
            // Open web tabs take the new default page as their home page.
            ContentUserControl.SetWebPageHomeURL(inputBox.Value);
            return true;
        }

        public void LaunchFavoritesManager(FavoritesManagerViewModel viewModel)
        {
            var manager = new FavoritesManager(viewModel) { Owner = this };
            viewModel.View = manager;
            manager.ShowDialog();
            // The manager keeps its maximized state in the user settings as it closes.
            Properties.Settings.Default.Save();
        }

        public void ShowAboutDialog(IDesktopServicesManager desktopServicesManager, IGetAboutBoxData aboutData)
        {
            // The drivers' data names the product, its version and the data folder; without it the
            // window title and the program's version stand in.
            var data = aboutData as TSApplicationData;
            string text = data == null
                ? string.Format(Properties.Resources.AboutText, Title, Assembly.GetExecutingAssembly().GetName().Version, string.Empty)
                : string.Format(Properties.Resources.AboutText, data.ProductName, data.ProductVersion, data.CurrentDataFolder);
            MessageBox.Show(this, text, Properties.Resources.AboutTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>The window reads neither configuration name, so nothing is kept.</summary>
        public void InitConfigValues(string baseApplicationConfig, string baseExtensionConfig)
        {
        }

        #endregion

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            ViewModel.WindowHandle = new WindowInteropHelper(this).Handle.ToInt32();
        }

        /// <summary>
        /// Once started, loads the applications' task tree.
        /// </summary>
        private async void OnInitializationComplete(object sender, EventArgs e)
        {
            await ViewModel.LoadApplicationsAsync();
        }

        /// <summary>
        /// Each new list of applications (at start and when the catalogue reloads, as after a
        /// company change) gets each application's tasks and the folders left expanded.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Applications")
            {
                return;
            }
            try
            {
                foreach (TaskFolderInfoViewModel application in ViewModel.Applications)
                {
                    application.LoadChildren();
                    ViewModel.RestoreExpandedTaskTreeFolderChildren(application);
                }
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
        }

        /// <summary>
        /// Loads the children of the shown folders, so those with children can be expanded. A folder
        /// emptied when one of its tasks changed state loads again when it is expanded or chosen.
        /// </summary>
        private void OnTaskFolderExpanded(object sender, RoutedEventArgs e)
        {
            var folder = ((FrameworkElement)e.OriginalSource).DataContext as TaskFolderInfoViewModel;
            if (folder != null)
            {
                folder.LoadChildren();
                foreach (TaskFolderInfoViewModel child in folder.Children.OfType<TaskFolderInfoViewModel>())
                {
                    child.LoadChildren();
                }
            }
        }

        private void OnTaskDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var task = ((FrameworkElement)sender).DataContext as TaskInfoViewModel;
            if (task != null)
            {
                task.Execute();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The view model tells no change of its menu flags and command states (they follow the
        /// drivers' permissions and the running tasks), so an opening menu binds to it anew.
        /// </summary>
        private void OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)e.OriginalSource;
            menuItem.DataContext = null;
            menuItem.ClearValue(DataContextProperty);
        }

        private void OnSearchClick(object sender, RoutedEventArgs e)
        {
            ViewModel.DoQuickSearch(SearchTextBox.Text);
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !ViewModel.CanClose();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            ContentUserControl.ReleaseResources();
            ViewModel.Dispose();
        }
    }
}
