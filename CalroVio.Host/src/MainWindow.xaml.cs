using System.Windows;
using System.Configuration;
using CalroVio.Shared.Controller;
using CalroVio.Host.Views;
using CalroVio.Host.Views.Upgrade;
using CalroVio.Model;

namespace CalroVio.Host
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // The handler is attached before InitializeComponent so it is in place before the
            // window can raise Loaded; views are registered and the first view is shown only once
            // the window is loaded.
            Loaded += MainWindow_Loaded;
            InitializeComponent();
            // The views move between each other only through the navigation controller.
            NavigationController.Instance.ShowViewEvent += (sender, e) => ViewContainer.ShowView(e.Name, e.DataContext, e.Unload);
        }

        /// <summary>
        /// Handles the Loaded event of the MainWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Registration must come first, because ShowFirstView looks views up by the names
            // registered here.
            RegisterViews();
            ShowFirstView();
        }

        /// <summary>
        /// Shows the first view.
        /// </summary>
        protected void ShowFirstView()
        {
            // Only the exact string "1" selects the welcome view; any other value shows the
            // application view, as it does when the FirstRun setting is missing.
            if (ConfigurationManager.AppSettings["FirstRun"] == "1")
                ViewContainer.ShowView("WelcomeView",new WelcomeViewModel());
            else
                ViewContainer.ShowView("ApplicationView", null);
        }

        /// <summary>
        /// Registers the views.
        /// This enables us to reference our views by name.
        /// </summary>
        protected void RegisterViews()
        {
            // Each name is the key later passed to ShowView; a view shown under a name that was
            // never registered cannot be resolved.
            ViewController.RegisterView("LoginView", typeof(LoginView));
            ViewController.RegisterView("WelcomeView", typeof(WelcomeView));
            ViewController.RegisterView("ApplicationView", typeof(ApplicationView));
            ViewController.RegisterView("FlightView", typeof(FlightView));
            ViewController.RegisterView("UpgradeView", typeof(UpgradeView));
        }
    }
}
