/*
 * Modal dialog that lets the user pick either a file or a web address for a new task and give it a
 * description. The constructor keeps the URL validator and the length limits, and the picker
 * button opens a file dialog or an InputBox depending on which picker entry is selected. The
 * picker fills the shown selection text, a suggested description, SelectedValue and TaskType. OK
 * copies the edited description into SelectedDescription and reports success, so callers should
 * read the three properties only after ShowDialog returns true.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Sage.LANRENO.AccountingUI.CustomControls;
using static Sage.LANRENO.Desktop.ViewModels.ViewModelViews.AddedTask;

namespace Sage.LANRENO.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for FavoritesManagerAddTask.xaml
    /// </summary>
    public partial class FavoritesManagerAddTask
    {
        /// <summary>
        /// Handed unchanged to the InputBox so it can check the typed web address.
        /// </summary>
        private Func<string, Tuple<bool, string, string>> webValidator;
        private int maxUrlLength;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            Justification = "Prevent using null from custom slave controls from other DLLs.")]
        public FavoritesManagerAddTask(string groupName,
            Func<string, Tuple<bool, string, string>> webValidator, int maxUrlLength, int maxDescriptionLength)
        {
            if (webValidator is null)
            {
                throw new ArgumentNullException(nameof(webValidator));
            }

            // Negative limits are clamped to zero rather than rejected.
            if (maxUrlLength < 0)
            {
                maxUrlLength = 0;
            }
            if (maxDescriptionLength < 0)
            {
                maxDescriptionLength = 0;
            }

            InitializeComponent();
            this.maxUrlLength = maxUrlLength;
            this.webValidator = webValidator;
            // A null group name falls back to the literal "Group" in the resource format string.
            Title = string.Format(CultureInfo.InvariantCulture,
                Properties.Resources.AddTaskTitle, groupName ?? "Group");

            txtName.MaxLength = maxDescriptionLength;
        }

        /// <summary>
        /// These keep the values from the last successful pick, or their defaults if the user
        /// presses OK without picking anything.
        /// </summary>
        public AddedTaskType TaskType { get; private set; }
        public string SelectedValue { get; private set; }
        public string SelectedDescription { get; private set; }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults",
            Justification = "If Focus returns false, this operation is not required.")]
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            _ = lstPickerType.Focus();

            if (borderSelected.BorderBrush is LinearGradientBrush)
            {
                //the skin is for luna - don't do anything
            }
            else
            {

                // When the brush is a transparent solid colour, the content is wrapped in an inner
                // border. That border draws only top and left lines and takes over the outer
                // padding, so the spacing stays the same while the outer border gets a visible
                // brush.
                if ((borderSelected.BorderBrush as SolidColorBrush)?.Color == Colors.Transparent)
                {
                    //show the normal border
                    var thinBorder = new Border
                    {
                        Padding = borderSelected.Padding,
                        BorderThickness = new Thickness(1.0, 1.0, 0.0, 0.0),
                        BorderBrush = SystemColors.WindowFrameBrush
                    };
                    borderSelected.Padding = new Thickness(0.0);
                    borderSelected.BorderBrush = SystemColors.ActiveBorderBrush;
                    var swap = borderSelected.Child;
                    borderSelected.Child = thinBorder;
                    thinBorder.Child = swap;
                }
            }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // A true DialogResult is what makes the caller's ShowDialog report success.
            DialogResult = true;
            SelectedDescription = txtName.Text;
            Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset, so the caller's ShowDialog does not return true.
            Close();
        }

        private void OnPickerClick(object sender, RoutedEventArgs e)
        {
            if (filePicker.IsSelected)
            {
                var fd = new OpenFileDialog();
                // Cancelling leaves any earlier selection and description untouched.
                if (fd.ShowDialog() != true)
                {
                    return;
                }
                var name = fd.FileName;
                txtSelected.Text = string.Format(CultureInfo.InvariantCulture,
                    Properties.Resources.AddFileTaskPrefix, name);
                // The file name without its folder or extension becomes the suggested description,
                // for example "report" for C:\docs\report.pdf.
                txtName.Text = Path.GetFileNameWithoutExtension(name);
                SelectedValue = name;
                TaskType = AddedTaskType.File;
            }
            else
            {
                var ibox = new InputBox(Properties.Resources.AddWebTaskTitle, string.Empty, maxUrlLength, webValidator)
                {
                    Owner = this,
                };
                if (ibox.ShowDialog() != true)
                {
                    return;
                }
                var name = ibox.Value;
                txtSelected.Text = string.Format(CultureInfo.InvariantCulture,
                    Properties.Resources.AddWebTaskPrefix, name);
                txtName.Text = Path.GetFileName(name);
                SelectedValue = name;
                TaskType = AddedTaskType.Web;
            }

            // Focus and select-all let the user overwrite the suggested description by typing
            // straight away.
            _ = txtName.Focus();
            txtName.SelectAll();
        }
    }
}
