using System;
using CalroVio.Shared.Converters;

namespace CalroVio.Usb
{
	/// <summary>
	/// One flight log slot, from a LOG reply. Payload bytes, little-endian:
	/// 4..9 start time and 10..15 end time, each [year - 2000][month][day][hour][minute][second];
	/// 16..19 start altitude, 20..23 end altitude, 24..27 maximum altitude (cm, signed);
	/// 28..29 maximum climb and 30..31 maximum sink (cm/s, signed); 32..35 track address;
	/// 36..37 track points; 38 track interval (seconds). An erased slot holds 0xFF throughout:
	/// its times read as DateTime.MinValue and its signed values as -1.
	/// </summary>
	public class VarioLog
	{
		#region layout
		public const int StartTimeOffset = 4;
		public const int EndTimeOffset = 10;
		public const int StartAltitudeOffset = 16;
		public const int EndAltitudeOffset = 20;
		public const int MaxAltitudeOffset = 24;
		public const int MaxClimbOffset = 28;
		public const int MaxSinkOffset = 30;
		public const int TrackAddressOffset = 32;
		public const int TrackPointsOffset = 36;
		public const int TrackIntervalOffset = 38;
		public const int PayloadSize = 35;
		#endregion

		#region constructors
		public VarioLog()
		{
		}

		public VarioLog(byte[] packet)
		{
			StartTime = ReadTime(packet, StartTimeOffset);
			EndTime = ReadTime(packet, EndTimeOffset);
			StartAltitude = BitConverter.ToInt32(packet, StartAltitudeOffset);
			EndAltitude = BitConverter.ToInt32(packet, EndAltitudeOffset);
			MaxAltitude = BitConverter.ToInt32(packet, MaxAltitudeOffset);
			MaxClimb = BinaryUtility.BytesToShort(packet[MaxClimbOffset], packet[MaxClimbOffset + 1]);
			MaxSink = BinaryUtility.BytesToShort(packet[MaxSinkOffset], packet[MaxSinkOffset + 1]);
			TrackAddress = BitConverter.ToUInt32(packet, TrackAddressOffset);
			TrackPoints = BinaryUtility.BytesToUShort(packet[TrackPointsOffset], packet[TrackPointsOffset + 1]);
			TrackInterval = packet[TrackIntervalOffset];
		}
		#endregion

		#region properties
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public int StartAltitude { get; set; }
		public int EndAltitude { get; set; }
		public int MaxAltitude { get; set; }
		public short MaxClimb { get; set; }
		public short MaxSink { get; set; }
		public uint TrackAddress { get; set; }
		public int TrackPoints { get; set; }
		public int TrackInterval { get; set; }
		#endregion

		private static DateTime ReadTime(byte[] packet, int offset)
		{
			try
			{
				return new DateTime(packet[offset] + 2000, packet[offset + 1], packet[offset + 2], packet[offset + 3], packet[offset + 4], packet[offset + 5]);
			}
			catch (ArgumentOutOfRangeException)
			{
				return DateTime.MinValue;
			}
		}
	}
}
