using Sage.LANRENO.AccountingUI;
using Sage.LANRENO.AccountingUI.CustomControls;
using Sage.LANRENO.Desktop.Properties;
using Sage.LANRENO.Desktop.ViewModels;
using Sage.LANRENO.Desktop.ViewModels.ViewModels;
using Sage.LANRENO.Desktop.ViewModels.ViewModelViews;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;

namespace Sage.LANRENO.Desktop.Windows
{
	public partial class FavoritesManager : Window, IFavoritesManagerViewModelView
	{
		private FavoritesManagerViewModel viewModel = null;

		public FavoritesManager(FavoritesManagerViewModel viewmodel)
		{
			if (viewmodel == null)
			{
				throw new ArgumentNullException("viewmodel");
			}
			// DataContext is assigned before InitializeComponent so that bindings created while
			// the XAML loads resolve against the view model right away.
			DataContext = viewModel = viewmodel;
			InitializeComponent();
		}

		private bool CloseWithoutPrompt = false;

        public void SendMessage(string message)
        {
            MessageBox.Show(message, Properties.Resources.FavoritesManagerTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void SendError(string errorMessage)
        {
            MessageBox.Show(errorMessage, Properties.Resources.FavoritesManagerTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public bool ConfirmMessage(string message, string title)
        {
            return MessageBoxResult.Yes ==
                MessageBox.Show(
                    message, title,
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Allows the caller to add a group with the specified default value and validator
        /// </summary>
        /// <param name="defaultValue">the default value to use</param>
        /// <param name="maxlength">the maximum length of the group name</param>
        /// <param name="validator">the validator to use whenever the value changes</param>
        /// <returns>the group name chosen to add</returns>
        public string AddGroup(string defaultValue, int maxlength, Func<string, Tuple<bool, string, string>> validator)
        {
            var inputbox = new InputBox(Properties.Resources.AddGroupTitle, defaultValue, maxlength, validator)
            {
                Owner = this,
                Label = Properties.Resources.CopyGroupItemLabel
            };
            // Cancelling returns null. Callers must treat null as "no group added", which is
            // different from an empty name.
            return inputbox.ShowDialog().GetValueOrDefault() ? inputbox.Value : null;
        }

        /// <summary>
        /// Allows the caller to copy a group with the specified default value and validator
        /// </summary>
        /// <param name="defaultValue">the default value to use</param>
        /// <param name="maxlength">the maximum length of the group name</param>
        /// <param name="validator">the validator to use whenever the value changes</param>
        /// <returns>the group name chosen to copy</returns>
        public string CopyGroup(string defaultValue, int maxlength, Func<string, Tuple<bool, string, string>> validator)
        {
            var inputbox = new InputBox(Properties.Resources.CopyGroupTitle, defaultValue, maxlength, validator)
            {
                Owner = this,
                Label = Properties.Resources.CopyGroupItemLabel
            };
            return inputbox.ShowDialog().GetValueOrDefault() ? inputbox.Value : null;
        }

        /// <summary>
        /// Allows the caller to rename a group with the specified default value and validator
        /// </summary>
        /// <param name="currentValue">the value to use for editing</param>
        /// <param name="maxlength">the maximum length of the group name</param>
        /// <param name="validator">the validator to use whenever the value changes</param>
        /// <returns>the group name chosen to rename</returns>
        public string RenameGroup(string currentValue, int maxlength, Func<string, Tuple<bool, string, string>> validator)
        {
            var inputbox = new InputBox(Properties.Resources.RenameGroupTitle, currentValue, maxlength, validator)
            {
                Owner = this,
            };
            return inputbox.ShowDialog().GetValueOrDefault() ? inputbox.Value : null;
        }

        /// <summary>
        /// Allows the caller to rename a task with the specified default value
        /// </summary>
        /// <param name="currentValue">the value to use for editing</param>
        /// <param name="maxlength">the maximum length of the task name</param>
        /// <returns>the task name chosen to rename</returns>
        public string RenameTask(string currentValue, int maxlength)
        {
            var inputbox = new InputBox(Properties.Resources.RenameTaskTitle, currentValue, maxlength)
            {
                Owner = this,
                Label = Properties.Resources.RenameTaskItemLabel,
            };
            return inputbox.ShowDialog().GetValueOrDefault() ? inputbox.Value : null;
        }

	    public Tuple<bool, AddedTask> AddTask(string groupName, Func<string, Tuple<bool, string, string>> webValidator, int maxUrlLength, int maxDescriptionLength)
	    {
		    var dialog = new FavoritesManagerAddTask(groupName, webValidator, maxUrlLength, maxDescriptionLength)
		    {
			    Owner = this
		    };
		    if (dialog.ShowDialog().GetValueOrDefault())
		    {
			    return Tuple.Create(true, new AddedTask
			    {
					LongName = dialog.SelectedValue,
				    ShortName = dialog.SelectedDescription,
					TaskType = dialog.TaskType
			    });
		    }
		    else
		    {
				// On cancel the flag is false and the AddedTask is an empty instance, not null.
				return Tuple.Create(false, new AddedTask());
		    }
	    }

		public string MoveToGroup(IList<string> groups, string current)
		{
			var dialog = new FavoritesManagerGroupSelector(groups)
			{
				Owner = this,
				Value = current,
				Title = Properties.Resources.MoveItemToGroupTitle
			};
			// Cancelling the selector returns the current group unchanged, so callers can compare
			// the result with current to detect no change.
			return dialog.ShowDialog() ?? false ? dialog.Value : current;
		}

		public string CopyToGroup(IList<string> groups, string current)
		{
			var dialog = new FavoritesManagerGroupSelector(groups)
			{
				Owner = this,
				Value = current,
				Title = Properties.Resources.CopyItemToGroupTitle
			};
			return dialog.ShowDialog() ?? false ? dialog.Value : current;
		}

        private async void OnOKButtonClick(object sender, RoutedEventArgs e)
        {
            // This is set before the save so that the Close() call after a successful save does
            // not bring up the unsaved-changes prompt in OnWindowClosing. A failed save clears it
            // again, so closing the window another way still asks about the unsaved changes.
            CloseWithoutPrompt = true;
            if (await viewModel.SaveDataAsync())
            {
                Close();
            }
            else
            {
                CloseWithoutPrompt = false;
            }
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            CloseWithoutPrompt = true;
            Close();
        }

        private async void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Only the maximized flag is restored. Size and position come from the XAML defaults.
            if (Settings.Default.FavoritesManagerMaximized)
            {
                WindowState = WindowState.Maximized;
            }
			NativeMethods.HideMinimizeButton(this);
            // Handlers are attached only after the data has loaded, so no drag can reach the view
            // model while its trees are still empty. The final argument true makes them run even
            // when the tree has already marked the event handled.
            await viewModel.LoadDataAsync();

            // Wire in extra behavior for drag and drop
            // allows things to get dropped in faster, and allows dropping item over item
            DragDropManager.AddDragOverHandler(treeActions, OnDragOverActions, true);
            DragDropManager.AddDragDropCompletedHandler(treeActions, OnDragDropActionsCompleted, true);

            DragDropManager.AddDragOverHandler(treeFavorites, OnDragOverFavorites, true);
            DragDropManager.AddDropHandler(treeFavorites, OnDropFavorites, true);
            DragDropManager.AddDragDropCompletedHandler(treeFavorites, OnDragDropFavoritesCompleted, true);
            DragDropManager.AddDragLeaveHandler(treeFavorites, OnDragLeaveFavorites, true);


			// the drag drop feedback canvas in the templates sometimes does not refresh on clear which leaves a trail of visuals left over
			foreach (var canvas in new[] {treeActions}.Select(tree => tree.Template.FindName("DragBetweenItemsFeedback", tree)).OfType<Canvas>())
			{
				canvas.Children.Clear();
			}
        }

        private void treeFavorites_ItemPrepared(object sender, Telerik.Windows.Controls.RadTreeViewItemPreparedEventArgs e)
        {
            e.PreparedItem.DragOver += PreparedItem_DragOver;
            e.PreparedItem.Drop += PreparedItem_Drop;
            e.PreparedItem.AllowDrop = true;
        }

        private void PreparedItem_Drop(object sender, System.Windows.DragEventArgs e)
        {
            var dataObj = e.Data as DataObject;
            if (dataObj != null && dataObj.ContainsFileDropList())
            {
                var items = dataObj.GetFileDropList();
                foreach (string item in items)
                {
                    // GetAttributes throws if the dropped path no longer exists. Directories are
                    // skipped, so only files become open-file tasks.
                    FileAttributes attr = File.GetAttributes(item);
                    // detect whether its a directory or file 
                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        continue;
                    }
                    var tvi = sender as RadTreeViewItem;
					if (tvi != null)
					{
						var favoritesManagerNodeViewModel = tvi.DataContext as FavoritesManagerNodeViewModel;
						var openFileVM = viewModel.CreateNodeForOpenFileTask(item);
						// Dropped on a group, the file is added inside it. Dropped on a task, it
						// is inserted after that task.
						if (favoritesManagerNodeViewModel.IsFolder)
						{
							viewModel.CopyFromActionsToFavorites(openFileVM, favoritesManagerNodeViewModel);
						}
						else
						{
							viewModel.CopyFromActionsToFavoritesAfterDestination(openFileVM, favoritesManagerNodeViewModel);
						}
                        e.Handled = true;
					}
                }
            }
        }

        private void PreparedItem_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            var treeItem = sender as RadTreeViewItem;
            if (treeItem != null)
            {
                // Hovering with an external drag selects and expands the item, which shows where
                // the file will land and opens collapsed groups.
                if (!treeItem.IsSelected)
                {
                    treeItem.IsSelected = true;
                    treeItem.IsExpanded = true;
                }
            }
            // Marking the event handled on every prepared item stops it from bubbling to the
            // tree's own drag handling.
            e.Handled = true;
        }

        private async void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // snag the window maximized state
            Settings.Default.FavoritesManagerMaximized = (WindowState == WindowState.Maximized);

            // Calling Close() again below raises Closing again and re-enters this handler.
            // CloseWithoutPrompt is still false on that pass, so the prompt is skipped only if
            // IsDirty is false by then. Answering No lets the close go ahead and the unsaved
            // changes are dropped.
            if (viewModel.IsDirty && !CloseWithoutPrompt && MessageBoxResult.Yes == MessageBox.Show(Properties.Resources.CloseDirtyFavoritesPromptMessage,
                Properties.Resources.CloseDirtyFavoritesPromptTitle,
                    MessageBoxButton.YesNo,
                MessageBoxImage.Question))
            {
                // The close is cancelled before the await because the Closing event cannot wait
                // for an async save. The window closes only when SaveDataAsync returns true;
                // otherwise it stays open.
                e.Cancel = true;
                if (await viewModel.SaveDataAsync())
                {
                    Close();
                }
            }
        }

        private void OnFavoritesTreeKeyUp(object sender, KeyEventArgs e)
        {
            var treeViewModel = DataContext as FavoritesManagerViewModel;
            var element = treeFavorites.SelectedItem as FavoritesManagerNodeViewModel;
            if (element != null && treeViewModel != null && e.Key == Key.Delete)
            {
                e.Handled = true;
                // Top-level nodes have no parent and are groups. Everything below them is a task,
                // so Delete picks the matching remove command.
                if (element.Parent == null) // a group
                {
                    treeViewModel.RemoveGroupCommand.Execute(element);
                }
                else // a task
                {
                    treeViewModel.RemoveTaskCommand.Execute(element);
                }
            }
        }

        private void OnDragLeaveFavorites(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null) return;
            // Determine drop action based on drag data and destination
            options.DropAction = DropAction.None;
            var dragVisual = options.DragVisual as TreeViewDragVisual;
            if (dragVisual == null) return;
            // An empty template hides the target preview when the pointer leaves the favorites
            // tree.
            dragVisual.DropTargetTemplate = new DataTemplate();
            dragVisual.IsDropPossible = false;
        }

        // Override the default drag and drop behavior to add our specific business rules
        private void OnDragOverFavorites(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null) return;
            e.Handled = true;
            // Determine drop action based on drag data and destination
            options.DropAction = DropAction.None;
            var dragVisual = options.DragVisual as TreeViewDragVisual;
            if (dragVisual == null) return;
            // acts as a default callback for this big if statement 
            Action setDropImpossibleAction = () =>
            {
                dragVisual.DropTargetTemplate = new DataTemplate();
                dragVisual.DropActionText = null;
                dragVisual.IsDropPossible = false;
            };

            // no target... no drop operations
            if (options.DragSourceItem == null ||
                options.DropTargetItem == null)
            {
                setDropImpossibleAction.Invoke();
                return;
            }
            var src = options.DragSourceItem.DataContext as FavoritesManagerNodeViewModel;
            var dest = options.DropTargetItem.DataContext as FavoritesManagerNodeViewModel;
            // don't allow dropping inside a task
            if (src == null || dest == null || (dest.Children.Count == 0 && dest.Parent != null && options.DropPosition == DropPosition.Inside ))
            {
                setDropImpossibleAction.Invoke();
                return;
            }
            if (options.DragSourceItem.ParentTreeView == treeActions)
            {
                // dragging from actions
                if (!AdjustDragIndicatorDraggingFromActions(src, dest, options, dragVisual))
                {
                    setDropImpossibleAction.Invoke();
                }
            }
            else
            {
                // dragging from favorites
                if (!AdjustDragIndicatorDraggingFromFavorites(src, dest, options, dragVisual))
                {
                    setDropImpossibleAction.Invoke();
                }
            }
        }

