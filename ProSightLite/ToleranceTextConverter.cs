using System;
using System.Globalization;
using System.Windows.Data;
using TopDown;

namespace ProSightLite
{
    /// <summary>
    /// Shows a tolerance as its text form, as "10ppm" or "0.02Da", and reads the text back with
    /// Tolerance.Create. Text that can't be read throws FormatException, so a binding with
    /// ValidatesOnExceptions shows it as an error and leaves the source value unchanged.
    /// </summary>
    public class ToleranceTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Tolerance.Create(value as string);
        }
    }
}
