using System.Windows.Controls;

namespace CalroVio.Host.Views
{
    /// <summary>
    /// A stored flight's altitude graph; the scrubber below chooses the part shown.
    /// </summary>
    public partial class FlightView : UserControl
    {
        public FlightView()
        {
            InitializeComponent();
        }
    }
}