        // Override the default drag and drop behavior to add our specific business rules
        private void OnDragOverActions(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null) return;
            e.Handled = true;
            // Determine drop action based on drag data and destination
            options.DropAction = DropAction.None;
            var dragVisual = options.DragVisual as TreeViewDragVisual;
            if (dragVisual == null) return;
            dragVisual.DropTargetTemplate = new DataTemplate();
            dragVisual.IsDropPossible = false;
            dragVisual.DropActionText = null;
        }

        // Override the default drag and drop behavior to add our specific business rules
        private void OnDropFavorites(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null) return;
            // DropAction is reset to None on every drop onto favorites, so the tree's built-in
            // move or copy never runs. The Completed handlers accept only None and make the change
            // through the view model instead.
            e.Handled = true;
            // Determine drop action based on drag data and destination
            options.DropAction = DropAction.None;
        }

        private void OnDragDropActionsCompleted(object sender, DragDropCompletedEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            // The operation runs only if the drag-over logic left the visual marked possible and
            // the tree did not perform its own drop. OnDragOverActions always clears
            // IsDropPossible, so drops back onto the actions tree stop here.
            if (options == null ||
                options.DropAction != DropAction.None ||
                !((TreeViewDragVisual)options.DragVisual).IsDropPossible)
            {
                return; // not valid so bail
            }

            // A failed `as` leaves the node null.
            var draggedItem = options.DragSourceItem.DataContext as FavoritesManagerNodeViewModel;
            var dropTarget = options.DropTargetItem.DataContext as FavoritesManagerNodeViewModel;

            e.Handled = true;
            switch (options.DropPosition)
            {
                case DropPosition.Inside:
                    // if dropping into a favorite group, copy it to the group
                    viewModel.CopyFromActionsToFavorites(draggedItem, dropTarget);
                    options.DropTargetItem.IsExpanded = true;
                    break;
                case DropPosition.Before:
                    // this normally wouldn't have worked because we're dragging from onto a file in an action for instance
                    // so forward the drop before along to favorites instead
                    viewModel.CopyFromActionsToFavoritesBeforeDestination(draggedItem, dropTarget);
                    break;
                case DropPosition.After:
                    // this normally wouldn't have worked because we're dragging from onto a file in an action for instance
                    // so forward the drop after along to favorites instead
                    viewModel.CopyFromActionsToFavoritesAfterDestination(draggedItem, dropTarget);
                    break;
            }
        }

        private void OnDragDropFavoritesCompleted(object sender, DragDropCompletedEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null ||
                options.DropAction != DropAction.None ||
                !((TreeViewDragVisual)options.DragVisual).IsDropPossible)
            {
                return;// not valid so bail
            }
            var draggedItem = options.DragSourceItem.DataContext as FavoritesManagerNodeViewModel;
            var dropTarget = options.DropTargetItem.DataContext as FavoritesManagerNodeViewModel;

            e.Handled = true;
            switch (options.DropPosition)
            {
                case DropPosition.Before:
                    viewModel.MoveWithinFavoritesBeforeDestination(draggedItem, dropTarget);
                    break;
                case DropPosition.After:
                    viewModel.MoveWithinFavoritesAfterDestination(draggedItem, dropTarget);
                    break;
                case DropPosition.Inside:
                    viewModel.MoveWithinFavorites(draggedItem, dropTarget);
                    options.DropTargetItem.IsExpanded = true;
                    break;
            }
        }

        private bool AdjustDragIndicatorDraggingFromActions(
            FavoritesManagerNodeViewModel src,
            FavoritesManagerNodeViewModel dest, 
            TreeViewDragDropOptions options,
            TreeViewDragVisual dragVisual)
        {
            // the only thing we can drag from actions is a task
            if (src.IsFolder)
            {
                return false;
            }

            var preposition = string.Empty;
            switch (options.DropPosition)
            {
                case DropPosition.Before:
                    // Before and After are allowed only next to a task, meaning a node with a
                    // parent and no children.
                    if (dest.Children.Count > 0 || dest.Parent == null)
                    {
                        // not a task
                        return false;
                    }
                    preposition = "before";
                    break;
                case DropPosition.After:
                    if (dest.Children.Count > 0 || dest.Parent == null)
                    {
                        // not a task
                        return false;
                    }
                    preposition = "after";
                    break;
                case DropPosition.Inside:
                    // can always drop inside target group in favorites
                    dragVisual.IsDropPossible = true;
                    options.DropAction = DropAction.Move;
                    preposition = "to";
                    break;
                default:
                    return false;
            }

            // The result reads, for example, "Add before Invoices" or "Add to Invoices", depending
            // on the position and the target name.
            dragVisual.DropActionText = "Add " + preposition + " " + dest.DisplayName;
            return true;
        }

        private bool AdjustDragIndicatorDraggingFromFavorites(
            FavoritesManagerNodeViewModel src,
            FavoritesManagerNodeViewModel dest,
            TreeViewDragDropOptions options,
            TreeViewDragVisual dragVisual)
        {
            switch (options.DropPosition)
            {
                case DropPosition.Before:
                    dragVisual.DropActionText = "Drop Before " + dest.DisplayName;
                    break;
                case DropPosition.After:
                    dragVisual.DropActionText = "Drop After " + dest.DisplayName;
                    break;
                case DropPosition.Inside:
                    dragVisual.DropActionText = "Drop Inside " + dest.DisplayName;
                    break;
            }

            // you can't drop onto yourself
            if (src == dest || src.Parent == dest)
            {
                dragVisual.DropActionText = null;
                return false;
            }
            // all of the favorites group items go between the separators in the list (the bottom area)
            if (src.Parent == null)
            {
                // dragging from the top-level list

                // if dropping onto the top-level list (not onto a group) and the names differ
                // allow it to go there
                if (dest.Parent == null && src.DisplayName != dest.DisplayName && 
                    options.DropPosition != DropPosition.Inside)
                {
                    options.DropAction = DropAction.Copy;
                    dragVisual.IsDropPossible = true;
                }
                else
                {
                    dragVisual.DropActionText = null;
                    return false;
                }
            }
            else
            {
                // dragging from inside a group
                // if dropping onto a list item item that's not within a group ignore it
                if (dest.Parent == null && options.DropPosition != DropPosition.Inside)
                {
                    dragVisual.DropActionText = null;
                    return false;
                }
                // otherwise if the group we're moving from doesn't match the group
                // we're hovering over allow it to drop there
                if (src.Parent.DisplayName != dest.DisplayName)
                {
                    options.DropAction = DropAction.Copy;
                    dragVisual.IsDropPossible = true;
                }
            }
            return true;
        }

        private void OnApplicationsLoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            var item = e.OriginalSource as RadTreeViewItem;
            if (item == null) return;
            var itemViewModel = item.Item as FavoritesManagerNodeViewModel;
            if (itemViewModel == null) return;
            // This local reads DataContext and hides the field of the same name. The handler does
            // nothing if the DataContext is not the view model.
            var viewModel = DataContext as FavoritesManagerViewModel;
            if (viewModel == null) return;
            viewModel.LoadFolderChildren(itemViewModel);
            // The event is marked handled only after the children were requested, so unresolved
            // items fall through to other handlers.
            e.Handled = true;
        }

        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            new WindowsHelp().ShowHelp(viewModel.HelpFile, viewModel.HelpTopic);
        }

	}
}
