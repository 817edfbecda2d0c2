/*
 * Declares ChangedEventHandler, a delegate taking a sender and ViewStackChangedEventArgs.
 */
namespace CalroVio.Controls
{
    public delegate void ChangedEventHandler(object sender, CustomControls.Events.ViewStackChangedEventArgs e);
}
