/*
 * Chooses a container style for favorites-manager nodes by the IsFolder flag of
 * FavoritesManagerNodeViewModel rather than by type.
 */
using System.Windows;
using System.Windows.Controls;

using Sage.LANRENO.Desktop.ViewModels.ViewModels;

namespace Sage.LANRENO.Desktop.Windows.Selectors
{
    public class FavoritesManagerContainerStyleSelector : StyleSelector
    {
        public Style FavoritesGroupStyle { get; set; }
        public Style FavoritesItemStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var favoritesItem = item as FavoritesManagerNodeViewModel;

            // Null and anything that is not a FavoritesManagerNodeViewModel get the group style,
            // the same as a folder.
            if (favoritesItem == null || favoritesItem.IsFolder)
            {
                return FavoritesGroupStyle;
            }

            return FavoritesItemStyle;
        }
    }
}
