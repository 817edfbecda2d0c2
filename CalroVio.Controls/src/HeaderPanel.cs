/*
 * A content control that adds a Header property, any object and null by default, alongside its
 * Content, and takes its look from the default style keyed to its own type.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace CalroVio.Controls
{
    public class HeaderPanel:ContentControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(HeaderPanel), new PropertyMetadata(null));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        


        public HeaderPanel()
        {
            DefaultStyleKey = typeof(HeaderPanel);
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }        

        private ICommand tits;

    }
}
