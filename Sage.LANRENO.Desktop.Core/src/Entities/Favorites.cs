using System.Collections.ObjectModel;

namespace Sage.LANRENO.Desktop.Core.Entities
{
    /// <summary>
    /// The favourites of a desktop configuration: groups in the order they were added.
    /// </summary>
    public class Favorites
    {
        private readonly Collection<FavoritesGroup> _favoritesGroups = new Collection<FavoritesGroup>();

        public Collection<FavoritesGroup> FavoritesGroups
        {
            get { return _favoritesGroups; }
        }

        public void AddGroup(FavoritesGroup group)
        {
            _favoritesGroups.Add(group);
        }
    }
}
