// Stand-in for Dragablz's item callback types (Dragablz.ItemActionCallback and
// ItemActionCallbackArgs<TOwner>): a callback about one tab of an owner control, which may cancel
// the action.
using System.Windows;

namespace Dragablz
{
    public delegate void ItemActionCallback(ItemActionCallbackArgs<TabablzControl> args);

    public class ItemActionCallbackArgs<TOwner> where TOwner : FrameworkElement
    {
        public ItemActionCallbackArgs(TOwner owner, DragablzItem dragablzItem)
        {
            Owner = owner;
            DragablzItem = dragablzItem;
        }

        public TOwner Owner { get; private set; }

        public DragablzItem DragablzItem { get; private set; }

        public bool IsCancelled { get; private set; }

        public void Cancel()
        {
            IsCancelled = true;
        }
    }
}
