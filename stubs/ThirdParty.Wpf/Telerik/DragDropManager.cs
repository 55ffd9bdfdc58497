// Stand-in for Telerik UI for WPF's drag-and-drop manager (Telerik.Windows.DragDrop): attached routed
// events DragOver, Drop, DragLeave and DragDropCompleted (raised by the RadTreeView stand-in), their
// arguments, and DragDropPayloadManager reading a format out of the dragged data object.
using System;
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    public static class DragDropManager
    {
        public static readonly RoutedEvent DragOverEvent = EventManager.RegisterRoutedEvent(
            "DragOver", RoutingStrategy.Bubble, typeof(EventHandler<DragEventArgs>), typeof(DragDropManager));
        public static readonly RoutedEvent DropEvent = EventManager.RegisterRoutedEvent(
            "Drop", RoutingStrategy.Bubble, typeof(EventHandler<DragEventArgs>), typeof(DragDropManager));
        public static readonly RoutedEvent DragLeaveEvent = EventManager.RegisterRoutedEvent(
            "DragLeave", RoutingStrategy.Bubble, typeof(EventHandler<DragEventArgs>), typeof(DragDropManager));
        public static readonly RoutedEvent DragDropCompletedEvent = EventManager.RegisterRoutedEvent(
            "DragDropCompleted", RoutingStrategy.Bubble, typeof(EventHandler<DragDropCompletedEventArgs>), typeof(DragDropManager));

        public static void AddDragOverHandler(DependencyObject element, EventHandler<DragEventArgs> handler, bool handledEventsToo)
        {
            ((UIElement)element).AddHandler(DragOverEvent, handler, handledEventsToo);
        }

        public static void AddDropHandler(DependencyObject element, EventHandler<DragEventArgs> handler, bool handledEventsToo)
        {
            ((UIElement)element).AddHandler(DropEvent, handler, handledEventsToo);
        }

        public static void AddDragLeaveHandler(DependencyObject element, EventHandler<DragEventArgs> handler, bool handledEventsToo)
        {
            ((UIElement)element).AddHandler(DragLeaveEvent, handler, handledEventsToo);
        }

        public static void AddDragDropCompletedHandler(DependencyObject element, EventHandler<DragDropCompletedEventArgs> handler, bool handledEventsToo)
        {
            ((UIElement)element).AddHandler(DragDropCompletedEvent, handler, handledEventsToo);
        }
    }

    public class DragEventArgs : RoutedEventArgs
    {
        public DragEventArgs(RoutedEvent routedEvent, object data)
            : base(routedEvent)
        {
            Data = data;
        }

        /// <summary>The dragged data object.</summary>
        public object Data { get; private set; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((EventHandler<DragEventArgs>)genericHandler)(genericTarget, this);
        }
    }

    public class DragDropCompletedEventArgs : DragEventArgs
    {
        public DragDropCompletedEventArgs(RoutedEvent routedEvent, object data)
            : base(routedEvent, data)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((EventHandler<DragDropCompletedEventArgs>)genericHandler)(genericTarget, this);
        }
    }

    public static class DragDropPayloadManager
    {
        /// <summary>The data stored under the format, or null when the object holds none.</summary>
        public static object GetDataFromObject(object data, string format)
        {
            var dataObject = data as IDataObject;
            return dataObject != null && dataObject.GetDataPresent(format) ? dataObject.GetData(format) : null;
        }
    }
}
