/*
 * Login screen state: a user name, a password and a status message, each raising change notices,
 * plus LoginCommand bound to OnLogin. OnLogin sends the name and password to the shared
 * authentication client from ServiceManager. The completion handler reports the outcome in Message
 * and, on success, marks the user as logged in on the AppViewModel held by ModelLocator.
 */
using System;
using CalroVio.Services;
using CalroVio.Services.AuthenticationServiceReference;

namespace CalroVio.Model
{
    public class LoginViewModel : CalroVio.Model.Model
    {
        #region Class Members
        private string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                RaisePropertyChanged("UserName");
            }
        }

        private string _Password;
        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                RaisePropertyChanged("Password");
            }
        }

        private string _Message;
        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                RaisePropertyChanged("Message");
            }
        }
        #endregion

        #region Public Properties
        public DelegateCommand LoginCommand { get; set; }
        #endregion

        #region Constructors
        public LoginViewModel()
        {
            // DelegateCommand gets only the execute action here; OnLogin receives the command
            // parameter but does not read it.
            this.LoginCommand = new DelegateCommand(this.OnLogin);
        }
        #endregion

        #region Methods        
        /// <summary>
        /// Each call hooks the Completed handler to the shared client once, taking off the one an
        /// earlier attempt hooked, so the handler runs once per reply.
        /// </summary>
        public void OnLogin(object param)
        {
            // Set at once, so the screen shows progress while the reply is outstanding.
            this.Message = "Logging in...";
            ServiceManager.authenticationClient.AuthenticateUserCompleted -= new EventHandler<AuthenticateUserCompletedEventArgs>(authenticationClient_AuthenticateUserCompleted);
            ServiceManager.authenticationClient.AuthenticateUserCompleted += new EventHandler<AuthenticateUserCompletedEventArgs>(authenticationClient_AuthenticateUserCompleted);

            // This call is asynchronous. The reply arrives later through the Completed event, whose
            // handler sets Message to the outcome.
            ServiceManager.authenticationClient.AuthenticateUserAsync(this.UserName, this.Password);
        }

        void authenticationClient_AuthenticateUserCompleted(object sender, AuthenticateUserCompletedEventArgs e)
        {
            // A false result leaves IsUserLoggedIn as it was; only a true result changes it.
            if (e.Result)
            {
                this.Message = "Signed in.";
                // Goes through the ModelLocator singleton, so the flag is set on the single shared
                // AppViewModel and not on any other instance.
                ModelLocator.Instance.AppViewModel.IsUserLoggedIn = true;
            }
            else
            {
                this.Message = "Not signed in: the user name or password was not accepted.";
            }
        }
        #endregion
    }
}
