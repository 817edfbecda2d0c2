// A stand-in for the vario device, not the device: it takes the reports VarioDevice writes and
// answers them from its own state, as the device's side of the protocol (see Protocol.cs).
using System;
using System.Collections.Concurrent;
using System.IO;
using CalroVio.Shared.Converters;
using CalroVio.Usb;
using CalroVio.Usb.Extensions;

namespace CalroVio.Stubs
{
	/// <summary>
	/// Join it to a VarioDevice with Attach(standIn, ReportLength, ReportLength). It holds 100 log
	/// slots, track memory from FIRST_TRACK, the 15 option bytes, a running clock and realtime
	/// values, and numbers its replies with its own packet counter. Closing it is an unplug.
	/// </summary>
	public class VarioStandIn : Stream
	{
		#region state
		public const int ReportLength = 65;
		public const int LogSlots = 100;
		public static readonly byte[] FactoryOptions = { 0, 0, 20, 0, 0x38, 0xFF, 10, 0, 5, 1, 4, 2, 3, 0, 0 };

		private readonly BlockingCollection<byte[]> replies = new BlockingCollection<byte[]>();
		private readonly byte[][] logs = new byte[LogSlots][];
		private DateTime clockSetAt = DateTime.Now;
		private DateTime clock = DateTime.Now;
		private ushort packetCounter;

		public byte[] Options { get; private set; }
		public byte[] TrackMemory { get; private set; }
		public uint SerialNumber { get; set; }
		public int Altitude { get; set; }
		public short ClimbRate { get; set; }
		public short BatteryVoltagex100 { get; set; }
		/// <summary>Reports refused for a wrong magic or checksum.</summary>
		public int RejectedReports { get; private set; }

		public VarioStandIn()
		{
			EraseLogs();
			TrackMemory = Erased(VarioDevice.LAST_TRACK + 1 - VarioDevice.FIRST_TRACK);
			Options = (byte[])FactoryOptions.Clone();
		}

		public DateTime Clock
		{
			get { return clock + (DateTime.Now - clockSetAt); }
			set { clock = value; clockSetAt = DateTime.Now; }
		}

		/// <summary>
		/// Records a flight in a log slot, as the device does after landing.
		/// </summary>
		public void StoreLog(int slot, VarioLog log)
		{
			byte[] p = new byte[VarioLog.PayloadSize];
			WriteTime(p, VarioLog.StartTimeOffset - 4, log.StartTime);
			WriteTime(p, VarioLog.EndTimeOffset - 4, log.EndTime);
			BitConverter.GetBytes(log.StartAltitude).CopyTo(p, VarioLog.StartAltitudeOffset - 4);
			BitConverter.GetBytes(log.EndAltitude).CopyTo(p, VarioLog.EndAltitudeOffset - 4);
			BitConverter.GetBytes(log.MaxAltitude).CopyTo(p, VarioLog.MaxAltitudeOffset - 4);
			BinaryUtility.BytesFromShort(log.MaxClimb).CopyTo(p, VarioLog.MaxClimbOffset - 4);
			BinaryUtility.BytesFromShort(log.MaxSink).CopyTo(p, VarioLog.MaxSinkOffset - 4);
			BinaryUtility.BytesFromUInt(log.TrackAddress).CopyTo(p, VarioLog.TrackAddressOffset - 4);
			BinaryUtility.BytesFromShort((short)log.TrackPoints).CopyTo(p, VarioLog.TrackPointsOffset - 4);
			p[VarioLog.TrackIntervalOffset - 4] = (byte)log.TrackInterval;
			logs[slot] = p;
		}

		/// <summary>
		/// Writes track entries at a device address, as the device does while logging.
		/// </summary>
		public void StoreTrack(uint address, byte[] entries)
		{
			entries.CopyTo(TrackMemory, (int)address - VarioDevice.FIRST_TRACK);
		}
		#endregion

		#region protocol
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (replies.IsAddingCompleted)
			{
				throw new IOException("The device is unplugged.");
			}
			byte[] report = new byte[count];
			Array.Copy(buffer, offset, report, 0, count);
			int checksumOffset = report[3];
			if (report[1] != 0x24 || checksumOffset < 4 || checksumOffset >= count || report[..checksumOffset].Checksum() != report[checksumOffset])
			{
				RejectedReports++;
				return;
			}
			byte[] payload = new byte[checksumOffset - 4];
			Array.Copy(report, 4, payload, 0, payload.Length);
			Answer((VarioCommand)report[2], payload);
		}

