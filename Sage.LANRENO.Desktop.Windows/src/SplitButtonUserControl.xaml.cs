using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Sage.LANRENO.Desktop.Windows
{
    /// <summary>
    /// A button with a drop-down arrow; the commands come from the DataContext.
    /// </summary>
    public partial class SplitButtonUserControl : UserControl
    {
        public SplitButtonUserControl()
        {
            InitializeComponent();
        }

        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = DropDownButton.ContextMenu;
            menu.DataContext = DataContext;
            menu.PlacementTarget = DropDownButton;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
        }
    }
}
