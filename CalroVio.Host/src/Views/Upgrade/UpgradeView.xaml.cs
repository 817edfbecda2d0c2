using System.Windows.Controls;

namespace CalroVio.Host.Views.Upgrade
{
    /// <summary>
    /// Copies the chosen firmware to the vario's drive, through a FirmwareUpgradeViewModel.
    /// </summary>
    public partial class UpgradeView : UserControl
    {
        public UpgradeView()
        {
            InitializeComponent();
        }
    }
}
