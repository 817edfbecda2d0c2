/*
 * A content control that adds a string Message dependency property, null by default, and takes its
 * look from the default style keyed to its own type.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;


namespace CalroVio.Controls
{
    public class AlertMessage:ContentControl
    {

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(AlertMessage), new PropertyMetadata(null));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        

        public AlertMessage()
        {
            // Without this key the control would use the default style of ContentControl.
            DefaultStyleKey=typeof(AlertMessage);
        }

       
    }



     
}
