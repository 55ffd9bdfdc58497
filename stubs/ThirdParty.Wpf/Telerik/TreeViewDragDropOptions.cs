// Stand-in for Telerik UI for WPF's tree drag payload (Telerik.Windows.Controls.TreeView): the options
// a RadTreeView drag carries (source and target item, drop position, drop action, drag visual) and the
// drag visual's state. The RadTreeView stand-in shows IsDropPossible as the drag cursor.
using System.Windows;

namespace Telerik.Windows.Controls.TreeView
{
    public enum DropAction
    {
        None,
        Move,
        Copy
    }

    public enum DropPosition
    {
        Before,
        After,
        Inside
    }

    public class TreeViewDragDropOptions
    {
        /// <summary>Format under which the options lie in the dragged data object.</summary>
        public const string Key = "TreeViewDragDropOptions";

        public DropAction DropAction { get; set; }

        public object DragVisual { get; set; }

        public RadTreeViewItem DragSourceItem { get; set; }

        public RadTreeViewItem DropTargetItem { get; set; }

        public DropPosition DropPosition { get; set; }
    }

    public class TreeViewDragVisual
    {
        public DataTemplate DropTargetTemplate { get; set; }

        public string DropActionText { get; set; }

        public bool IsDropPossible { get; set; }
    }
}
