// Stand-in for Telerik UI for WPF's tree view (Telerik.Windows.Controls.RadTreeView) and the
// Telerik XAML namespace, built on the WPF TreeView. It raises what its callers handle: ItemPrepared
// for each item container, LoadOnDemand (when IsLoadOnDemandEnabled) for a shown item that has no
// children yet, and drag and drop (when IsDragDropEnabled) of its items through the DragDropManager
// events with TreeViewDragDropOptions in the payload.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public static readonly RoutedEvent LoadOnDemandEvent = EventManager.RegisterRoutedEvent(
            "LoadOnDemand", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(RadTreeView));

        private Point dragStart;
        private RadTreeViewItem dragItem;

        public RadTreeView()
        {
            AllowDrop = true;
            // Item handlers may mark the native drag events handled; the tree still turns them into
            // the DragDropManager events.
            AddHandler(System.Windows.DragDrop.DragOverEvent, new System.Windows.DragEventHandler(OnNativeDrag), true);
            AddHandler(System.Windows.DragDrop.DropEvent, new System.Windows.DragEventHandler(OnNativeDrag), true);
            AddHandler(System.Windows.DragDrop.DragLeaveEvent, new System.Windows.DragEventHandler(OnNativeDrag), true);
        }

        public event EventHandler<RadTreeViewItemPreparedEventArgs> ItemPrepared;

        /// <summary>Whether its items can be dragged; off by default.</summary>
        public bool IsDragDropEnabled { get; set; }

        /// <summary>Whether LoadOnDemand is raised; off by default.</summary>
        public bool IsLoadOnDemandEnabled { get; set; }

        /// <summary>Raised on an item (OriginalSource) that is shown and has no children yet.</summary>
        public event EventHandler<RadRoutedEventArgs> LoadOnDemand
        {
            add { AddHandler(LoadOnDemandEvent, value); }
            remove { RemoveHandler(LoadOnDemandEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            OnItemPrepared((RadTreeViewItem)element);
        }

        internal void OnItemPrepared(RadTreeViewItem item)
        {
            ItemPrepared?.Invoke(this, new RadTreeViewItemPreparedEventArgs(item));
            if (!IsLoadOnDemandEnabled)
            {
                return;
            }
            // Asked once its bindings are in place, so a folder gets its children (and its expander)
            // as soon as it is shown.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!item.HasItems)
                {
                    item.RaiseEvent(new RadRoutedEventArgs(LoadOnDemandEvent, item));
                }
            }));
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragStart = e.GetPosition(this);
            dragItem = IsDragDropEnabled ? FindItem(e.OriginalSource as DependencyObject) : null;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragItem = null;
            }
            Vector moved = e.GetPosition(this) - dragStart;
            if (dragItem == null || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }
            var source = dragItem;
            dragItem = null;
            var data = new DataObject(TreeViewDragDropOptions.Key,
                new TreeViewDragDropOptions { DragSourceItem = source, DragVisual = new TreeViewDragVisual() });
            System.Windows.DragDrop.DoDragDrop(source, data, DragDropEffects.Move | DragDropEffects.Copy);
            source.RaiseEvent(new DragDropCompletedEventArgs(DragDropManager.DragDropCompletedEvent, data));
        }

        private void OnNativeDrag(object sender, System.Windows.DragEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options != null && e.RoutedEvent != System.Windows.DragDrop.DragLeaveEvent)
            {
                options.DropTargetItem = FindItem(e.OriginalSource as DependencyObject);
                if (options.DropTargetItem != null)
                {
                    options.DropPosition = GetDropPosition(options.DropTargetItem, e);
                }
            }
            RoutedEvent routedEvent = e.RoutedEvent == System.Windows.DragDrop.DropEvent ? DragDropManager.DropEvent
                : e.RoutedEvent == System.Windows.DragDrop.DragLeaveEvent ? DragDropManager.DragLeaveEvent
                : DragDropManager.DragOverEvent;
            RaiseEvent(new Telerik.Windows.DragDrop.DragEventArgs(routedEvent, e.Data));
            if (options != null)
            {
                var visual = options.DragVisual as TreeViewDragVisual;
                e.Effects = visual != null && visual.IsDropPossible ? DragDropEffects.Move : DragDropEffects.None;
                e.Handled = true;
            }
        }

        private static DropPosition GetDropPosition(RadTreeViewItem item, System.Windows.DragEventArgs e)
        {
            // Top quarter of the item's header: before it; bottom quarter: after it; else inside it.
            var header = (item.Template == null ? null : item.Template.FindName("PART_Header", item) as FrameworkElement) ?? item;
            double y = e.GetPosition(header).Y;
            double height = header.ActualHeight;
            return y < height / 4 ? DropPosition.Before : y > height * 3 / 4 ? DropPosition.After : DropPosition.Inside;
        }

        private static RadTreeViewItem FindItem(DependencyObject element)
        {
            while (element != null && !(element is RadTreeViewItem))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return (RadTreeViewItem)element;
        }
    }

    public class RadTreeViewItemPreparedEventArgs : EventArgs
    {
        public RadTreeViewItemPreparedEventArgs(RadTreeViewItem preparedItem)
        {
            PreparedItem = preparedItem;
        }

        public RadTreeViewItem PreparedItem { get; private set; }
    }
}
