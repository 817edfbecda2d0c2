using System.Windows;
using System.Windows.Controls;
using CalroVio.Model;

namespace CalroVio.Host.Views
{
    /// <summary>
    /// The dashboard, the flights and the settings, chosen through AppViewModel.CurrentView.
    /// </summary>
    public partial class ApplicationView : UserControl
    {
        public ApplicationView()
        {
            InitializeComponent();
        }

        private void SignIn_Click(object sender, RoutedEventArgs e)
        {
            NavigationController.Instance.ShowView("LoginView", null, true);
        }
    }
}
