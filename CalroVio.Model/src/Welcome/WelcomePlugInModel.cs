namespace CalroVio.Model.Welcome
{
    /// <summary>
   /// User is prompted to program expert mode and attach the vario
   /// </summary>
    public class WelcomePlugInModel : StepModel
    {

        public WelcomePlugInModel()
        {
            // The handler refreshes the continue command when the app model or its device model
            // (attach and removal) changes.
            ModelLocator.Instance.AppViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AppViewModel_PropertyChanged);
            ModelLocator.Instance.AppViewModel.DeviceModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AppViewModel_PropertyChanged);
        }

        private bool _IsUserAnExpert;

        void AppViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.ContinueCommand.RaiseCanExecuteChanged();
        }

        public override bool ContinueCommandValidate( object param )
        {
            // Continue is allowed once the user says they are an expert or the device is attached.
            return this.IsUserAnExpert || ModelLocator.Instance.AppViewModel.DeviceModel.IsDeviceAttached;
        }


        public bool IsUserAnExpert
        {
            get
            {
                return _IsUserAnExpert;
            }
            set
            {
                _IsUserAnExpert = value;
                RaisePropertyChanged( "IsUserAnExpert" );
                // The command state is raised again here because the continue rule reads this
                // property.
                this.ContinueCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
