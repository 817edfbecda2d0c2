using System.Windows;

namespace CalroVio.Host
{
    /// <summary>
    /// A window for debugging output.
    /// </summary>
    public class DebugWindow : Window
    {
        public DebugWindow()
        {
            Title = "Debug";
        }
    }
}
