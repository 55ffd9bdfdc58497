using System.Collections.ObjectModel;
using System.Linq;
using Sage.LANRENO.MvvmInfrastructure.ViewModels;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
    /// <summary>
    /// A named group of favorites that can be collapsed. It starts with no items, an empty name,
    /// and collapsed.
    /// </summary>
    public class FavoritesGroupViewModel : ViewModelBase
    {
        private string _name;
        private bool _isExpanded;

        public FavoritesGroupViewModel()
        {
            FavoritesItems = new Collection<FavoritesItemViewModel>();
            _name = string.Empty;
            _isExpanded = false;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return _name; }
            set
            {
                // Change notification is raised only when the value actually differs, so assigning
                // the same name again does not refresh bindings.
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this group is expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this group is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Gets the favorites items.
        /// </summary>
        /// <value>
        /// The favorites items.
        /// </value>
        public System.Collections.Generic.IList<FavoritesItemViewModel> FavoritesItems { get; private set; }

        public System.Collections.Generic.IList<FavoritesItemViewModel> VisibleFavoritesItems
        {
            get
            {
                // A new filtered list is built on every read, and nothing here raises a change for
                // this property. Callers see new items or visibility changes only when they read
                // it again.
                return FavoritesItems.Where(f => f.IsVisible).ToList();
            }
        }
    }
}
