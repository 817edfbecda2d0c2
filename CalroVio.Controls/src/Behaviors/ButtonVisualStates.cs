/*
 * Defines an attached boolean property, EnableVisualStates, that any DependencyObject can carry,
 * read and written through the static Get and Set accessors.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CalroVio.Controls.Behaviors
{
    public class ButtonVisualStates
    {
    
        /// <summary>
        /// Defaults to false; each change of value on an element calls
        /// OnEnableVisualStatesPropertyChanged with that element and the old and new values.
        /// </summary>
        public static readonly DependencyProperty EnableVisualStatesProperty =
            DependencyProperty.RegisterAttached("EnableVisualStates", typeof(bool), typeof(ButtonVisualStates), new PropertyMetadata(false, new PropertyChangedCallback(OnEnableVisualStatesPropertyChanged)));

        public static bool GetEnableVisualStates(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableVisualStatesProperty);
        }

        public static void SetEnableVisualStates(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableVisualStatesProperty, value);
        }

        protected static void OnEnableVisualStatesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            
        }

    }
}
