namespace CalroVio.Usb.Extensions
{
	public static class ByteArrayExtension
	{
		/// <summary>
		/// The low byte of the sum of all bytes given. A report's checksum is taken over bytes
		/// 0 up to its checksum offset.
		/// </summary>
		public static byte Checksum(this byte[] data)
		{
			int sum = 0;
			foreach (byte b in data)
			{
				sum += b;
			}
			return (byte)sum;
		}
	}
}
