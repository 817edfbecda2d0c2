using System.Windows;
using System.Windows.Controls;
using CalroVio.Model;

namespace CalroVio.Host.Views
{
    /// <summary>
    /// Sign-in. A PasswordBox does not bind, so its text is handed to the model here.
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }

        private void Password_Changed(object sender, RoutedEventArgs e)
        {
            ((LoginViewModel)DataContext).Password = ((PasswordBox)sender).Password;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            NavigationController.Instance.ShowView("ApplicationView", null, true);
        }
    }
}
