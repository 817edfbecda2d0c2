/*
 * Builds the three step models of a first-run flow with fixed numbers and messages, wires each
 * step's Continue event to a handler, and exposes the active step through CurrentStep. Each
 * assignment to CurrentStep raises a change notice through the Model base, so advancing the flow
 * is just assigning the next step object.
 */
using CalroVio.Model.Controllers;
using CalroVio.Model.Welcome;
using CalroVio.Services;
using CalroVio.Shared.Controller;
using System;

namespace CalroVio.Model
{
    /// <summary>
    /// Drives the three-step first-run flow. Each step's Continue moves CurrentStep forward.
    /// </summary>
    public class WelcomeViewModel : Model
    {
        #region Steps
        public WelcomePlugInModel Step1 {get;set;}
        public WelcomeRegisterModel Step2 { get; set; }
        public WelcomeLearnModel Step3 { get; set; }
        #endregion

        #region Class Members
        /// <summary>
        /// Holds whichever of Step1, Step2 or Step3 is active. The setter raises a notice even when
        /// the same step is assigned again.
        /// </summary>
        private StepModel _CurrentStep;
        public StepModel CurrentStep
        {
            get { return _CurrentStep; }
            set
            {
                _CurrentStep = value;
                RaisePropertyChanged("CurrentStep");
            }
        }
        #endregion

        #region Constructors
        public WelcomeViewModel()
        {
            // Plug in step
            Step1 = new WelcomePlugInModel()
            {
                Step = 1,
                Message = "Turn on the switch and plug in the USB cable."
            };

            Step2 = new WelcomeRegisterModel()
            {
                Step = 2,
                Message = "Create a CalroVio.com account. Share your flights with other pilots, anyalize your fights, unlock achievements, and more."
            };

            Step3 = new WelcomeLearnModel()
            {
                Step = 3,
                Message = "Watch the quick start video and learn how to get the most out of your vario logger."
            };

            // These are the only subscriptions. A step replaced later through its public setter
            // has no Continue handler, though the handlers still move to it because they read the
            // step properties when they run.
            Step1.Continue += Step1_Continue;
            Step2.Continue += Step2_Continue;
            Step3.Continue += Step3_Continue;

            // The flow always starts at the plug-in step.
            CurrentStep = Step1;
        }

        #region Events
        /// <summary>
        /// Continue on the last step throws, so the view must not invoke it.
        /// </summary>
        void Step3_Continue(object sender, System.Windows.RoutedEventArgs e)
        {
            throw new NotSupportedException();
        }

        void Step2_Continue(object sender, System.Windows.RoutedEventArgs e)
        {
            this.CurrentStep = this.Step3;
        }

        void Step1_Continue(object sender, System.Windows.RoutedEventArgs e)
        {
            this.CurrentStep = this.Step2;
        }
        #endregion
        #endregion
    }
}