		private void Answer(VarioCommand command, byte[] p)
		{
			switch (command)
			{
				case VarioCommand.INITIALIZE:
					Reply(VarioResponse.INITIALIZED);
					break;
				case VarioCommand.READ_ID:
					Reply(VarioResponse.ID, BinaryUtility.BytesFromUInt(SerialNumber));
					break;
				case VarioCommand.READ_LOG:
					Reply(VarioResponse.LOG, logs[p[0] % LogSlots]);
					break;
				case VarioCommand.READ_TRACK:
					byte[] entries = new byte[p[4]];
					Array.Copy(TrackMemory, (int)BitConverter.ToUInt32(p, 0) - VarioDevice.FIRST_TRACK, entries, 0, entries.Length);
					Reply(VarioResponse.TRACK, entries);
					break;
				case VarioCommand.READ_TRACK_LOG_COUNT:
					short stored = (short)Array.FindAll(logs, l => l[0] != 0xFF).Length;
					Reply(VarioResponse.TRLOG_COUNT, BinaryUtility.BytesFromShort(stored));
					break;
				case VarioCommand.READ_OPTION:
					Reply(VarioResponse.OPTION, new byte[] { p[0], Options[p[0]] });
					break;
				case VarioCommand.READ_OPTIONS:
					Reply(VarioResponse.OPTIONS, Options);
					break;
				case VarioCommand.WRITE_OPTION:
					Options[p[0]] = p[1];
					Reply(VarioResponse.OK);
					break;
				case VarioCommand.WRITE_OPTIONS:
					Array.Copy(p, Options, Options.Length);
					Reply(VarioResponse.OK);
					break;
				case VarioCommand.READ_RTC:
					DateTime now = Clock;
					Reply(VarioResponse.RTC, new byte[] { (byte)(now.Year - 2000), (byte)now.Month, (byte)(now.DayOfWeek + 1), (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second });
					break;
				case VarioCommand.WRITE_RTC:
					Clock = new DateTime(p[0] + 2000, p[1], p[3], p[4], p[5], p[6]);
					Reply(VarioResponse.OK);
					break;
				case VarioCommand.REALTIME_DATA:
					byte[] values = new byte[7];
					BinaryUtility.BytesFromUInt((uint)Altitude).AsSpan(0, 3).CopyTo(values);
					BinaryUtility.BytesFromShort(ClimbRate).CopyTo(values, 3);
					BinaryUtility.BytesFromShort(BatteryVoltagex100).CopyTo(values, 5);
					Reply(VarioResponse.REALTIME_DATA, values);
					break;
				case VarioCommand.ERASE_FLIGHTS:
					EraseLogs();
					Reply(VarioResponse.OK);
					break;
				case VarioCommand.ERASE_TRACKS:
					TrackMemory = Erased(TrackMemory.Length);
					Reply(VarioResponse.OK);
					break;
				case VarioCommand.SET_FACTORY_DEFAULTS:
					Options = (byte[])FactoryOptions.Clone();
					Reply(VarioResponse.OK);
					break;
			}
		}

		private void Reply(VarioResponse response, byte[] payload = null)
		{
			payload = payload ?? new byte[0];
			byte[] report = new byte[ReportLength];
			report[1] = 0x23;
			report[2] = (byte)response;
			report[3] = (byte)(4 + payload.Length);
			payload.CopyTo(report, 4);
			report[report[3]] = report[..report[3]].Checksum();
			BitConverter.GetBytes(++packetCounter).CopyTo(report, ReportLength - 2);
			replies.Add(report);
		}

		private void EraseLogs()
		{
			for (int i = 0; i < LogSlots; i++)
			{
				logs[i] = Erased(VarioLog.PayloadSize);
			}
		}

		private static byte[] Erased(int length)
		{
			byte[] bytes = new byte[length];
			Array.Fill(bytes, (byte)0xFF);
			return bytes;
		}

		private static void WriteTime(byte[] p, int at, DateTime t)
		{
			new byte[] { (byte)(t.Year - 2000), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second }.CopyTo(p, at);
		}
		#endregion

		#region stream
		/// <summary>
		/// Blocks until a reply is due; 0 once unplugged.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			byte[] report;
			if (!replies.TryTake(out report, -1))
			{
				return 0;
			}
			int length = Math.Min(count, report.Length);
			Array.Copy(report, 0, buffer, offset, length);
			return length;
		}

		protected override void Dispose(bool disposing)
		{
			replies.CompleteAdding();
			base.Dispose(disposing);
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		#endregion
	}
}
