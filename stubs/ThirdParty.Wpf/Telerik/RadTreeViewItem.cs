// Stand-in for Telerik UI for WPF's tree view item (Telerik.Windows.Controls.RadTreeViewItem), built
// on the WPF TreeViewItem: adds the data item it shows and the tree it belongs to.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadTreeViewItem : TreeViewItem
    {
        /// <summary>The data item this container shows; null when it is not generated for one.</summary>
        public object Item
        {
            get
            {
                ItemsControl parent = ItemsControlFromItemContainer(this);
                object item = parent == null ? null : parent.ItemContainerGenerator.ItemFromContainer(this);
                return item == DependencyProperty.UnsetValue ? null : item;
            }
        }

        public RadTreeView ParentTreeView
        {
            get
            {
                ItemsControl parent = ItemsControlFromItemContainer(this);
                while (parent is RadTreeViewItem)
                {
                    parent = ItemsControlFromItemContainer(parent);
                }
                return parent as RadTreeView;
            }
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
            ParentTreeView?.OnItemPrepared((RadTreeViewItem)element);
        }
    }
}
