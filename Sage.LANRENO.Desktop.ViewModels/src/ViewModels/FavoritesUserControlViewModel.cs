/*
 * Holds the favorites panel's state as group and item view models. It converts a Favorites entity
 * into those view models and back again. It also exposes a command that opens the favorites
 * manager. FavoritesGroupList is the shared state: the async load replaces it, and the reverse
 * conversion reads it. Item view models and the manager receive whatever MainWindowViewModel holds
 * when they are created, so that property should be assigned before loading or running the
 * command.
 */
using Unity;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.ViewModels.ViewModelViews;
using Sage.LANRENO.MvvmInfrastructure.Commands;
using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using Sage.Diagnostics;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
    public class FavoritesUserControlViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Resolves the services manager once from the container; a null container throws before
        /// anything is resolved.
        /// </summary>
        public FavoritesUserControlViewModel(UnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }
            DesktopServicesManager = container.Resolve<IDesktopServicesManager>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Starts as an empty collection, so clearing or enumerating it before any load works
        /// without a null check.
        /// </summary>
        private ObservableCollection<FavoritesGroupViewModel> _favoritesGroupList = new ObservableCollection<FavoritesGroupViewModel>();
        public ObservableCollection<FavoritesGroupViewModel> FavoritesGroupList
        {
            get
            {
                return _favoritesGroupList;
            }
            set
            {
                // Compares by reference, so only replacing the whole collection raises this
                // notification; adding or removing items relies on the collection's own change
                // events.
                if (_favoritesGroupList != value)
                {
                    _favoritesGroupList = value;
                    RaisePropertyChanged(nameof(FavoritesGroupList));
                }
            }
        }

        public IFavoritesUserControliewModelView View { get; set; }
        public MainWindowViewModel MainWindowViewModel { get; set; }
        public IDesktopServicesManager DesktopServicesManager { get; set; }

        /// <summary>
        /// True when managing is allowed or the user prefers disabled. The command below requires
        /// ManageFavoritesAllowed alone. Example: allowed false and prefers-disabled true makes the
        /// button visible but the command not executable.
        /// </summary>
        public bool ManageFavoritesVisible
        {
            get
            {
                return DesktopServicesManager.ManageFavoritesAllowed || DesktopServicesManager.UserPrefersDisabled;
            }
        }
        #endregion

        #region Commands

        private RelayCommand manageFavoritesCommand;
        public RelayCommand ManageFavoritesCommand
        {
            get
            {
                // Created lazily on first access and cached, so every binding shares one command
                // instance.
                return manageFavoritesCommand ?? (manageFavoritesCommand = new RelayCommand(obj =>
                                                                                            {

                                                                                                if (View != null)
                                                                                                {
                                                                                                    // A fresh manager view model is built on each
                                                                                                    // execution.
                                                                                                    var favoritesManagerViewModel = new FavoritesManagerViewModel(MainWindowViewModel);
                                                                                                    View.LaunchFavoritesManager(favoritesManagerViewModel);
                                                                                                }

                                                                                            }, 
                                                                                            obj => View != null && DesktopServicesManager.ManageFavoritesAllowed));
            }
        }

        #endregion

        /// <summary>
        /// ManageFavoritesVisible is computed from the services manager, so nothing signals its
        /// change automatically; callers invoke this after those flags change.
        /// </summary>
        public void RaiseManageFavoritesVisiblePropertyChanged()
        {
            RaisePropertyChanged(nameof(ManageFavoritesVisible));
        }

        public async Task FavoritesEntitiesToViewModelsAsync(Favorites favoritesEntity)
        {
            ArgumentValidator.ValidateNonNullReference(favoritesEntity, nameof(favoritesEntity), nameof(Favorites));
            // An empty entity clears the existing collection in place rather than replacing it, so
            // no FavoritesGroupList property change is raised in that case.
            if (favoritesEntity.FavoritesGroups.Count == 0)
            {
                FavoritesGroupList.Clear();
                return;
            }
            var result = new ObservableCollection<FavoritesGroupViewModel>();
            // The new collection is filled on a thread-pool thread while it is still local and
            // unbound. It is then assigned in one step, so bindings see a single property change
            // instead of one event per item.
            await Task.Run(() =>
                          {
                              foreach (FavoritesGroup favoritesName in favoritesEntity.FavoritesGroups)
                              {
                                  FavoritesGroupViewModel favoritesGroupViewModel = new FavoritesGroupViewModel { Name = favoritesName.Name };
                                  // Items without a Task are skipped, so a group may end up with
                                  // fewer items than the entity, or none.
                                  foreach (FavoritesItem favoritesTask in favoritesName.Items.Where(item => item.Task != null))
                                  {
                                      FavoritesItemViewModel favoritesItemViewModel = new FavoritesItemViewModel(MainWindowViewModel,
                                                                                                                 favoritesTask.Task,
                                                                                                                 favoritesTask.Name);
                                      favoritesGroupViewModel.FavoritesItems.Add(favoritesItemViewModel);
                                  }
                                  result.Add(favoritesGroupViewModel);
                              }
                          });
            FavoritesGroupList = result;
            // Auto-expands only a lone group. Example: one group becomes expanded, while two or
            // more groups all keep their default.
            if (FavoritesGroupList.Count == 1)
            {
                FavoritesGroupList[0].IsExpanded = true;
            }
        }

        /// <summary>
        /// Rebuilds an entity from the current view models in list order. Groups with no items are
        /// still added, and each item is recreated from its SourceTask and display name.
        /// </summary>
        public Favorites FavoritesViewModelsToEntities()
        {
            Favorites returnObject = new Favorites();
            foreach (FavoritesGroupViewModel groupViewModel in FavoritesGroupList)
            {
                FavoritesGroup favoriteGroup = new FavoritesGroup { Name = groupViewModel.Name };

                foreach (FavoritesItemViewModel itemViewModel in groupViewModel.FavoritesItems)
                {
                    FavoritesItem favoritesItem = new FavoritesItem(itemViewModel.SourceTask) { Name = itemViewModel.Name };
                    favoriteGroup.Add(favoritesItem);
                }
                returnObject.AddGroup(favoriteGroup);
            }
            return returnObject;
        }
    }
}
