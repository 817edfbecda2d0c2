/*
 * Converts between a CurrentView value and a bool by comparing the value with the view named in
 * the converter parameter; Enum.Parse throws if the parameter names no CurrentView member.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace CalroVio.Model.Converters
{
    public class CurrentViewConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((CurrentView)Enum.Parse(typeof(CurrentView), parameter.ToString()) ==
                    (CurrentView)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is not read, so any call returns the view named by parameter.
            return Enum.Parse(typeof(CurrentView), parameter.ToString());
        }
        #endregion
    }
}
