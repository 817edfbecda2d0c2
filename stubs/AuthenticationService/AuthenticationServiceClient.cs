// A plain stand-in for the authentication service reference, not the service: it holds no
// accounts, so every sign-in is answered as not signed in.
using System;
using System.ComponentModel;

namespace CalroVio.Services.AuthenticationServiceReference
{
    public class AuthenticateUserCompletedEventArgs : AsyncCompletedEventArgs
    {
        public AuthenticateUserCompletedEventArgs(bool result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Result = result;
        }

        /// <summary>
        /// True when the user is signed in.
        /// </summary>
        public bool Result { get; private set; }
    }

    public class AuthenticationServiceClient
    {
        public event EventHandler<AuthenticateUserCompletedEventArgs> AuthenticateUserCompleted;

        public void AuthenticateUserAsync(string userName, string password)
        {
            if (AuthenticateUserCompleted != null)
            {
                AuthenticateUserCompleted(this, new AuthenticateUserCompletedEventArgs(false, null, false, null));
            }
        }
    }
}
