using System.Collections.Generic;

namespace Sage.LANRENO.Desktop.Core.Entities
{
    /// <summary>
    /// A named group of favourites, in the order they were added.
    /// </summary>
    public class FavoritesGroup
    {
        private readonly List<FavoritesItem> _items = new List<FavoritesItem>();

        public string Name { get; set; }

        public IEnumerable<FavoritesItem> Items
        {
            get { return _items; }
        }

        public void Add(FavoritesItem item)
        {
            _items.Add(item);
        }
    }
}
