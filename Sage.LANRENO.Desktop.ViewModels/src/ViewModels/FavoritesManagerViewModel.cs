using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.ViewModels.Interfaces;
using Sage.LANRENO.Desktop.ViewModels.ViewModelViews;
using Sage.LANRENO.MvvmInfrastructure.Commands;
using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml;
using RES = Sage.LANRENO.Desktop.ViewModels.Properties.Strings;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModels {
  /// <summary>
  /// View model for the favorites manager view. Routines are provided which drive the Favorites manager user control.
  /// </summary>
  public sealed class FavoritesManagerViewModel : ViewModelBase {
#pragma warning disable IDE1006 // Naming Styles
    public const int MAXGROUPNAMESIZE = 50;
    public const int MAXTASKNAMESIZE = 75;
    public const int MAXURLLENGTH = 32767;
#pragma warning restore IDE1006 // Naming Styles
    private readonly List<FavoritesManagerMenuViewModel> menuitems = new List<FavoritesManagerMenuViewModel>();
    private readonly object _busyLockObject = new object();
    private bool dirty;
    private MainWindowViewModel mainViewModel;
    private IList<FavoritesManagerNodeViewModel> actionList;
    private ObservableCollection<FavoritesManagerNodeViewModel> favoritesList;
    private IFavoritesManagerViewModelView view;
    private ICommand addGroupCommand;
    private ICommand addTaskCommand;
    private ICommand moveGroupUpCommand;
    private ICommand moveGroupDownCommand;
    private ICommand removeGroupCommand;
    private ICommand renameGroupCommand;
    private ICommand copyGroupCommand;
    private ICommand moveTaskUpCommand;
    private ICommand moveTaskDownCommand;
    private ICommand moveTaskToGroupCommand;
    private ICommand copyTaskToGroupCommand;
    private ICommand removeTaskCommand;
    private ICommand renameTaskCommand;
    private int _busyCount;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="mainViewModel">View model for the main Classic Tasks window.</param>
    /// <exception cref="ArgumentNullException">When <paramref name="mainViewModel"/> <see langword="null"/>.</exception>
    public FavoritesManagerViewModel(MainWindowViewModel mainViewModel) {
      if (mainViewModel == null) {
        throw new ArgumentNullException(nameof(mainViewModel));
      }
      this.mainViewModel = mainViewModel;
      actionList = new List<FavoritesManagerNodeViewModel>();
      favoritesList = new ObservableCollection<FavoritesManagerNodeViewModel>();

      // The toolbar only ever has the Add Group entry. Group and task operations are reached
      // through the per-node context menus.
      MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuAddGroup,
        Command = AddGroupCommand
      });
    }

    /// <summary>
    /// Gets the help file name.
    /// </summary>
    public string HelpFile => "SageDesktop.chm";

    /// <summary>
    /// Gets the help topic.
    /// </summary>
    public string HelpTopic => "Favorites/windowFavoritesManager.htm";

    /// <summary>
    /// Indication of a busy state.
    /// </summary>
    public bool IsBusy { get { return _busyCount > 0; } }

    /// <summary>
    /// Indication of any changes within this object that have not been saved.
    /// </summary>
    public bool IsDirty {
      get => dirty;
      set {
        // The change is only raised on a real change, so repeated IsDirty = true assignments from
        // the commands do not flood listeners.
        if (value != dirty) {
          dirty = value;
          RaisePropertyChanged(nameof(IsDirty));
        }
      }
    }

    /// <summary>
    /// Validates adding a new favorites group to the favorites list.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand AddGroupCommand => addGroupCommand ?? (addGroupCommand = new RelayCommand(obj => {
      string newGroupName = CreateNewGroup(string.Empty);
      if (!string.IsNullOrEmpty(newGroupName)) {
        // The view is given MAXGROUPNAMESIZE, but the name is truncated again here, so a group
        // name never exceeds 50 characters whatever the view returns.
        FavoritesManagerNodeViewModel newViewModel = new FavoritesManagerNodeViewModel(newGroupName.Substring(0, Math.Min(newGroupName.Length, MAXGROUPNAMESIZE))) {
          Source = new TaskFolderInfoViewModel(mainViewModel.Container),
        };
        CreateGroupContextMenu(newViewModel);
        FavoritesList.Add(newViewModel);
        IsDirty = true;
      }
    }));

    /// <summary>
    /// Validates moving the selected group up one.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand MoveGroupUpCommand => moveGroupUpCommand ?? (moveGroupUpCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel nodeChild)) {
        return;
      }

      int index = favoritesList.IndexOf(nodeChild);
      // Index 0 cannot move up and -1 means not found, so both are rejected. The swap goes through
      // the indexer, so the collection raises Replace notifications rather than Move.
      if (index < 1) {
        return;
      }

      FavoritesManagerNodeViewModel swap = favoritesList[index - 1];
      favoritesList[index - 1] = nodeChild;
      favoritesList[index] = swap;
      IsDirty = true;
    }, obj => {
      // has there been a node selected, is this node part of the current children
      if (!(obj is FavoritesManagerNodeViewModel favMgrNode) || !favoritesList.Contains(favMgrNode)) {
        return false;
      }

      // no movement allowed for the first node
      return favMgrNode != favoritesList.FirstOrDefault();
    }));

    /// <summary>
    /// Validates moving the selected group down one.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand MoveGroupDownCommand => moveGroupDownCommand ?? (moveGroupDownCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel nodeChild)) {
        return;
      }

      int index = favoritesList.IndexOf(nodeChild);
      // The last group cannot move down, and a group not in the list cannot move at all.
      if (index < 0 || index == favoritesList.Count - 1) {
        return;
      }

      FavoritesManagerNodeViewModel swap = favoritesList[index + 1];
      favoritesList[index + 1] = nodeChild;
      favoritesList[index] = swap;
      IsDirty = true;
    }, obj => {
      // has there been a node selected, is this node part of the current children
      if (!(obj is FavoritesManagerNodeViewModel favMgrNode) || !favoritesList.Contains(favMgrNode)) {
        return false;
      }

      // no movement allowed for the last node
      return favMgrNode != favoritesList.LastOrDefault();
    }));

    /// <summary>
    /// Validates removing the selected group (node) from the display.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand RemoveGroupCommand => removeGroupCommand ?? (removeGroupCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node)) {
        return;
      }

      string msgText = string.Format(CultureInfo.InvariantCulture, RES.ConfirmRemoveGroupMessage, node.DisplayName);
      if (OnConfirm(msgText, RES.ConfirmRemovalTitle)) {
        favoritesList.Remove(node);
        IsDirty = true;
      }
    }));

    /// <summary>
    /// Validates renaming the selected group (node).
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand RenameGroupCommand => renameGroupCommand ?? (renameGroupCommand = new RelayCommand(obj => {
      // The group is only removed after the view confirms, and OnConfirm returns false when no
      // view is attached, so nothing is removed then.
      if (!(obj is FavoritesManagerNodeViewModel node) || view == null) {
        return;
      }

      string newName = view.RenameGroup(node.DisplayName, MAXGROUPNAMESIZE, (val) => {
        // check for group name already exists
        if (!favoritesList.Any(f => f.DisplayName == val && f != node)) {
          return new Tuple<bool, string, string>(true, string.Empty, string.Empty);
        }
        return new Tuple<bool, string, string>(false, RES.DuplicateGroupName, RES.InvalidGroupTitle);
      });

      if (!string.IsNullOrEmpty(newName)) {
        node.DisplayName = newName.Substring(0, Math.Min(newName.Length, MAXGROUPNAMESIZE));
        IsDirty = true;
      }
    }));

    /// <summary>
    /// Validates copying the contents of the selected group (node) to a new group.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand CopyGroupCommand => copyGroupCommand ?? (copyGroupCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node)) {
        return;
      }

      string newGroupName = CreateNewGroup(node.DisplayName);
      if (string.IsNullOrEmpty(newGroupName)) {
        return;
      }

      FavoritesManagerNodeViewModel newGroupViewModel = new FavoritesManagerNodeViewModel(newGroupName.Substring(0, Math.Min(newGroupName.Length, MAXGROUPNAMESIZE))) {
        Source = new TaskFolderInfoViewModel(mainViewModel.Container),
      };
      CreateGroupContextMenu(newGroupViewModel);

      // Each child is copied as a new node through CopyAction with a fresh TaskInfo, so the new
      // group does not share task objects with the original.
      foreach (FavoritesManagerNodeViewModel child in node.Children) {
        CopyFromActionsToFavorites(child, newGroupViewModel);
      }

      favoritesList.Add(newGroupViewModel);
      IsDirty = true;
    }));

    /// <summary>
    /// Validates adding a new task into the favorites list.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand AddTaskCommand => addTaskCommand ?? (addTaskCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node)) {
        return;
      }

      // The command can be invoked from a group or from a task menu. For a task the new entry goes
      // into the task's parent group, and for a group it goes into the group itself.
      FavoritesManagerNodeViewModel favoriteGroup = node.Parent ?? node;
      if (view != null) {
        var tuple = view.AddTask(favoriteGroup.DisplayName, WebValidator, MAXURLLENGTH, MAXTASKNAMESIZE);
        if (!tuple.Item1) {
          return;
        }

        var addedTask = tuple.Item2;
        // The short name labels the node, and the long name is the file path or URL handed to the
        // task factory.
        var taskVM = addedTask.TaskType == AddedTask.AddedTaskType.File ? mainViewModel.CreateFileTask(addedTask.ShortName, addedTask.LongName) : mainViewModel.CreateWebTask(addedTask.ShortName, addedTask.LongName);
        FavoritesManagerNodeViewModel newViewModel = new FavoritesManagerNodeViewModel(favoriteGroup, addedTask.ShortName) {
          Source = taskVM,
          Tooltip = taskVM.TypeDescription,
        };
        CreateTaskContextMenu(newViewModel);
        favoriteGroup.Children.Add(newViewModel);
        favoriteGroup.IsExpanded = true;
        IsDirty = true;
      }
    }));

    /// <summary>
    /// Validates moving the selected task up one.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand MoveTaskUpCommand => moveTaskUpCommand ?? (moveTaskUpCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node) || node.Parent == null) {
        return;
      }

      ObservableCollection<FavoritesManagerNodeViewModel> collection = node.Parent.Children;
      int index = collection.IndexOf(node);
      if (index < 1) {
        return;
      }

      FavoritesManagerNodeViewModel swap = collection[index - 1];
      collection[index - 1] = node;
      collection[index] = swap;
      IsDirty = true;
    }, obj => {
      // has there been a node selected, is this node part of the current children
      if (!(obj is FavoritesManagerNodeViewModel favMgrNode) || favMgrNode.Parent == null || !favMgrNode.Parent.Children.Contains(favMgrNode)) {
        return false;
      }

      // no movement allowed for the first node
      return favMgrNode != favMgrNode.Parent.Children.FirstOrDefault();
    }));

    /// <summary>
    /// Validates moving the selected task down one.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand MoveTaskDownCommand => moveTaskDownCommand ?? (moveTaskDownCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node) || node.Parent == null) {
        return;
      }

      ObservableCollection<FavoritesManagerNodeViewModel> collection = node.Parent.Children;
      int index = collection.IndexOf(node);
      if (index < 0 || index == collection.Count - 1) {
        return;
      }

      FavoritesManagerNodeViewModel swap = collection[index + 1];
      collection[index + 1] = node;
      collection[index] = swap;
      IsDirty = true;
    }, obj => {
      // has there been a node selected, is this node part of the current children
      if (!(obj is FavoritesManagerNodeViewModel favMgrNode) || favMgrNode.Parent == null || !favMgrNode.Parent.Children.Contains(favMgrNode)) {
        return false;
      }

      // no movement allowed for the last node
      return favMgrNode != favMgrNode.Parent.Children.LastOrDefault();
    }));

    /// <summary>
    /// Validates moving a selected task (node) from one group to another.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand MoveTaskToGroupCommand => moveTaskToGroupCommand ?? (moveTaskToGroupCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node) || node.Parent == null || view == null) {
        return;
      }

      string currentGroup = node.Parent.DisplayName;
      // Group names act as keys here. SingleOrDefault throws if two groups share a name, and the
      // rename and add validators exist to prevent that.
      List<string> possibleTargets = favoritesList.Select(f => f.DisplayName).ToList();
      string newGroup = view.MoveToGroup(possibleTargets, currentGroup);
      // If the dialog returns the current group, that is treated as no move. A name that matches
      // no group is also ignored.
      if (newGroup == currentGroup) {
        return;
      }

      FavoritesManagerNodeViewModel group = favoritesList.SingleOrDefault(f => f.DisplayName == newGroup);
      if (group == null) {
        return;
      }

      // The node is removed from its old parent before Parent is reassigned, because the removal
      // goes through node.Parent.
      node.Parent.Children.Remove(node);
      node.Parent = group;
      group.Children.Add(node);
      group.IsExpanded = true;
      IsDirty = true;
    }));

    /// <summary>
    /// Validates copying a selected task (node) from one group to another.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand CopyTaskToGroupCommand => copyTaskToGroupCommand ?? (copyTaskToGroupCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node) || node.Parent == null || view == null) {
        return;
      }

      string currentGroup = node.Parent.DisplayName;
      List<string> possibleTargets = favoritesList.Select(f => f.DisplayName).ToList();
      string newGroup = view.CopyToGroup(possibleTargets, currentGroup);
      if (newGroup == currentGroup) {
        return;
      }

      FavoritesManagerNodeViewModel group = favoritesList.SingleOrDefault(f => f.DisplayName == newGroup);
      if (group == null) {
        return;
      }

      // The copy is a new node with the same name and tooltip, and, as in CopyAction, a fresh
      // TaskInfo over the same task, so SaveDataAsync finds a TaskInfoViewModel source.
      FavoritesManagerNodeViewModel viewModel = new FavoritesManagerNodeViewModel(group, node.DisplayName) {
        Source = node.Source is TaskInfoViewModel sourceTask ? new TaskInfoViewModel(new TaskInfo(sourceTask.SourceTaskInfo.SourceTask)) : node.Source,
        Tooltip = node.Tooltip,
      };
      CreateTaskContextMenu(viewModel);
      group.Children.Add(viewModel);
      group.IsExpanded = true;
      IsDirty = true;
    }));

    /// <summary>
    /// Validates removing the specified task (node) from its current grouping.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand RemoveTaskCommand => removeTaskCommand ?? (removeTaskCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node) || node.Parent == null) {
        return;
      }

      string msgText = string.Format(CultureInfo.InvariantCulture, RES.ConfirmRemoveTaskMessage, node.DisplayName);
      if (OnConfirm(msgText, RES.ConfirmRemovalTitle)) {
        node.Parent.Children.Remove(node);
        IsDirty = true;
      }
    }));

    /// <summary>
    /// Validates renaming a task.
    /// <para>Property <see langword="get"/> returns the command object.</para>
    /// </summary>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public ICommand RenameTaskCommand => renameTaskCommand ?? (renameTaskCommand = new RelayCommand(obj => {
      if (!(obj is FavoritesManagerNodeViewModel node) || view == null) {
        return;
      }

      string newName = view.RenameTask(node.DisplayName, MAXTASKNAMESIZE);
      if (!string.IsNullOrEmpty(newName)) {
        node.DisplayName = newName.Substring(0, Math.Min(newName.Length, MAXTASKNAMESIZE));
        IsDirty = true;
      }
    }));

    #region Observable Properties
    /// <summary>
    /// Gets/sets the list of actions and application groups.
    /// </summary>
    public IList<FavoritesManagerNodeViewModel> ActionList { get => actionList; private set { actionList = value; RaisePropertyChanged(nameof(ActionList)); } }

    /// <summary>
    /// Gets/sets the list of favorites.
    /// </summary>
    public ObservableCollection<FavoritesManagerNodeViewModel> FavoritesList {
      get => favoritesList;
      private set {
        if (value == favoritesList) {
          return;
        }

        favoritesList = value;
        RaisePropertyChanged(nameof(FavoritesList));
      }
    }

    /// <summary>
    /// Gets a list of menus to be displayed on the local toolbar.
    /// </summary>
    public List<FavoritesManagerMenuViewModel> MenuItems => menuitems;

    /// <summary>
    /// Gets/sets the view paired with this view model.
    /// </summary>
    public IFavoritesManagerViewModelView View {
      get => view;
      set {
        if (view == value) {
          return;
        }
        view = value;
        RaisePropertyChanged(nameof(View));
      }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Set or clear busy state based on <paramref name="state"/>.
    /// </summary>
    /// <param name="state">Busy state to process.</param>
    public void SetBusy(bool state) {
      // The busy state is a counter rather than a flag, so overlapping operations nest. For
      // example, two SetBusy(true) calls followed by one SetBusy(false) leave IsBusy true. Extra
      // clears are clamped at zero.
      lock (_busyLockObject) {
        if (state) {
          _busyCount++;
        } else {
          _busyCount--;
          if (_busyCount < 0) {
            _busyCount = 0;
          }
        }
      }
      // The change is raised after the lock is released, and it is raised even when IsBusy has not
      // actually changed.
      RaisePropertyChanged(nameof(IsBusy));
    }

    /// <summary>
    /// Asynchronously load the groups and tasks for use in the favorites manager user control.
    /// </summary>
    public async Task LoadDataAsync() {
      SetBusy(true);
      List<FavoritesManagerNodeViewModel> favorites = new List<FavoritesManagerNodeViewModel>();
      List<FavoritesManagerNodeViewModel> actions = new List<FavoritesManagerNodeViewModel>();

      await mainViewModel.LoadApplicationsAsync();
      // The group and task nodes are built on a worker thread into plain lists. FavoritesList and
      // ActionList are only assigned afterwards, once the await has returned.
      await Task.Run(() => {
        foreach (FavoritesGroupViewModel group in mainViewModel.FavoritesUserControlViewModel.FavoritesGroupList) {
          FavoritesManagerNodeViewModel groupViewModel = new FavoritesManagerNodeViewModel(group.Name) {
            Source = new TaskFolderInfoViewModel(mainViewModel.Container),
            IsExpanded = group.IsExpanded,
          };
          CreateGroupContextMenu(groupViewModel);
          favorites.Add(groupViewModel);

          var tasks = from item in @group.FavoritesItems
                      let taskInfo = new TaskInfo(item.SourceTask)
                      let taskInfoViewModel = new TaskInfoViewModel(taskInfo)
                      select new FavoritesManagerNodeViewModel(item.Name) {
                        Source = taskInfoViewModel,
                        Parent = groupViewModel,
                        Tooltip = taskInfo.TypeDescription,
                      };

          foreach (FavoritesManagerNodeViewModel child in tasks) {
            // Tasks that are not visible go into InvisibleChildren with no context menu. That
            // keeps them out of the tree, and SaveDataAsync still writes them back.
            if (child.IsVisible) {
              CreateTaskContextMenu(child);
              groupViewModel.Children.Add(child);
            } else {
              groupViewModel.InvisibleChildren.Add(child);
            }
          }
        }
        // Only applications marked Visible are offered as drag sources. Each one becomes a
        // top-level action node whose Source is the application itself.
        actions.AddRange(mainViewModel.Applications.Where(app => app.Visible).Select(app => new FavoritesManagerNodeViewModel(app.Name) { Source = app }));
      });
      FavoritesList = new ObservableCollection<FavoritesManagerNodeViewModel>(favorites);
      ActionList = actions;
      IsDirty = false;
      // SetBusy(false) is not in a finally here, so an exception from the loading steps leaves the
      // busy count raised.
      SetBusy(false);
    }

    /// <summary>
    /// Asynchronously save the list of favorites to persistent storage.
    /// </summary>
    public async Task<bool> SaveDataAsync() {
      SetBusy(true);
      try {
        List<FavoritesGroupViewModel> newFavoritesList = new List<FavoritesGroupViewModel>();
        await Task.Run(() => {
          XmlDocument doc = new XmlDocument();
          foreach (var group in FavoritesList) {
            FavoritesGroupViewModel newGroup = new FavoritesGroupViewModel() {
              Name = group.DisplayName,
              IsExpanded = group.IsExpanded
            };
            newFavoritesList.Add(newGroup);

            // Hidden tasks are written first and visible ones after them. A group that loaded as
            // [hidden A, visible B, visible C] therefore saves in the order A, B, C, and hidden
            // tasks are never lost on save even though they never appear in the tree.
            List<FavoritesManagerNodeViewModel> tasks = new List<FavoritesManagerNodeViewModel>(group.InvisibleChildren);
            tasks.AddRange(group.Children);
            foreach (FavoritesManagerNodeViewModel task in tasks) {
              // Every task in a favorites group must have a TaskInfoViewModel as its Source. Any
              // other source type gives a null here and throws.
              TaskInfo taskInfo = (task.Source as TaskInfoViewModel).SourceTaskInfo;

              // need to override the reference name here, change isn't reflected in the actual task
              doc.LoadXml(taskInfo.Xml);
              XmlNode taskInfoNode = doc.SelectSingleNode("/Task/TaskInfo");
              if (taskInfoNode != null) {
                XmlAttribute referenceName = doc.CreateAttribute("ReferenceName");
                referenceName.Value = task.DisplayName;
                taskInfoNode.Attributes.SetNamedItem(referenceName);
                taskInfo.Xml = doc.OuterXml;
                taskInfo.ReferenceName = task.DisplayName;
              }

              FavoritesItemViewModel newfavTask = new FavoritesItemViewModel(mainViewModel, taskInfo, task.DisplayName);
              newGroup.FavoritesItems.Add(newfavTask);
            }
          }
        });

        if (!await mainViewModel.ChangeAndSaveFavoritesAsync(newFavoritesList)) {
          OnError(RES.SaveFavoritesProblem);
          return false;
        }

        IsDirty = false;
        return true;
      } finally {
        SetBusy(false);
      }
    }

    /// <summary>
    /// Send the specified message to the message status bar.
    /// </summary>
    /// <param name="message">Message to send.</param>
    public void OnMessage(string message) {
      if (string.IsNullOrEmpty(message) || view == null) {
        return;
      }
      view.SendMessage(message);
    }

    /// <summary>
    /// Send the specified error to the error status bar.
    /// </summary>
    /// <param name="error">Error to send.</param>
    public void OnError(string error) {
      if (string.IsNullOrEmpty(error) || view == null) {
        return;
      }
      view.SendError(error);
    }

    /// <summary>
    /// Copy the specified node to the end of the children of the specified parent.
    /// </summary>
    /// <param name="src">Source node to copy.</param>
    /// <param name="newParent">New parent of the copied node.</param>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public void CopyFromActionsToFavorites(FavoritesManagerNodeViewModel src, FavoritesManagerNodeViewModel newParent) {
      FavoritesManagerNodeViewModel newViewModel = CopyAction(src, newParent);
      if (newViewModel == null) {
        return;
      }
      newParent.Children.Add(newViewModel);
      IsDirty = true;
    }

    /// <summary>
    /// Copy the specified node to the favorites list before the specified destination.
    /// </summary>
    /// <param name="src">Source node to copy.</param>
    /// <param name="sibling">Destination where the source node is to be copied to.</param>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public void CopyFromActionsToFavoritesBeforeDestination(FavoritesManagerNodeViewModel src, FavoritesManagerNodeViewModel sibling) {
      if (sibling == null) {
        return;
      }
      FavoritesManagerNodeViewModel newViewModel = CopyAction(src, sibling.Parent);
      if (newViewModel == null) {
        return;
      }
      // The copy takes the sibling's index, which pushes the sibling one place down. The sibling
      // must have a parent, or this throws.
      sibling.Parent.Children.Insert(sibling.Parent.Children.IndexOf(sibling), newViewModel);
      IsDirty = true;
    }

    /// <summary>
    /// Copy the specified node to the favorites list after the specified destination.
    /// </summary>
    /// <param name="src">Source node to copy.</param>
    /// <param name="sibling">Destination where the source node is to be copied to.</param>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public void CopyFromActionsToFavoritesAfterDestination(FavoritesManagerNodeViewModel src, FavoritesManagerNodeViewModel sibling) {
      if (sibling == null) {
        return;
      }
      FavoritesManagerNodeViewModel newViewModel = CopyAction(src, sibling.Parent);
      if (newViewModel == null) {
        return;
      }
      int index = sibling.Parent.Children.IndexOf(sibling);
      // If the sibling is last the copy is appended, otherwise it goes directly after the sibling.
      // The result is the same either way.
      if (index == sibling.Parent.Children.Count - 1) {
        sibling.Parent.Children.Add(newViewModel);
      } else {
        sibling.Parent.Children.Insert(index + 1, newViewModel);
      }

      IsDirty = true;
    }

    /// <summary>
    /// Move the specified node inside the favorites view as the last node of the favorites group.
    /// </summary>
    /// <param name="src">Source node to move.</param>
    /// <param name="dest">Destination where the source node is to be moved to.</param>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public void MoveWithinFavorites(FavoritesManagerNodeViewModel src, FavoritesManagerNodeViewModel dest) {
      if (src == null || src.Parent == null || dest == null) {
        return;
      }

      // Nodes with no parent are groups, so those are not moved here.
      src.Parent.Children.Remove(src);
      dest.Children.Add(src);
      src.Parent = dest;
      IsDirty = true;
    }

    /// <summary>
    /// Move the specified node inside the favorites view before the specified destination.
    /// </summary>
    /// <param name="src">Source node to move.</param>
    /// <param name="dest">Destination where the source node is to be moved to.</param>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public void MoveWithinFavoritesBeforeDestination(FavoritesManagerNodeViewModel src, FavoritesManagerNodeViewModel dest) {
      if (src == null || dest == null) {
        return;
      }

      // A source with no parent is a group, and it is reordered within the top-level list. dest
      // has to be a group too, otherwise IndexOf returns -1 and Insert throws.
      if (src.Parent == null) {
        // The source is removed before the destination's index is looked up, so the index is
        // correct even when the source was earlier in the list than the destination.
        favoritesList.Remove(src);
        favoritesList.Insert(favoritesList.IndexOf(dest), src);
      } else {
        src.Parent.Children.Remove(src);
        dest.Parent.Children.Insert(dest.Parent.Children.IndexOf(dest), src);
        src.Parent = dest.Parent;
      }
      IsDirty = true;
    }

    /// <summary>
    /// Move the specified node inside the favorites view after the specified destination.
    /// </summary>
    /// <param name="src">Source node to move.</param>
    /// <param name="dest">Destination where the source node is to be moved to.</param>
    /// <seealso cref="FavoritesManagerNodeViewModel"/>
    public void MoveWithinFavoritesAfterDestination(FavoritesManagerNodeViewModel src, FavoritesManagerNodeViewModel dest) {
      if (src == null || dest == null) {
        return;
      }

      if (src.Parent == null) {
        favoritesList.Remove(src);
        int index = favoritesList.IndexOf(dest);
        // The index is taken after the removal. With [A, B, C], moving A after C removes A, finds
        // C at 1 (the last position), and appends to give [B, C, A].
        if (index == favoritesList.Count - 1) {
          favoritesList.Add(src);
        } else {
          favoritesList.Insert(index + 1, src);
        }
      } else {
        src.Parent.Children.Remove(src);
        int index = dest.Parent.Children.IndexOf(dest);
        if (index == dest.Parent.Children.Count - 1) {
          dest.Parent.Children.Add(src);
        } else {
          dest.Parent.Children.Insert(index + 1, src);
        }
        src.Parent = dest.Parent;
      }
      IsDirty = true;
    }

    /// <summary>
    /// Load the contents of the source folder.
    /// </summary>
    /// <param name="node">Node to load the child nodes into.</param>
    /// <seealso cref="TaskFolderInfoViewModel"/>
    public void LoadFolderChildren(FavoritesManagerNodeViewModel node) {
      if (node == null) {
        return;
      }

      TaskFolderInfoViewModel folder = node.Source as TaskFolderInfoViewModel;
      if (folder == null) {
        return;
      }

      SetBusy(true);
      try {
        folder.LoadChildren();
        // The children are appended and not cleared first, so calling this twice on the same node
        // adds them twice.
        foreach (FavoritesManagerNodeViewModel child in from taskNode in folder.Children
                                                        select new FavoritesManagerNodeViewModel(taskNode.Name) { Source = taskNode }) {
          node.Children.Add(child);
        }
      } catch {
        // On any failure the partly filled children are discarded, so the folder shows as empty
        // rather than half-loaded.
        node.Children.Clear();
      } finally {
        SetBusy(false);
      }
    }

    /// <summary>
    /// Create a new node for an open file task.
    /// </summary>
    /// <param name="filename">Path of the file to open.</param>
    /// <returns>New node for the specified file.</returns>
    public FavoritesManagerNodeViewModel CreateNodeForOpenFileTask(string filename) {
      // The file name without its extension becomes both the task name and the node label.
      string name = Path.GetFileNameWithoutExtension(filename);
      TaskInfoViewModel tivm = mainViewModel.CreateFileTask(name, filename);
      return new FavoritesManagerNodeViewModel(name) {
        Source = tivm
      };
    }
    #endregion

    #region Internal Methods
    /// <summary>
    /// Create a local context menu based on the specified group (node).
    /// </summary>
    /// <param name="group">Node where the local context menu is to be created.</param>
    internal void CreateGroupContextMenu(FavoritesManagerNodeViewModel group) {
      if (group == null) {
        return;
      }
      // The order of the menu items, separators included, is the order the context menu shows them
      // in.
      group.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuMoveUp,
        Command = MoveGroupUpCommand
      });
      group.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuMoveDown,
        Command = MoveGroupDownCommand
      });
      group.MenuItems.Add(new FavoritesManagerMenuViewModel { IsSeparator = true });
      group.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuRemoveGroup,
        Command = RemoveGroupCommand
      });
      group.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuRenameGroup,
        Command = RenameGroupCommand
      });
      group.MenuItems.Add(new FavoritesManagerMenuViewModel { IsSeparator = true });
      group.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuAddTask,
        Command = AddTaskCommand
      });
      group.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuCopyGroup,
        Command = CopyGroupCommand
      });
    }

    /// <summary>
    /// Create a local context menu based on the specified task (node).
    /// </summary>
    /// <param name="task">Node where the local context menu is to be created.</param>
    internal void CreateTaskContextMenu(FavoritesManagerNodeViewModel task) {
      if (task == null) {
        return;
      }

      task.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuMoveTaskUp,
        Command = MoveTaskUpCommand
      });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuMoveTaskDown,
        Command = MoveTaskDownCommand
      });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel { IsSeparator = true });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuMoveTaskToGroup,
        Command = MoveTaskToGroupCommand
      });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuCopyTaskToGroup,
        Command = CopyTaskToGroupCommand
      });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel { IsSeparator = true });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuRemoveTask,
        Command = RemoveTaskCommand
      });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuRenameTask,
        Command = RenameTaskCommand
      });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel { IsSeparator = true });
      task.MenuItems.Add(new FavoritesManagerMenuViewModel {
        Name = RES.MenuAddTask,
        Command = AddTaskCommand
      });
    }

    /// <summary>
    /// Create a new node from the specified existing node.
    /// <para>The new node is placed under the specified parent node, the existing node is not updated to reflect this change.</para>
    /// </summary>
    /// <param name="src">Source node to copy.</param>
    /// <param name="newParent">Parent node of the copy.</param>
    /// <returns>A new node based on the source node.</returns>
    internal FavoritesManagerNodeViewModel CopyAction(FavoritesManagerNodeViewModel src, FavoritesManagerNodeViewModel newParent) {
      if (src == null || newParent == null) {
        return null;
      }

      string name = src.DisplayName;
      string tooltip = src.Tooltip;
      ITaskNode source = src.Source;
      if (source is TaskInfoViewModel sourceTask) {
        // The copy is labelled with the task's long name when there is one, and otherwise keeps
        // the source's display name.
        if (!string.IsNullOrEmpty(sourceTask.SourceTaskInfo.LongName)) {
          name = sourceTask.SourceTaskInfo.LongName;
        }

        if (tooltip == null) {
          tooltip = sourceTask.TypeDescription;
        }

        // A new TaskInfo is built from the underlying task, so that a later rename or save of the
        // copy edits its own XML and not the source's.
        source = new TaskInfoViewModel(new TaskInfo(sourceTask.SourceTaskInfo.SourceTask));
      }

      // DisplayName given in the initialiser overrides the name passed to the constructor.
      FavoritesManagerNodeViewModel newViewModel = new FavoritesManagerNodeViewModel(newParent, src.DisplayName) {
        Source = source,
        DisplayName = name,
        Tooltip = tooltip,
      };
      CreateTaskContextMenu(newViewModel);
      return newViewModel;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// When no view is attached, every confirmation counts as declined.
    /// </summary>
    private bool OnConfirm(string message, string title) {
      if (view == null) {
        return false;
      }

      return view.ConfirmMessage(message, title);
    }

    private string CreateNewGroup(string name) {
      if (view == null) {
        return null;
      }

      bool isNew = string.IsNullOrEmpty(name);
      string baseName = isNew ? RES.DefaultNewGroup : name;
      string newGroupName = baseName;
      int suffix = 0;
      // The name is made unique by adding a counter. If "New Group" and "New Group 1" already
      // exist, the proposal becomes "New Group 2". Copying a group starts from the source group's
      // name, and that name always exists, so the suggestion gets at least " 1".
      while (favoritesList.Any(f => f.DisplayName == newGroupName)) {
        newGroupName = string.Format(CultureInfo.InvariantCulture, "{0} {1}", baseName, ++suffix);
      }

      // An empty result means the view's dialog gave no name, and callers treat null or empty as
      // cancelled.
      string newName = string.Empty;
      if (isNew) {
        newName = view.AddGroup(newGroupName, MAXGROUPNAMESIZE, (val) => {
          // check for group name already exists
          if (!favoritesList.Any(f => f.DisplayName == val)) {
            return new Tuple<bool, string, string>(true, string.Empty, string.Empty);
          }
          return new Tuple<bool, string, string>(false, RES.DuplicateGroupName, RES.InvalidGroupTitle);
        });
      } else {
        newName = view.CopyGroup(newGroupName, MAXGROUPNAMESIZE, (val) => {
          // check for group name already exists
          if (!favoritesList.Any(f => f.DisplayName == val)) {
            return new Tuple<bool, string, string>(true, string.Empty, string.Empty);
          }
          return new Tuple<bool, string, string>(false, RES.DuplicateGroupName, RES.InvalidGroupTitle);
        });
      }
      return newName;
    }

    /// <summary>
    /// A web address is only checked for being non-empty. The tuple is (valid, message, title),
    /// which the view shows when the value is not valid.
    /// </summary>
    private Tuple<bool, string, string> WebValidator(string val) {
      if (!string.IsNullOrEmpty(val)) {
        return new Tuple<bool, string, string>(true, string.Empty, string.Empty);
      }
      return new Tuple<bool, string, string>(false, RES.InvalidURLMessage, RES.InvalidURLTitle);
    }
    #endregion
  }
}
