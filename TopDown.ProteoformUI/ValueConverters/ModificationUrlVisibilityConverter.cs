/*
 * Serves as a one-way binding converter whose Convert returns Collapsed for every input, ignoring
 * the value, target type and parameter.
 */
using System.Windows;
using System.Windows.Data;

namespace TopDown.ProteoformUI.ValueConverters
{
    public class ModificationUrlVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
