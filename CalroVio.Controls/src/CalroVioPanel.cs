/*
 * A content control with an extra DisabledContent property that keeps its visual state in step
 * with IsEnabled. Applying the template sets the state without animation, and every later enable
 * or disable moves to Disabled or Normal with transitions; the template decides what each state
 * shows.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalroVio.Controls
{
    public class CalroVioPanel:ContentControl
    {
        public static readonly DependencyProperty DisabledContentProperty =
            DependencyProperty.Register("DisabledContent", typeof(object), typeof(CalroVioPanel), new PropertyMetadata(null));

        public object DisabledContent
        {
            get { return GetValue(DisabledContentProperty); }
            set { SetValue(DisabledContentProperty, value); }
        }

        public CalroVioPanel()
        {
            DefaultStyleKey = typeof(CalroVioPanel);
            IsEnabledChanged += new DependencyPropertyChangedEventHandler(CalroVioPanel_IsEnabledChanged);            
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Set here because the template's states exist only once it is applied; no transition,
            // so the first look appears at once.
            UpdateStates(false);                        
        }

        void CalroVioPanel_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateStates(true);
        }

        public void UpdateStates(bool useTransitions)
        {
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else
            {                
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }
        }  
    }
}
