// Stand-in for Dragablz's tab control (Dragablz.TabablzControl) and the Dragablz XAML namespace, built
// on the WPF TabControl: its tabs are DragablzItem containers that can be dragged sideways to reorder
// (ItemsReorganized reports the new order), HeaderSuffixContent is shown after the last tab, and
// CloseItemCommand from inside a tab asks ClosingItemCallback, then removes the tab's item.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://dragablz.net/winfx/xaml/dragablz", "Dragablz")]

namespace Dragablz
{
    /// <summary>Receives the tab containers in item order, each LogicalIndex giving its new place.</summary>
    public delegate void ItemsReorganizedEventHandler(IEnumerable<DragablzItem> items);

    public class TabablzControl : TabControl
    {
        public static readonly DependencyProperty HeaderSuffixContentProperty = DependencyProperty.Register(
            "HeaderSuffixContent", typeof(object), typeof(TabablzControl));

        public static readonly DependencyProperty ClosingItemCallbackProperty = DependencyProperty.Register(
            "ClosingItemCallback", typeof(ItemActionCallback), typeof(TabablzControl));

        /// <summary>Closes the tab it is raised in.</summary>
        public static readonly RoutedCommand CloseItemCommand = new RoutedCommand("CloseItem", typeof(TabablzControl));

        private static readonly ControlTemplate DefaultTemplate = CreateTemplate();

        public TabablzControl()
        {
            Template = DefaultTemplate;
            CommandBindings.Add(new CommandBinding(CloseItemCommand, OnCloseItem));
        }

        public event ItemsReorganizedEventHandler ItemsReorganized;

        public object HeaderSuffixContent
        {
            get { return GetValue(HeaderSuffixContentProperty); }
            set { SetValue(HeaderSuffixContentProperty, value); }
        }

        /// <summary>Asked before a tab closes; it may cancel the close.</summary>
        public ItemActionCallback ClosingItemCallback
        {
            get { return (ItemActionCallback)GetValue(ClosingItemCallbackProperty); }
            set { SetValue(ClosingItemCallbackProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DragablzItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DragablzItem;
        }

        /// <summary>
        /// After a tab was dragged: each tab's LogicalIndex becomes its place by where its middle now
        /// lies, then ItemsReorganized gets the tabs in item order.
        /// </summary>
        internal void OnItemDragged()
        {
            List<DragablzItem> items = Enumerable.Range(0, Items.Count)
                .Select(i => ItemContainerGenerator.ContainerFromIndex(i)).OfType<DragablzItem>().ToList();
            List<DragablzItem> byPlace = items
                .OrderBy(item => item.TranslatePoint(new Point(item.ActualWidth / 2, 0), this).X).ToList();
            foreach (DragablzItem item in items)
            {
                item.LogicalIndex = byPlace.IndexOf(item);
            }
            ItemsReorganized?.Invoke(items);
        }

        private void OnCloseItem(object sender, ExecutedRoutedEventArgs e)
        {
            var item = ContainerFromElement(this, e.OriginalSource as DependencyObject) as DragablzItem;
            if (item == null)
            {
                return;
            }
            e.Handled = true;
            var args = new ItemActionCallbackArgs<TabablzControl>(this, item);
            ClosingItemCallback?.Invoke(args);
            if (!args.IsCancelled)
            {
                object data = ItemContainerGenerator.ItemFromContainer(item);
                if (ItemsSource is IList)
                {
                    ((IList)ItemsSource).Remove(data);
                }
                else
                {
                    Items.Remove(data);
                }
            }
        }

        // Header row (the tabs, then HeaderSuffixContent) above the selected tab's content.
        private static ControlTemplate CreateTemplate()
        {
            var tabs = new FrameworkElementFactory(typeof(StackPanel));
            tabs.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            tabs.SetValue(Panel.IsItemsHostProperty, true);
            var suffix = new FrameworkElementFactory(typeof(ContentPresenter));
            suffix.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderSuffixContentProperty));
            var header = new FrameworkElementFactory(typeof(DockPanel));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(DockPanel.LastChildFillProperty, false);
            header.AppendChild(tabs);
            header.AppendChild(suffix);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(SelectedContentProperty));
            content.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(SelectedContentTemplateProperty));
            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(header);
            root.AppendChild(content);
            return new ControlTemplate(typeof(TabablzControl)) { VisualTree = root };
        }
    }
}
