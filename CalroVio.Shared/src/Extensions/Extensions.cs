using System;
using System.Text;

namespace CalroVio.Shared.Extensions
{
	/// <summary>
	/// Unix time in seconds since 1970-01-01, taken without any time zone conversion, so a time
	/// read from the device comes back as it went in.
	/// </summary>
	public static class DateTimeExtension
	{
		private static readonly DateTime epoch = new DateTime(1970, 1, 1);

		public static DateTime FromUnixTime(long seconds)
		{
			return epoch.AddSeconds(seconds);
		}

		public static long ToUnixTime(this DateTime time)
		{
			return (long)(time - epoch).TotalSeconds;
		}
	}

	public static class ByteArrayFormatExtension
	{
		/// <summary>
		/// The bytes as two-digit hex separated by spaces, with a line break before a line would
		/// grow past lineWidth characters.
		/// </summary>
		public static string ToFormattedByteString(this byte[] data, int lineWidth)
		{
			StringBuilder text = new StringBuilder();
			int column = 0;
			foreach (byte b in data)
			{
				if (column > 0 && column + 3 > lineWidth)
				{
					text.AppendLine();
					column = 0;
				}
				text.AppendFormat("{0:X2} ", b);
				column += 3;
			}
			return text.AppendLine().ToString();
		}
	}

	public static class LengthExtension
	{
		public static double CentimetersToFeet(this int centimeters)
		{
			return centimeters / 30.48;
		}

		public static double CentimetersToMeters(this int centimeters)
		{
			return centimeters / 100.0;
		}
	}
}
