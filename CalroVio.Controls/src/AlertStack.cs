/*
 * A StackPanel subtype with an empty constructor and no members of its own.
 */
using System.Windows.Controls;

namespace CalroVio.Controls
{
    public class AlertStack:StackPanel
    {
        public AlertStack()
        {

        }

    }
}
