/*
 * Starts the application: it registers exception and exit handlers, starts logging, subscribes
 * packet logging to the device when the config asks for it, initializes the device controller and
 * then shows the main window. Packet logging writes each sent command and received response with
 * both packet counters and its raw bytes. Exceptions on the UI thread are only logged and then
 * marked handled, so the application keeps running. Exceptions seen by the AppDomain handler are
 * logged and shown in a message box. Logging is ended when the application exits.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Configuration;
using CalroVio.Usb;
using CalroVio.Shared.Extensions;
using CalroVio.Model.Controllers;

namespace CalroVio.Host
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        DebugWindow debug;
        MainWindow mainWindow;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The handlers are registered before any other startup step, so that failures in those
            // steps reach them.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            Exit += App_Exit;

            // Logging starts before any step that can write to it, including the device event
            // handlers.
            Shared.Logging.Start();
            StartDeviceLogging();

            DeviceController.Initialize();

            mainWindow = new MainWindow();
            mainWindow.Show();
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            Shared.Logging.End();
        }

        private void StartDeviceLogging()
        {
            // Only the exact value "1" turns on packet logging; a missing DebugLogging setting
            // leaves it off.
            if (ConfigurationManager.AppSettings["DebugLogging"] == "1")
            {
                DeviceController.VarioDevice.ReceivingVarioData += new VarioResponseEventHandler(Device_ReceivingVarioData);
                DeviceController.VarioDevice.VarioCommandSent += new VarioCommandEventHandler(Device_VarioCommandSent);
            }
        }

        void Device_VarioCommandSent(object sender, VarioCommandEventArgs e)
        {
            // The command is written twice, once as text and once through the x format specifier.
            Shared.Logging.WritePacketLog(string.Format("\r\n\r\nCOMMAND SENT:\t{0} (0x{1:x}) \r\n", e.Data.ToString(), e.Data));
            Shared.Logging.WritePacketLog(string.Format("SentPacketCounter:{0}\tReceivedPacketCounter:{1} \r\n", e.OutgoingPacketCounter, e.ReceivedPacketNumber));
            Shared.Logging.WritePacketLog(e.RawData.ToFormattedByteString(80));
        }

        void Device_ReceivingVarioData(object sender, VarioResponseEventArgs e)
        {
            Shared.Logging.WritePacketLog(string.Format("\r\n\r\nDATA RECEIVED:\t\t{0} (0x{1:x}) \r\n", e.Data.ToString(), e.Data));
            Shared.Logging.WritePacketLog(string.Format("SentPacketCounter:{0}\tReceivedPacketCounter:{1} \r\n", e.OutgoingPacketCounter, e.ReceivedPacketNumber));
            Shared.Logging.WritePacketLog(e.RawData.ToFormattedByteString(80));
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception object is not always an Exception, so the else branch logs the object
            // as it is.
            var ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                Shared.Logging.Log(string.Format("\r\n****** Dispatcher Exception: {0}",
                    ex.StackTrace));
                MessageBox.Show(ex.Message);
            }
            else
            {
                Shared.Logging.Log(string.Format("\r\n****** Dispatcher Exception: {0}",
                    e.ExceptionObject));
                MessageBox.Show(e.ToString());
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Shared.Logging.Log(string.Format("\r\n****** Application Exception: {0}\r\n{1}",
                                   e.Exception.Message,
                                   e.Exception.StackTrace));
            // Marking the exception handled stops WPF from shutting the application down after a
            // UI-thread exception.
            e.Handled = true;
        }
    }
}
