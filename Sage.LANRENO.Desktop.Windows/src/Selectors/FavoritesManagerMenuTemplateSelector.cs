/*
 * Chooses the template for favorites-manager menu entries: entries flagged IsSeparator get
 * SeparatorTemplate, and everything else goes through the base ItemContainerTemplateSelector
 * lookup.
 */
using System.Windows;
using System.Windows.Controls;

using Sage.LANRENO.Desktop.ViewModels.ViewModels;

namespace Sage.LANRENO.Desktop.Windows.Selectors
{
    public sealed class FavoritesManagerMenuTemplateSelector : ItemContainerTemplateSelector
    {
        public DataTemplate SeparatorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, ItemsControl parentItemsControl)
        {
            var favoritesMenuItem = item as FavoritesManagerMenuViewModel;

            if (favoritesMenuItem != null)
            {
                // If SeparatorTemplate was never set, a separator entry is passed to the base
                // selector like a normal entry instead of getting no template.
                if (favoritesMenuItem.IsSeparator && SeparatorTemplate != null)
                {
                    return SeparatorTemplate;
                }
            }

            // Non-separator entries and other item types also end up here.
            return base.SelectTemplate(item, parentItemsControl);
        }
    }
}
