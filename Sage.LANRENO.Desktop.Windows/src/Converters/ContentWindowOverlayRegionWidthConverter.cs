using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sage.LANRENO.Desktop.Windows.Converters
{
    public class ContentWindowOverlayRegionWidthConverter : IMultiValueConverter
    {
        public ContentWindowOverlayRegionWidthConverter() // for xaml to instantiate the object
        {
            
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            if (values.Length != 3)
            {
                throw new ArgumentException("Must specify three values.", nameof(values));
            }

            // All three bindings must have resolved; a missing value throws instead of yielding a
            // width.
            if (values[0] == null || values[1] == null || values[2] == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            //if visible, calculate the width, otherwise return 0
            return (System.Windows.Visibility)values[0] == System.Windows.Visibility.Visible ?
                    Math.Max(double.Parse(values[1].ToString()) - double.Parse(values[2].ToString()) - 2 * 2 - 1, 0) : // here we need to subtract actual gap between child and parent window (because window width has extra gap)
                    0d;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
