/*
 * Bindable view of the single VarioDevice held by DeviceController. Both properties read straight
 * from that shared device. The constructor hooks the device's attach and remove events, and each
 * of these events re-raises IsDeviceAttached so bindings read the live IsAttached value again.
 */
using System;
using CalroVio.Usb;
using CalroVio.Model.Controllers;

namespace CalroVio.Model
{
    public class DeviceModel : Model
    {
        #region Constants
        protected const string IsDeviceAttachedProperty = "IsDeviceAttached";
        #endregion

        #region Class Members
        private bool _IsDeviceAttached;
        #endregion

        #region Public Properties
        public VarioDevice Device
        {
            get
            {
                return DeviceController.VarioDevice;
            }
        }

        public bool IsDeviceAttached
        {
            get
            {
                return DeviceController.VarioDevice.IsAttached;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Each DeviceModel subscribes to device events for its whole life. CalroVioModel keeps it
        /// to one instance.
        /// </summary>
        public DeviceModel()
        {
            // Reading Device here runs DeviceController's static constructor if it has not yet
            // run, so the device exists before the handlers are added.
            this.Device.DeviceAttached += new EventHandler(Device_DeviceAttached);
            this.Device.DeviceRemoved += new EventHandler(Device_DeviceRemoved);
        }
        #endregion

        #region Methods
        void Device_DeviceRemoved(object sender, EventArgs e)
        {
            RaisePropertyChanged(IsDeviceAttachedProperty);
        }

        void Device_DeviceAttached(object sender, EventArgs e)
        {
            RaisePropertyChanged(IsDeviceAttachedProperty);
        }
        #endregion
    }
}
