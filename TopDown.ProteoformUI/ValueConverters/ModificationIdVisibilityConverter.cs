/*
 * Maps a numeric modification id to visibility for one-way bindings: values below 1 collapse the
 * element, while 1 and above show it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TopDown.ProteoformUI.ValueConverters
{
    public class ModificationIdVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert.ToInt32 turns null into 0, so a missing id collapses too; a value it cannot
            // convert throws.
            if (System.Convert.ToInt32(value) < 1)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
