/*
 * Keeps one VarioDevice for the whole program and tracks whether it is present. Initialize hooks
 * the device's attach and remove events and makes one search. If that search fails, a one-second
 * timer retries until the device reports itself attached. An attach stops the timer and runs the
 * device's own initialization, and a removal starts polling again.
 */
using System;
using System.Net.Security;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using CalroVio.Shared.Controller;
using CalroVio.Usb;
using CalroVio.Services;
using CalroVio.Services.AuthenticationServiceReference;

namespace CalroVio.Model.Controllers
{
    public class DeviceController
    {
        private static VarioDevice _device;

        static DeviceController()
        {
            _device = new VarioDevice();
            // A DispatcherTimer made without a dispatcher uses the creating thread's dispatcher,
            // so ticks run on the thread that first touches this class.
            checkforDeviceTimer = new DispatcherTimer();
        }

        protected static DispatcherTimer checkforDeviceTimer;

        public static void Initialize()
        {
            // Each call to Initialize adds these handlers again, so event and tick callbacks would
            // run once per call.
            _device.DeviceRemoved += Device_DeviceRemoved;
            _device.DeviceAttached += Device_DeviceAttached;

            checkforDeviceTimer.Interval = new TimeSpan(0, 0, 0, 1);
            checkforDeviceTimer.Tick += new EventHandler(checkforDeviceTimer_Tick);

            if (!_device.FindDevice())
            {                
                checkforDeviceTimer.Start();
            }
        }

        static void checkforDeviceTimer_Tick(object sender, EventArgs e)
        {
            if (!_device.IsAttached)
            {
                _device.FindDevice();
            }
            else
            {
                checkforDeviceTimer.Stop();
            }
        }

        static void Device_DeviceAttached(object sender, EventArgs e)
        {
            checkforDeviceTimer.Stop();
            _device.InitializeVario();
        }

        static void Device_DeviceRemoved(object sender, EventArgs e)
        {
            checkforDeviceTimer.Start();
        }

        public static VarioDevice VarioDevice
        {
            get { return _device; }
        }
    }
}
