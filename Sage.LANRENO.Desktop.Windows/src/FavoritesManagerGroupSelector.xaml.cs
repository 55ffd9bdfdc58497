/*
 * Modal dialog that lets the user choose a group name from a supplied list. The caller may set
 * Value before showing it to preselect a name. On load the list is bound and Value is written into
 * the control's text. OK reads that text back into Value, so callers should use Value only when
 * ShowDialog returns true.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Sage.LANRENO.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for FavoritesManagerGroupSelector.xaml
    /// </summary>
    public partial class FavoritesManagerGroupSelector
    {
        /// <summary>
        /// Stored until the window loads, where it becomes the control's item source.
        /// </summary>
        private IList<string> itemList;

        [SuppressMessage("Microsoft.Usage", "CA1062:Validate arguments of public methods",
            Justification = "Prevent using null from editing groups only.")]
        public FavoritesManagerGroupSelector(IList<string> list)
        {
            InitializeComponent();
            itemList = list;
        }

        public string Value { get; set; }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // Whatever text the control shows is returned, even if it is empty.
            Value = lstGroups.Text;
            Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            lstGroups.ItemsSource = itemList;
            // The items are bound first, so the preset text can match an entry in the list.
            lstGroups.Text = Value;
        }
    }
}
