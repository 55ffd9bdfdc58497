using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sage.LANRENO.Desktop.ViewModels.ViewModels;
using Sage.LANRENO.Desktop.ViewModels.ViewModelViews;

namespace Sage.LANRENO.Desktop.Windows
{
    /// <summary>
    /// The favourites pane: groups of favourite tasks (double-click runs one) and the button that
    /// opens the favourites manager. Its DataContext is a FavoritesUserControlViewModel.
    /// </summary>
    public partial class FavoritesUserControl : UserControl, IFavoritesUserControliewModelView
    {
        public FavoritesUserControl()
        {
            InitializeComponent();
        }

        /// <summary>Opens the manager through the main window, as its own Manage Favorites does.</summary>
        public void LaunchFavoritesManager(FavoritesManagerViewModel favoritesManagerViewModel)
        {
            var mainWindow = Window.GetWindow(this) as IMainWindowViewModelView;
            if (mainWindow != null)
            {
                mainWindow.LaunchFavoritesManager(favoritesManagerViewModel);
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as FavoritesUserControlViewModel;
            if (viewModel != null)
            {
                viewModel.View = this;
                viewModel.ManageFavoritesCommand.RaiseCanExecuteChanged();
            }
        }

        private void OnFavoriteDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ((FrameworkElement)sender).DataContext as FavoritesItemViewModel;
            if (item != null)
            {
                item.Execute();
                e.Handled = true;
            }
        }
    }
}
