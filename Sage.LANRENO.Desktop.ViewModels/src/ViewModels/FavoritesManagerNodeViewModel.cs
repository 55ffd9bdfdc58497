/*
 * Represents one node in a tree of favorites, linked to its parent and holding its visible
 * Children, a separate InvisibleChildren list and its own menu entries. Enabled, visible and
 * folder state come from the ITaskNode in Source. A node whose Source is not a TaskInfoViewModel
 * counts as enabled and visible, and IsFolder is true only for a TaskFolderInfoViewModel.
 * DisabledReason gives the tooltip while enabled and otherwise the task's disabled reasons, one
 * per line. A node with no parent reports no tooltip.
 */
namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using MvvmInfrastructure.ViewModels;
	using Sage.LANRENO.Desktop.Infrastructure.Utilities;
	using Sage.LANRENO.Desktop.ViewModels.Interfaces;

	public sealed class FavoritesManagerNodeViewModel : ViewModelBase
	{
		private string displayName;
		private FavoritesManagerNodeViewModel parent;
		private ObservableCollection<FavoritesManagerNodeViewModel> children;
		private List<FavoritesManagerNodeViewModel> invisibleChildren = new List<FavoritesManagerNodeViewModel>();
		private string tooltip;
		private bool isexpanded;
		private List<FavoritesManagerMenuViewModel> menuitems = new List<FavoritesManagerMenuViewModel>();

		public FavoritesManagerNodeViewModel(string name)
		{
			this.Children = new ObservableCollection<FavoritesManagerNodeViewModel>();
			this.Parent = null;
			// A null name becomes an empty string, so DisplayName is not null right after
			// construction.
			this.DisplayName = name ?? string.Empty;
		}

		/// <summary>
		/// The chained constructor sets up the name and the empty Children before this parent check
		/// runs.
		/// </summary>
		public FavoritesManagerNodeViewModel(FavoritesManagerNodeViewModel parent, string name)
			: this(name)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			this.Parent = parent;
		}

		public bool IsEnabled
		{
			get
			{
				TaskInfoViewModel task = this.Source as TaskInfoViewModel;
				return task == null || task.Enabled;
			}
		}

		public bool IsVisible
		{
			get
			{
				TaskInfoViewModel task = this.Source as TaskInfoViewModel;
				return task == null || task.Visible;
			}
		}

		public string DisabledReason
		{
			get
			{
				TaskInfoViewModel task = this.Source as TaskInfoViewModel;
				if (task == null || task.Enabled)
				{
					return this.Tooltip;
				}

				return string.Join("\n", task.DisabledReasons.Cast<string>().ToArray());
			}
		}

		public bool IsExpanded
		{
			get
			{
				return this.isexpanded;
			}

			set
			{
				if (value != this.isexpanded)
				{
					this.isexpanded = value;
					RaisePropertyChanged("IsExpanded");
				}
			}
		}

		public bool IsFolder
		{
			get { return this.Source is TaskFolderInfoViewModel; }
		}

		public ITaskNode Source { get; set; }

		public string DisplayName
		{
			get
			{
				return this.displayName;
			}

			set
			{
				if (value != this.displayName)
				{
					this.displayName = value;
					RaisePropertyChanged("DisplayName");
				}
			}
		}

		public string Tooltip
		{
			get
			{
				// A node without a parent returns null even when a tooltip has been stored through
				// the setter.
				if (this.parent == null)
				{	// store handle, toolip comes from parent
					return null;
				}

				return this.tooltip;
			}

			set
			{
				if (value != this.tooltip)
				{
					this.tooltip = StringUtilities.StripSolvinorFromToolTip(value);
					RaisePropertyChanged("Tooltip");
				}
			}
		}

		public FavoritesManagerNodeViewModel Parent
		{
			get
			{
				return this.parent;
			}

			set
			{
				if (value != this.parent)
				{
					this.parent = value;
					RaisePropertyChanged("Parent");
				}
			}
		}

		public ObservableCollection<FavoritesManagerNodeViewModel> Children
		{
			get
			{
				return this.children;
			}

			private set
			{
				if (value != this.children)
				{
					this.children = value;
					RaisePropertyChanged("Children");
				}
			}
		}

		/// <summary>
		/// InvisibleChildren and MenuItems hand out the live lists, so callers add to them
		/// directly, and neither raises a change notification.
		/// </summary>
		public IList<FavoritesManagerNodeViewModel> InvisibleChildren
		{
			get
			{
				return this.invisibleChildren;
			}
		}

		public List<FavoritesManagerMenuViewModel> MenuItems
		{
			get
			{
				return this.menuitems;
			}
		}
	}
}
