/*
 * A one-way WPF converter that yields true only when the device is attached and the bound value is
 * true. ConvertBack is not supported.
 */
using System;
using System.Windows.Data;

namespace CalroVio.Model.Converters
{
    public class ConnectedToTrueConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Because && short-circuits, the bool cast only runs while a device is attached.
            return ModelLocator.Instance.AppViewModel.DeviceModel.IsDeviceAttached && ( bool )value;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
