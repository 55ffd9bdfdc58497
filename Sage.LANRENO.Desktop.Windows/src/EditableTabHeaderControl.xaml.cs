using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sage.LANRENO.Desktop.Windows
{
    /// <summary>
    /// Tab header showing the tab's (truncated) header text; in edit mode a text box edits the full
    /// text. Enter or leaving the box keeps a non-empty edit, Escape drops it.
    /// </summary>
    public partial class EditableTabHeaderControl : UserControl
    {
        public EditableTabHeaderControl()
        {
            InitializeComponent();
        }

        public void SetEditMode(bool editMode)
        {
            if (editMode)
            {
                HeaderTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            }
            HeaderTextBlock.Visibility = editMode ? Visibility.Collapsed : Visibility.Visible;
            HeaderTextBox.Visibility = editMode ? Visibility.Visible : Visibility.Collapsed;
            // Above the tab's drag thumb while editing, so the box takes the mouse too.
            Panel.SetZIndex(this, editMode ? 1 : 0);
            if (editMode)
            {
                HeaderTextBox.Focus();
                HeaderTextBox.SelectAll();
            }
        }

        private void EndEdit(bool keep)
        {
            if (HeaderTextBox.Visibility != Visibility.Visible)
            {
                return;
            }
            // An empty header is not kept.
            if (keep && !string.IsNullOrWhiteSpace(HeaderTextBox.Text))
            {
                HeaderTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
            SetEditMode(false);
        }

        private void HeaderTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                EndEdit(e.Key == Key.Enter);
                e.Handled = true;
            }
        }

        private void HeaderTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            EndEdit(true);
        }
    }
}
