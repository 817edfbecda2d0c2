using System;

namespace CalroVio.Usb
{
	public delegate void VarioLogEventHandler(object sender, ReceivingVarioData<VarioLogEventArgs> e);
	public delegate void VarioTrackEventHandler(object sender, ReceivingVarioData<VarioTrackEventArgs> e);
	public delegate void VarioTimeEventHandler(object sender, VarioTimeEventArgs e);
	public delegate void VarioResponseEventHandler(object sender, VarioResponseEventArgs e);
	public delegate void VarioCommandEventHandler(object sender, VarioCommandEventArgs e);
	public delegate void VarioOptionsEvent(object sender, VarioOptions options);

	/// <summary>
	/// A report with what it carries, and the host's and the device's packet counters at the time.
	/// </summary>
	public class VarioPacketEventArgs<T> : EventArgs
	{
		public T Data { get; set; }
		public byte[] RawData { get; set; }
		public ushort OutgoingPacketCounter { get; set; }
		public ushort ReceivedPacketNumber { get; set; }
	}

	/// <summary>
	/// A reply dispatched by the response expected; HasErrors when ActualResponse differs.
	/// </summary>
	public class ReceivingVarioData<T> : VarioPacketEventArgs<T>
	{
		public bool HasErrors { get; set; }
		public VarioResponse ActualResponse { get; set; }
	}

	public class VarioResponseEventArgs : VarioPacketEventArgs<VarioResponse>
	{
		public string Message { get; set; }
	}

	public class VarioCommandEventArgs : VarioPacketEventArgs<VarioCommand>
	{
	}

	public class VarioLogEventArgs : EventArgs
	{
		public VarioLog VarioLog { get; set; }
		public bool IsValid { get; set; }
	}

	public class VarioTrackEventArgs : EventArgs
	{
		public byte[] TrackData { get; set; }
	}

	public class VarioTimeEventArgs : EventArgs
	{
		public DateTime Date { get; set; }
	}
}
