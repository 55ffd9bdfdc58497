using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sage.LANRENO.Shell.Events;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// Lets the user pick the rows of a tsRange lookup; the rows already chosen start selected.
    /// </summary>
    internal partial class RangesWindow : Window
    {
        public RangesWindow(OpenRangesWindowEventArguments args)
        {
            InitializeComponent();
            DataContext = args;
            List<SelectionItem> items = args.AvailableSelections.ToList();
            SelectedIDs = (args.SelectedItemValues ?? Enumerable.Empty<string>()).ToList();
            SelectionsList.ItemsSource = items;
            foreach (SelectionItem item in items.Where(i => SelectedIDs.Contains(i.ID)))
            {
                SelectionsList.SelectedItems.Add(item);
            }
        }

        /// <summary>The IDs of the chosen rows.</summary>
        public List<string> SelectedIDs { get; private set; }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedIDs = SelectionsList.SelectedItems.Cast<SelectionItem>().Select(i => i.ID).ToList();
            DialogResult = true;
        }
    }
}
