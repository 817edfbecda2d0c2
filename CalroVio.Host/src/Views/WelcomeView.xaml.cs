/*
 * Shows the first-run steps; Start leaves them by asking NavigationController to show
 * ApplicationView, with no data context.
 */
using System.Windows;
using System.Windows.Controls;
using CalroVio.Model;

namespace CalroVio.Host.Views
{
    /// <summary>
    /// The first-run steps of a WelcomeViewModel.
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            InitializeComponent();
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            NavigationController.Instance.ShowView("ApplicationView", null, true);
        }
    }
}
