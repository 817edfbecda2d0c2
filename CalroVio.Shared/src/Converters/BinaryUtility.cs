using System;

namespace CalroVio.Shared.Converters
{
	/// <summary>
	/// Little-endian conversions for the device's packets: the low byte comes first.
	/// </summary>
	public static class BinaryUtility
	{
		public static byte[] BytesFromShort(short value)
		{
			return new byte[] { (byte)value, (byte)(value >> 8) };
		}

		public static short BytesToShort(byte low, byte high)
		{
			return (short)(low | (high << 8));
		}

		public static ushort BytesToUShort(byte low, byte high)
		{
			return (ushort)(low | (high << 8));
		}

		public static byte[] BytesFromUInt(uint value)
		{
			return new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
		}
	}
}
