using System;
using System.Windows;
using System.Windows.Controls;

namespace Sage.LANRENO.AccountingUI.CustomControls
{
    /// <summary>
    /// A small modal prompt for one line of text. ShowDialog() returns true when the user accepts
    /// a value the validator (if any) calls valid; Value then holds the text.
    /// </summary>
    public partial class InputBox : Window
    {
        private readonly Func<string, Tuple<bool, string, string>> validator;

        public InputBox(string title, string value, int maxLength)
            : this(title, value, maxLength, null)
        {
        }

        /// <param name="maxLength">maximum text length; 0 or less means no limit</param>
        /// <param name="validator">runs whenever the value changes; returns (valid, message, title)</param>
        public InputBox(string title, string value, int maxLength, Func<string, Tuple<bool, string, string>> validator)
        {
            this.validator = validator;
            InitializeComponent();
            Title = title;
            txtValue.MaxLength = Math.Max(maxLength, 0);
            txtValue.Text = value ?? string.Empty;
            // An empty start value raises no TextChanged, so the validator is asked here too.
            OnValueChanged(txtValue, null);
        }

        /// <summary>Text shown above the text box; none when empty.</summary>
        public string Label
        {
            get { return lblLabel.Text; }
            set
            {
                lblLabel.Text = value;
                lblLabel.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>The text as typed.</summary>
        public string Value
        {
            get { return txtValue.Text; }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            txtValue.Focus();
            txtValue.SelectAll();
        }

        private void OnValueChanged(object sender, TextChangedEventArgs e)
        {
            // OK is refused while the validator calls the value invalid; its message (headed by its
            // title) is shown under the text box.
            var result = validator == null ? null : validator(txtValue.Text);
            bool valid = result == null || result.Item1;
            btnOK.IsEnabled = valid;
            txtError.Text = valid ? string.Empty
                : string.IsNullOrEmpty(result.Item3) ? result.Item2 : result.Item3 + ": " + result.Item2;
            txtError.Visibility = string.IsNullOrEmpty(txtError.Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
