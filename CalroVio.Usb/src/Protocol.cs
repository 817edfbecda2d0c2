namespace CalroVio.Usb
{
	/// <summary>
	/// The command code, byte [2] of a report the host writes. A report is: [0] report id 0,
	/// [1] VarioDevice.SET_MAGIC (0x24), [2] command, [3] checksum offset (4 + payload length),
	/// the payload from [4], the checksum at the offset (ByteArrayExtension.Checksum), and the
	/// host's packet counter in the last two bytes of the report, little-endian.
	/// Payloads: READ_LOG [slot]; READ_TRACK [address, 4 bytes little-endian][byte count];
	/// READ_OPTION [index]; WRITE_OPTION [index][value]; WRITE_OPTIONS the 15 option bytes
	/// (VarioOptions.ToArray); WRITE_RTC [year - 2000][month][weekday 1 = Sunday][day][hour]
	/// [minute][second][0]. The others carry none.
	/// </summary>
	public enum VarioCommand : byte
	{
		INITIALIZE = 0x01,
		READ_ID = 0x02,
		READ_LOG = 0x10,
		READ_TRACK = 0x11,
		READ_TRACK_LOG_COUNT = 0x12,
		READ_OPTION = 0x20,
		READ_OPTIONS = 0x21,
		WRITE_OPTION = 0x22,
		WRITE_OPTIONS = 0x23,
		READ_RTC = 0x30,
		WRITE_RTC = 0x31,
		REALTIME_DATA = 0x40,
		ERASE_FLIGHTS = 0x50,
		ERASE_TRACKS = 0x51,
		SET_FACTORY_DEFAULTS = 0x52
	}

	/// <summary>
	/// The response code, byte [2] of a report the device sends: [0] report id 0,
	/// [1] VarioDevice.GET_MAGIC (0x23), [2] response, [3] checksum offset, the payload from [4],
	/// the checksum at the offset, and the device's packet counter in the last two bytes,
	/// little-endian. Payloads: LOG a VarioLog (see there); TRACK the bytes asked for, one entry
	/// each TrackEntrySize (3) bytes; OPTIONS the 15 option bytes at 4..18 (VarioOptions);
	/// OPTION [index][value]; RTC [year - 2000][month][weekday][day][hour][minute][second] at
	/// 4..10; REALTIME_DATA altitude in 3 bytes at 4..6, climb rate at 7..8 and battery volts
	/// x 100 at 9..10, signed; ID the serial number in 4 bytes; TRLOG_COUNT a 2-byte count.
	/// OK and INITIALIZED carry none. TIMING is never sent: it marks that no reply is awaited.
	/// </summary>
	public enum VarioResponse : byte
	{
		OK = 0x80,
		INITIALIZED = 0x81,
		ID = 0x82,
		LOG = 0x90,
		TRACK = 0x91,
		TRLOG_COUNT = 0x92,
		OPTION = 0xA0,
		OPTIONS = 0xA1,
		RTC = 0xB0,
		REALTIME_DATA = 0xC0,
		TIMING = 0xFE
	}

	/// <summary>
	/// The audio volume, option byte 12 (report byte 16). Views name a level as text.
	/// </summary>
	public enum Volume : byte
	{
		Off = 0,
		Low = 1,
		Medium = 2,
		High = 3
	}

	/// <summary>
	/// A track entry, one each track interval: TrackEntrySize (3) bytes holding the altitude in
	/// centimetres, unsigned little-endian, as the realtime altitude.
	/// </summary>
	public static class TrackEntry
	{
		public const int Size = 3;

		/// <summary>
		/// The altitude of the entry at index in the track bytes.
		/// </summary>
		public static int AltitudeCm(byte[] track, int index)
		{
			int at = index * Size;
			return track[at] | (track[at + 1] << 8) | (track[at + 2] << 16);
		}
	}
}
