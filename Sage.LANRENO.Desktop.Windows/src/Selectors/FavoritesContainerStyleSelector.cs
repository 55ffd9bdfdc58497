/*
 * Chooses a container style for favorites entries by view-model type: FavoritesGroupViewModel gets
 * FavoritesGroupStyle and FavoritesItemViewModel gets FavoritesItemStyle, with both styles
 * assigned from outside.
 */
using System.Windows;
using System.Windows.Controls;

using Sage.LANRENO.Desktop.ViewModels.ViewModels;

namespace Sage.LANRENO.Desktop.Windows.Selectors
{
    public class FavoritesContainerStyleSelector : StyleSelector
    {
        public Style FavoritesGroupStyle { get; set; }
        public Style FavoritesItemStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is FavoritesGroupViewModel)
            {
                return FavoritesGroupStyle;
            }
            else if (item is FavoritesItemViewModel)
            {
                return FavoritesItemStyle;
            }

            // Any other item type, or null, returns null, which leaves the container with its
            // default style.
            return null;
        }
    }
}
