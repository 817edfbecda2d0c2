/*
 * A step with a number, a message and a completion flag. ContinueCommand runs OnContinue, which
 * raises the Continue event when it has handlers. ContinueCommandValidate, passed as the command's
 * second delegate, returns true unless a subclass overrides it.
 */
using System.Windows;

namespace CalroVio.Model.Welcome
{
    public class StepModel : Model
    {
        #region Events
        public event RoutedEventHandler Continue;
        #endregion

        #region Public Properties
        /// <summary>
        /// Step and Message raise no change notices, so later changes to them don't reach existing
        /// bindings.
        /// </summary>
        public int Step { get; set; }
        public string Message { get; set; }

        private bool _IsComplete;
        public bool IsComplete
        {
            get { return _IsComplete; }
            set { _IsComplete = value;
            RaisePropertyChanged("IsComplete");
            }
        }
        #endregion

        #region Constructors
        public StepModel()
        {
            this.ContinueCommand = new DelegateCommand(this.OnContinue, this.ContinueCommandValidate);
        }
        #endregion

        #region Commands
        public DelegateCommand ContinueCommand{get;set;}
        #endregion

        #region Virtual Methods
        public virtual void OnContinue(object param)
        {
            if (this.Continue != null)
            {
                this.Continue(this, new RoutedEventArgs());
            }
        }

        public virtual bool ContinueCommandValidate(object param)
        {
            return true;
        }
        #endregion
    }
}
