/*
 * Lets the favorites control's view open the favorites manager for a view model.
 */
using Sage.LANRENO.Desktop.ViewModels.ViewModels;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModelViews
{
    public interface IFavoritesUserControliewModelView
    {
        void LaunchFavoritesManager(FavoritesManagerViewModel favoritesManagerViewModel);
    }
}
