using System;
using System.IO;
using System.Threading;
using HidSharp;

namespace CalroVio.Usb
{
	/// <summary>
	/// A USB HID device found by vendor and product id. Once attached, input reports are read on
	/// a background thread and handed to OnDataReceived on that thread; when reading fails (the
	/// device was unplugged) the device is detached and OnDeviceRemoved raises DeviceRemoved
	/// through the SynchronizationContext of the thread that attached it, or on the reader
	/// thread where that thread had none.
	/// </summary>
	public class HIDDevice
	{
		#region fields
		private readonly int vendorId;
		private readonly int productId;
		private int inputReportLength;
		private SynchronizationContext attachingContext;
		protected Stream fileStream;
		#endregion

		#region events
		public event EventHandler DeviceAttached;
		public event EventHandler DeviceRemoved;
		#endregion

		#region constructor
		public HIDDevice(int vendorId, int productId)
		{
			this.vendorId = vendorId;
			this.productId = productId;
		}
		#endregion

		#region properties
		public bool IsAttached { get; private set; }

		/// <summary>
		/// The length of every report written, report id byte included.
		/// </summary>
		public int OutputReportLength { get; private set; }
		#endregion

		#region methods
		/// <summary>
		/// Opens the device with this vendor and product id; false when none is plugged in or it
		/// cannot be opened.
		/// </summary>
		public bool FindDevice()
		{
			HidDevice device = DeviceList.Local.GetHidDeviceOrNull(vendorId, productId);
			HidStream stream;
			if (device == null || !device.TryOpen(out stream))
			{
				return false;
			}
			stream.ReadTimeout = Timeout.Infinite;
			Attach(stream, device.GetMaxOutputReportLength(), device.GetMaxInputReportLength());
			return true;
		}

		/// <summary>
		/// Takes an opened stream to the device, starts reading its input reports and raises
		/// DeviceAttached.
		/// </summary>
		public void Attach(Stream stream, int outputReportLength, int inputReportLength)
		{
			fileStream = stream;
			OutputReportLength = outputReportLength;
			this.inputReportLength = inputReportLength;
			IsAttached = true;
			attachingContext = SynchronizationContext.Current;
			new Thread(ReadReports) { IsBackground = true, Name = "HID reader" }.Start(stream);
			if (DeviceAttached != null)
			{
				DeviceAttached(this, EventArgs.Empty);
			}
		}

		private void ReadReports(object state)
		{
			Stream stream = (Stream)state;
			byte[] buffer = new byte[inputReportLength];
			try
			{
				int count;
				while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					byte[] report = new byte[count];
					Array.Copy(buffer, report, count);
					OnDataReceived(report);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			stream.Dispose();
			IsAttached = false;
			if (attachingContext != null)
			{
				attachingContext.Post(delegate { OnDeviceRemoved(); }, null);
			}
			else
			{
				OnDeviceRemoved();
			}
		}

		protected virtual void OnDataReceived(byte[] data)
		{
		}

		protected virtual void OnDeviceRemoved()
		{
			if (DeviceRemoved != null)
			{
				DeviceRemoved(this, EventArgs.Empty);
			}
		}
		#endregion
	}
}
