/*
 * Announces view switches through one static event, passing the chosen view as sender.
 */
using System.Windows;

namespace CalroVio.Model.Controllers
{
    public class EventController
    {
        public static event RoutedEventHandler ViewChanged;

        public static void RaiseViewChanged(CurrentView view)
        {
            RoutedEventHandler handler = ViewChanged;
            if (handler != null)
            {
                // Arguments are null, so handlers must read the view from sender.
                handler(view, null);
            }
        }
    }
}
