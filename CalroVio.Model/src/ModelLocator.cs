/*
 * Holds one shared instance of each view model, reached through the static Instance property. The
 * static field builds the locator during type initialization, and its field initializers build the
 * login, dashboard, app, flight and settings view models in that order. Only LoginViewModel can be
 * replaced, and replacing it raises a change notice.
 */
namespace CalroVio.Model
{       
    public class ModelLocator : CalroVio.Model.Model
    {
        #region Class Members
        LoginViewModel _LoginViewModel = new LoginViewModel();
        public LoginViewModel LoginViewModel
        {
            get { return _LoginViewModel; }
            set
            {
                _LoginViewModel = value;
                RaisePropertyChanged("LoginViewModel");
            }
        }
        #endregion

        #region Public Properties
        DashboardViewModel _DashboardViewModel = new DashboardViewModel();
        public DashboardViewModel DashboardViewModel
        {
            get
            {
                return _DashboardViewModel;
            }
        }

        AppViewModel _AppViewModel = new AppViewModel();
        public AppViewModel AppViewModel
        {
            get { return _AppViewModel; }
        }

        FlightViewModel _FlightViewModel = new FlightViewModel();
        public FlightViewModel FlightViewModel
        {
            get { return _FlightViewModel; }
        }

        SettingsViewModel _SettingsViewModel = new SettingsViewModel();
        public SettingsViewModel SettingsViewModel
        {
            get { return _SettingsViewModel; }
        }

        #region Singleton        
        /// <summary>
        /// Instance stays null until this constructor returns, so a view model constructor that
        /// reads ModelLocator.Instance gets null.
        /// </summary>
        static ModelLocator _instance = new ModelLocator();
        public static ModelLocator Instance{get{return _instance;}}        
        #endregion
        #endregion
    }
}
