// Stand-in for Dragablz's tab container (Dragablz.DragablzItem), built on the WPF TabItem: a press on
// its template part PART_Thumb (a Thumb) selects the tab, dragging moves it sideways, and on release
// the owning TabablzControl works out the new order.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Dragablz
{
    public class DragablzItem : TabItem
    {
        private readonly TranslateTransform offset = new TranslateTransform();
        private Thumb thumb;

        public DragablzItem()
        {
            RenderTransform = offset;
        }

        /// <summary>Place of the tab after the last drag (set before ItemsReorganized).</summary>
        public int LogicalIndex { get; internal set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (thumb != null)
            {
                thumb.DragStarted -= OnThumbDragStarted;
                thumb.DragDelta -= OnThumbDragDelta;
                thumb.DragCompleted -= OnThumbDragCompleted;
            }
            thumb = GetTemplateChild("PART_Thumb") as Thumb;
            if (thumb != null)
            {
                thumb.DragStarted += OnThumbDragStarted;
                thumb.DragDelta += OnThumbDragDelta;
                thumb.DragCompleted += OnThumbDragCompleted;
            }
        }

        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            IsSelected = true;
        }

        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            offset.X += e.HorizontalChange;
        }

        private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            var owner = ItemsControl.ItemsControlFromItemContainer(this) as TabablzControl;
            if (owner != null && offset.X != 0)
            {
                owner.OnItemDragged();
            }
            offset.X = 0;
        }
    }
}
