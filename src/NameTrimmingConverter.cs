/*
 * One-way WPF converter that shortens long names for display.
 */
using System;
using System.Windows.Data;

namespace TestConnectAI
{
    public class NameTrimmingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string name = value as string;
            // A 35-character name becomes its first 30 characters plus "...", 33 in all. Names of
            // 30 characters or fewer, empty strings and null pass through, and a non-string value
            // becomes null.
            if (!string.IsNullOrEmpty(name) && name.Length > 30)
            {
                return name.Substring(0, 30) + "..."; // Обрезаем строку до 30 символов
            }
            return name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always throws, so a binding using this converter must not write back.
            throw new NotSupportedException();
        }
    }
}
