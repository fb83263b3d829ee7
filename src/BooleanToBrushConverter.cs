/*
 * Turns a bound boolean into a brush for one-way WPF bindings. True uses TrueBrush and anything
 * else uses FalseBrush, with fallbacks when those are not set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace TestConnectAI
{
    public class BooleanToBrushConverter : IValueConverter
    {
        public Brush TrueBrush { get; set; }
        public Brush FalseBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value falls into the false branch.
            if (value is bool boolValue && boolValue)
            {
                return TrueBrush ?? Brushes.Green;
            }
            else
            {
                return FalseBrush ?? Brushes.White;
            }
        }

        /// <summary>
        /// The binding must be one-way, because converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
