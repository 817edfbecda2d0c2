using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalroVio.Host.Views
    {
    /// <summary>
    /// a Step Control.
    /// </summary>
    public class StepControl : ContentControl
        {
        /// <summary>
        /// The step property.
        /// </summary>
        public static readonly DependencyProperty StepProperty =

            DependencyProperty.Register("Step", typeof(string), typeof(StepControl),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// The message property.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(StepControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The is complete property.
        /// </summary>
        public static readonly DependencyProperty IsCompleteProperty =
            DependencyProperty.Register("IsComplete", typeof(bool), typeof(StepControl), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the step.
        /// </summary>
        /// <value>The step.</value>
        public string Step
            {
            // Step defaults to an empty string, not null, so bindings see text even when no step
            // is set.
            get { return (string)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
            }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
            {
            // Message also defaults to an empty string through its property metadata.
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
            }

        /// <summary>
        /// Gets or sets the is complete.
        /// </summary>
        /// <value>The is complete.</value>
        public bool IsComplete
            {
            // IsComplete starts false; going through GetValue and SetValue keeps the value
            // styleable, bindable and animatable as a dependency property.
            get { return (bool)GetValue(IsCompleteProperty); }
            set { SetValue(IsCompleteProperty, value); }
            }
        }
    }
