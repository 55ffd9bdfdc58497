using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Sage.LANRENO.MvvmInfrastructure.Commands;

namespace Sage.LANRENO.Desktop.Windows
{
    public partial class DropDownListUserControl : UserControl
    {
        RelayCommand _cmdSelectItemCommand = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownListUserControl"/> class.
        /// </summary>
        public DropDownListUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Occurs when [item selected].
        /// </summary>
        public event EventHandler<object> ItemSelected;

        /// <summary>
        /// Occurs when [close item].
        /// </summary>
        public event EventHandler<object> CloseItem;


        /// <summary>
        /// The items property
        /// </summary>
        public static readonly DependencyProperty M_dpItems =
            DependencyProperty.Register("Items", typeof(object),
                typeof(DropDownListUserControl));

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public object Items
        {
            // Items is typed as object so the ItemsControl's ItemsSource binding can take any
            // sequence; a value that is not enumerable fails at binding time, not here.
            get { return GetValue(M_dpItems); }
            set { SetValue(M_dpItems, value); }
        }

        /// <summary>
        /// The item text property name
        /// </summary>
        public static readonly DependencyProperty M_dpItemTextPropertyName =
            DependencyProperty.Register("ItemTextPropertyName", typeof(string),
                typeof(DropDownListUserControl));


        /// <summary>
        /// Gets or sets the name of the item text property.
        /// </summary>
        /// <value>
        /// The name of the item text property.
        /// </value>
        public string ItemTextPropertyName
        {
            // The as cast returns null when the property is unset.
            get { return GetValue(M_dpItemTextPropertyName) as string; }
            set { SetValue(M_dpItemTextPropertyName, value); }
        }

        /// <summary>
        /// Gets the select item command.
        /// </summary>
        /// <value>
        /// The select item command.
        /// </value>
        public RelayCommand SelectItemCommand
        {
            get
            {
                // The command is built once on first read and reused, so the XAML binding in every
                // item row shares one instance. Its can-execute always returns true.
                return _cmdSelectItemCommand ?? (_cmdSelectItemCommand = new RelayCommand(
                    o =>
                    {
                        // Selection is only forwarded when something has subscribed; with no
                        // handler the click does nothing.
                        if (ItemSelected != null)
                            ItemSelected(this, o);
                    },
                    o => true));
            }
        }

        /// <summary>
        /// The get drop down button popup placement method CallbackOnPopupPositionChange callback.
        /// </summary>
        /// <param name="sizePopup">Popup size</param>
        /// <param name="sizeTarget">Target size</param>
        /// <param name="ptOffset">Offset value (not used)</param>
        /// <returns>Popup placements</returns>
        public CustomPopupPlacement[] GetDropDownSubmenuPopupPlacement(Size sizePopup, Size sizeTarget, Point ptOffset)
        {
            return new CustomPopupPlacement[] {
                new CustomPopupPlacement() {
                    // The popup's right edge lines up with the target's right edge and its top
                    // sits at the target's bottom. Example: target 100x30, popup 160 wide gives
                    // (-60, 30), so the popup extends 60 to the left.
                    Point  = new Point(sizeTarget.Width - sizePopup.Width, sizeTarget.Height)
                }
            };
        }

        private void CloseButton_Click(object sender, RoutedEventArgs args)
        {
            var btn = sender as Button;
            // The close button's DataContext is the item of its row. A null item, or no CloseItem
            // subscriber, means nothing is raised.
            if (btn != null && btn.DataContext != null && CloseItem != null)
                CloseItem(this, btn.DataContext);
        }
    }
}
