/*
 * Shows an element only when the bound value's text equals the parameter's text: a value of
 * Settings with parameter "Settings" gives Visible, and anything else gives Collapsed; converting
 * back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace CalroVio.Model.Converters
{
    public class CurrentViewVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString() == parameter.ToString() ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
