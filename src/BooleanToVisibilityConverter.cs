/*
 * Maps a boolean to Visibility and back for WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TestConnectAI
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-true value, including null, gives Collapsed, never Hidden.
            if (value is bool isVisible && isVisible)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both convert back to false.
            if (value is Visibility visibility && visibility == Visibility.Visible)
                return true;
            else
                return false;
        }
    }
}
