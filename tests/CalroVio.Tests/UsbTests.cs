/*
 * Drives VarioDevice against a VarioStandIn that is passed to Attach as its stream, with both
 * report lengths set to 65. The helpers attach, initialize, and turn device events into tasks that
 * fail after ten seconds. Most tests send one command, await the event for its reply and compare
 * the decoded values with what the VarioStandIn holds. Other tests hand in reports through
 * FeedableVario, or use subclasses that never answer or fail their first write. These reach the
 * paths for pending commands, repeated counters, wrong replies, failed writes and unplugging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CalroVio.Shared;
using CalroVio.Shared.Extensions;
using CalroVio.Stubs;
using CalroVio.Usb;
using Xunit;

namespace CalroVio.Tests
{
	/// <summary>A VarioDevice whose input reports a test can also hand in itself.</summary>
	public class FeedableVario : VarioDevice
	{
		/// <summary>
		/// Passes a hand-made report to OnDataReceived. This lets tests deliver replies when
		/// SilentStandIn answers nothing, or deliver a report a second time.
		/// </summary>
		public void Feed(byte[] report) { OnDataReceived(report); }
	}

	/// <summary>A context that runs what it is posted at once and counts it.</summary>
	class CountingContext : SynchronizationContext
	{
		public int Posted;

		/// <summary>
		/// The callback runs synchronously on the posting thread, so the count is final once the
		/// awaited event has fired. Interlocked is used because posts can come from another thread
		/// than the test's.
		/// </summary>
		public override void Post(SendOrPostCallback callback, object state)
		{
			Interlocked.Increment(ref Posted);
			callback(state);
		}
	}

	public class UsbTests
	{
		/// <summary>
		/// This bounds every awaited event, so a reply that never comes fails the test with a
		/// TimeoutException instead of hanging it.
		/// </summary>
		static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

		internal static FeedableVario Attach(VarioStandIn standIn)
		{
			var vario = new FeedableVario();
			vario.Attach(standIn, VarioStandIn.ReportLength, VarioStandIn.ReportLength);
			return vario;
		}

		internal static async Task<FeedableVario> Connect(VarioStandIn standIn)
		{
			var vario = Attach(standIn);
			// The handler is subscribed before InitializeVario is called. A reply coming back on
			// another thread before the await would otherwise be missed.
			var initialized = Next(h => vario.VarioInitialized += h);
			vario.InitializeVario();
			await initialized;
			return vario;
		}

		/// <summary>The next raising of an event, subscribed before the command is sent.</summary>
		internal static Task<E> Next<E>(Action<EventHandler<E>> subscribe)
		{
			// RunContinuationsAsynchronously keeps the awaiting test from resuming inside
			// TrySetResult, on the thread raising the event. TrySetResult ignores later raisings,
			// although the handler stays subscribed.
			var done = new TaskCompletionSource<E>(TaskCreationOptions.RunContinuationsAsynchronously);
			subscribe((s, e) => done.TrySetResult(e));
			return done.Task.WaitAsync(Wait);
		}

		internal static Task<EventArgs> Next(Action<EventHandler> subscribe)
		{
			var done = new TaskCompletionSource<EventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
			subscribe((s, e) => done.TrySetResult(e));
			return done.Task.WaitAsync(Wait);
		}

		static Task<ReceivingVarioData<VarioLogEventArgs>> NextLog(VarioDevice vario)
		{
			// The generic handler is wrapped in VarioLogEventHandler because that is the delegate
			// type LogReceived takes.
			return Next<ReceivingVarioData<VarioLogEventArgs>>(h => vario.LogReceived += new VarioLogEventHandler(h));
		}

		internal static VarioLog SampleLog(int points)
		{
			return new VarioLog { StartTime = new DateTime(2026, 7, 4, 11, 30, 5), EndTime = new DateTime(2026, 7, 4, 12, 45, 0), StartAltitude = 120000, EndAltitude = 45000, MaxAltitude = 210000, MaxClimb = 420, MaxSink = -380, TrackAddress = VarioDevice.FIRST_TRACK + 30, TrackPoints = points, TrackInterval = 2 };
		}

		[Fact]
		public async Task AttachAndInitialize()
		{
			using var standIn = new VarioStandIn();
			var vario = new VarioDevice();
			var attached = Next(h => vario.DeviceAttached += h);
			vario.Attach(standIn, VarioStandIn.ReportLength, VarioStandIn.ReportLength);
			await attached;
			Assert.True(vario.IsAttached);
			// Attaching alone is expected to leave the device uninitialized until the INITIALIZE
			// command is answered.
			Assert.False(vario.IsInitialized);

			var initialized = Next(h => vario.VarioInitialized += h);
			vario.InitializeVario();
			await initialized;
			Assert.True(vario.IsInitialized);
		}

		[Fact]
		public async Task ReadsAValidLogAndAnErasedSlot()
		{
			using var standIn = new VarioStandIn();
			standIn.StoreLog(3, SampleLog(50));
			var vario = await Connect(standIn);

			var reply = NextLog(vario);
			vario.ReadLog(3);
			var valid = await reply;
			Assert.True(valid.Data.IsValid);
			Assert.False(valid.HasErrors);
			var log = valid.Data.VarioLog;
			var stored = SampleLog(50);
			Assert.Equal(stored.StartTime, log.StartTime);
			Assert.Equal(stored.EndTime, log.EndTime);
			Assert.Equal(new long[] { 120000, 45000, 210000, 420, -380, stored.TrackAddress, 50, 2 },
				new long[] { log.StartAltitude, log.EndAltitude, log.MaxAltitude, log.MaxClimb, log.MaxSink, log.TrackAddress, log.TrackPoints, log.TrackInterval });

			reply = NextLog(vario);
			// Slot 4 was never stored, so VarioStandIn returns its all-0xFF bytes. The test
			// expects that log to be invalid, with a minimum start time. MaxSink is expected to be
			// -1, because 0xFFFF read as a signed short is -1.
			vario.ReadLog(4);
			var erased = await reply;
			Assert.False(erased.Data.IsValid);
			Assert.Equal(DateTime.MinValue, erased.Data.VarioLog.StartTime);
			Assert.Equal(-1, erased.Data.VarioLog.MaxSink);
		}

		[Fact]
		public async Task ALogWithNoAltitudesIsInvalidAndATrackPastTheMemoryIsRefused()
		{
			using var standIn = new VarioStandIn();
			// All altitudes and statistics are left at zero, and the test expects that log to be
			// refused as invalid.
			standIn.StoreLog(5, new VarioLog { StartTime = new DateTime(2026, 7, 4, 11, 0, 0), EndTime = new DateTime(2026, 7, 4, 11, 5, 0), TrackAddress = VarioDevice.FIRST_TRACK, TrackPoints = 0 });
			var vario = await Connect(standIn);
			var reply = NextLog(vario);
			vario.ReadLog(5);
			Assert.False((await reply).Data.IsValid);

			Assert.True(vario.IsTrackSizeValid(1000, VarioDevice.FIRST_TRACK));
			Assert.False(vario.IsTrackSizeValid(2, VarioDevice.LAST_TRACK - 5));
		}

		[Fact]
		public async Task ReadsTheTracksOfALogIn57ByteRequests()
		{
			using var standIn = new VarioStandIn();
			var log = SampleLog(50);
			// The 150 bytes are a random but repeatable pattern (seed 7), so the chunks can be
			// compared byte for byte with what was stored.
			var entries = new byte[150];
			new Random(7).NextBytes(entries);
			standIn.StoreTrack(log.TrackAddress, entries);
			var vario = await Connect(standIn);

			var sizes = new List<int>();
			var received = new List<byte>();
			var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
			vario.TrackReceived += (s, e) =>
			{
				sizes.Add(e.Data.TrackData.Length);
				received.AddRange(e.Data.TrackData);
				// Each chunk is followed by ContinueReadingTrackData; the test relies on it to
				// request the next chunk.
				vario.ContinueReadingTrackData();
				// The test finishes on the byte count rather than on a number of events. With 150
				// bytes that is after 57 + 57 + 36 bytes, in three chunks.
				if (received.Count >= 150) done.TrySetResult();
			};
			vario.ReadTracks(log);
			await done.Task.WaitAsync(Wait);

			Assert.Equal(new[] { 57, 57, 36 }, sizes);
			Assert.Equal(entries, received.ToArray());
			// Once the last chunk has arrived, no further request is expected to be outstanding.
			Assert.False(vario.IsResponsePending);
		}

		[Fact]
		public async Task WritesOptionsAndReadsThemBack()
		{
			using var standIn = new VarioStandIn();
			var vario = await Connect(standIn);
			var written = new VarioOptions { AltitudeOffset = -250, ClimbThreshold = 15, SinkThreshold = -200, ZeroThreshold = 3, TrackLogInterval = 4, TrackLogVerticalTrigger = 9, VarioDamping = 6, Flags = 0x13, Volume = Volume.High, SamplingRate = 2, LogWriteIndex = 17 };

			var ok = Next(h => vario.ReceivedVarioData += h);
			vario.WriteOptions(written);
			await ok;
			// The bytes VarioStandIn stored must equal ToArray, so WriteOptions is expected to
			// send the options in ToArray's layout.
			Assert.Equal(written.ToArray(), standIn.Options);

			var reply = Next<VarioOptions>(h => vario.VarioOptionsReceived += new VarioOptionsEvent(h));
			vario.GetOptions();
			var read = await reply;
			Assert.Equal(written.ToArray(), read.ToArray());
			Assert.Equal(Volume.High, read.Volume);
			Assert.Equal(-250, read.AltitudeOffset);
		}

		[Fact]
		public async Task SetsTheClockAndReadsIt()
		{
			using var standIn = new VarioStandIn();
			var vario = await Connect(standIn);
			var time = new DateTime(2027, 3, 14, 9, 26, 53);

			var ok = Next(h => vario.ReceivedVarioData += h);
			vario.SetTime(time);
			await ok;

			var reply = Next<VarioTimeEventArgs>(h => vario.TimeReceived += new VarioTimeEventHandler(h));
			vario.ReadTime();
			var read = (await reply).Date;
			// The two-second range allows for the VarioStandIn clock running on from the moment
			// SetTime set it.
			Assert.InRange(read, time, time.AddSeconds(2));
		}

		[Fact]
		public async Task EraseAndFactoryDefaultsRaiseTheirCompletion()
		{
			using var standIn = new VarioStandIn();
			standIn.StoreLog(0, SampleLog(50));
			standIn.StoreTrack(VarioDevice.FIRST_TRACK, new byte[] { 1, 2, 3 });
			// Option 0 is changed from its factory value so that SetFactoryDefaults has something
			// visible to restore.
			standIn.Options[0] = 42;
			var vario = await Connect(standIn);

			var flights = Next(h => vario.EraseFlightsCompleted += h);
			vario.EraseFlights();
			await flights;
			var reply = NextLog(vario);
			vario.ReadLog(0);
			Assert.False((await reply).Data.IsValid);

			var tracks = Next(h => vario.EraseTracksCompleted += h);
			vario.EraseTracks();
			await tracks;
			// TrackMemory[0] is address FIRST_TRACK, where 1 was written, so 0xFF there shows the
			// erase reached it.
			Assert.Equal(0xFF, standIn.TrackMemory[0]);

			var defaults = Next(h => vario.SetFactoryDefaultsCompleted += h);
			vario.SetFactoryDefaults();
			await defaults;
			Assert.Equal(VarioStandIn.FactoryOptions, standIn.Options);
		}

		[Fact]
		public async Task ReadsRealtimeValues()
		{
			// VarioStandIn sends only the low three bytes of Altitude, and 0xABCDEF (11259375)
			// fills all three. The negative climb rate checks that the sign survives.
			using var standIn = new VarioStandIn { Altitude = 0xABCDEF, ClimbRate = -123, BatteryVoltagex100 = 420 };
			var vario = await Connect(standIn);

			var reply = Next(h => vario.ReceivedVarioData += h);
			vario.EnableRealtime();
			await reply;
			Assert.Equal(0xABCDEF, vario.Altitude);
			Assert.Equal(-123, vario.ClimbRate);
			Assert.Equal(420, vario.BatteryVoltagex100);
		}

		[Fact]
		public async Task PacketEventsCarryTheRawReportsAndBothCounters()
		{
			using var standIn = new VarioStandIn();
			var vario = await Connect(standIn);
			var sent = Next<VarioCommandEventArgs>(h => vario.VarioCommandSent += new VarioCommandEventHandler(h));
			var received = Next<VarioResponseEventArgs>(h => vario.ReceivingVarioData += new VarioResponseEventHandler(h));
			var replied = Next(h => vario.ReceivedVarioData += h);
			vario.ReadDeviceId();
			var command = await sent;
			var response = await received;
			await replied;

			Assert.Equal(VarioCommand.READ_ID, command.Data);
			Assert.Equal(VarioStandIn.ReportLength, command.RawData.Length);
			// The header expected is report id 0, the command magic 0x24, the command, and 4 as
			// the checksum offset, because READ_ID carries no payload.
			Assert.Equal(new byte[] { 0, 0x24, (byte)VarioCommand.READ_ID, 4 }, command.RawData[0..4]);
			Assert.Equal(1, command.OutgoingPacketCounter);
			Assert.Equal(1, command.RawData[^2]);
			Assert.Equal(VarioResponse.ID, response.Data);
			Assert.Equal(0x23, response.RawData[1]);
			// VarioStandIn numbers its replies with its own counter. The INITIALIZED reply in
			// Connect took 1, so the ID reply is 2.
			Assert.Equal(2, response.ReceivedPacketNumber);
			Assert.Equal(2, response.RawData[^2]);
			Assert.Contains("00 24 02 04", command.RawData.ToFormattedByteString(80));
		}

		[Fact]
		public void PacketLogIsWrittenFromStartToEnd()
		{
			string path = Path.Combine(AppContext.BaseDirectory, Logging.PacketLogFileName);
			// The file is deleted first so that only this test's text is read back. The write
			// after End is expected not to reach the file.
			File.Delete(path);
			Logging.Start();
			Logging.WritePacketLog("COMMAND SENT");
			Logging.End();
			Logging.WritePacketLog("after the end");
			Assert.Equal("COMMAND SENT", File.ReadAllText(path));

			string line = new byte[40].ToFormattedByteString(80);
			// The lengths expected fit three characters per byte within width 80. 26 bytes give
			// 78, the other 14 give 42, and the empty last piece follows the final newline.
			Assert.Equal(new[] { 78, 42, 0 }, Array.ConvertAll(line.Split(Environment.NewLine), l => l.Length));
		}

		[Fact]
		public async Task ARepeatedPacketCounterIsIgnored()
		{
			using var standIn = new VarioStandIn();
			var vario = await Connect(standIn);
			var logs = 0;
			vario.LogReceived += (s, e) => logs++;
			var reply = Next<VarioResponseEventArgs>(h => vario.ReceivingVarioData += new VarioResponseEventHandler(h));
			var dispatched = Next(h => vario.ReceivedVarioData += h);
			vario.ReadLog(0);
			var raw = (await reply).RawData;
			await dispatched;

			// The same report carries the same packet counter, so the second delivery is expected
			// not to raise LogReceived again.
			vario.Feed(raw);
			Assert.Equal(1, logs);

			// Raising the counter byte makes the same report count as new, so it is expected to be
			// dispatched.
			raw[^2]++;
			vario.Feed(raw);
			Assert.Equal(2, logs);
		}

		[Fact]
		public async Task RepliesBeforeInitializedAreNotDispatched()
		{
			using var standIn = new VarioStandIn();
			standIn.StoreLog(0, SampleLog(5));
			var vario = Attach(standIn);
			var logs = 0;
			vario.LogReceived += (s, e) => logs++;
			var reply = Next(h => vario.ReceivedVarioData += h);
			vario.ReadLog(0);
			// ReceivedVarioData still fires for the reply, but without InitializeVario the
			// LogReceived handler is expected not to run.
			await reply;
			Assert.Equal(0, logs);
			Assert.False(vario.IsInitialized);
		}

		[Fact]
		public async Task ASecondCommandWhileOneIsPendingThrowsButAFailedWriteLeavesNoneOutstanding()
		{
			using var silent = new SilentStandIn();
			var vario = Attach(silent);
			// SilentStandIn never answers, so READ_LOG stays pending and the second ReadLog is
			// expected to throw.
			vario.ReadLog(0);
			var error = Assert.Throws<Exception>(() => vario.ReadLog(1));
			Assert.Contains("READ_LOG command has not completed", error.Message);

			using var failing = new FirstWriteFailsStandIn();
			vario = Attach(failing);
			var usbError = Next<VarioResponseEventArgs>(h => vario.VarioError += new VarioResponseEventHandler(h));
			// The first write throws an IOException. The test expects a VarioError with "USB
			// Error" and no pending command, so the next InitializeVario reaches the base Write
			// and gets answered.
			vario.InitializeVario();
			Assert.Equal("USB Error", (await usbError).Message);
			Assert.False(vario.IsResponsePending);
			var initialized = Next(h => vario.VarioInitialized += h);
			vario.InitializeVario();
			await initialized;
		}

		[Fact]
		public void FindDeviceWithoutADeviceReturnsFalse()
		{
			var vario = new VarioDevice();
			Assert.False(vario.FindDevice());
			Assert.False(vario.IsAttached);
		}

		[Fact]
		public async Task AnUnplugRaisesDeviceRemovedThroughTheAttachingThreadsContextAndEndsAPendingCommand()
		{
			// The test has no using here because it disposes the object itself to unplug the
			// device.
			var standIn = new SilentStandIn();
			var context = new CountingContext();
			var testContext = SynchronizationContext.Current;
			// The counting context is current only during Attach, so DeviceRemoved can only reach
			// it if Attach captured it. The finally restores the test's own context even if Attach
			// throws.
			SynchronizationContext.SetSynchronizationContext(context);
			FeedableVario vario;
			try
			{
				vario = Attach(standIn);
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(testContext);
			}
			vario.InitializeVario();
			// SilentStandIn never replies, so the INITIALIZED reply is fed in by hand with counter
			// 1.
			vario.Feed(Reply(VarioResponse.INITIALIZED, 1));
			vario.ReadLog(0);
			var removed = Next(h => vario.DeviceRemoved += h);
			// Dispose completes the reply queue, so VarioStandIn's Read returns 0 from then on.
			// The test expects that to raise DeviceRemoved once through the captured context.
			standIn.Dispose();
			await removed;
			Assert.Equal(1, context.Posted);
			Assert.False(vario.IsAttached);
			Assert.False(vario.IsInitialized);
			// After the unplug, a command is expected not to leave a reply pending.
			vario.ReadLog(0);
			Assert.False(vario.IsResponsePending);
		}

		[Fact]
		public void AReplyOtherThanTheOneExpectedIsAnErrorAndATrackReadIsRetried()
		{
			using var silent = new SilentStandIn();
			var vario = Attach(silent);
			vario.InitializeVario();
			vario.Feed(Reply(VarioResponse.INITIALIZED, 1));
			var commands = new List<byte[]>();
			vario.VarioCommandSent += (s, e) => commands.Add(e.RawData);
			ReceivingVarioData<VarioLogEventArgs> log = null;
			vario.LogReceived += (s, e) => log = e;
			var tracks = new List<ReceivingVarioData<VarioTrackEventArgs>>();
			vario.TrackReceived += (s, e) => tracks.Add(e);

			vario.ReadLog(0);
			// An OK reply to READ_LOG is the wrong response. The log event is expected to carry
			// the error and name OK as the response actually received.
			vario.Feed(Reply(VarioResponse.OK, 2));
			Assert.True(log.HasErrors);
			Assert.Equal(VarioResponse.OK, log.ActualResponse);

			vario.ReadTracks(SampleLog(50));
			vario.Feed(Reply(VarioResponse.OK, 3));
			Assert.True(tracks[0].HasErrors);
			Assert.Null(tracks[0].Data);
			vario.ContinueReadingTrackData();
			// After the failed chunk, ContinueReadingTrackData is expected to resend the same
			// request. Bytes 4 to 8 must match; VarioStandIn reads them as the track address and
			// the entry count.
			Assert.Equal(commands[^2][4..9], commands[^1][4..9]);
			vario.Feed(Reply(VarioResponse.TRACK, 4));
			Assert.False(tracks[1].HasErrors);
			Assert.Equal(57, tracks[1].Data.TrackData.Length);
		}

		/// <summary>
		/// Builds a reply with magic 0x23, checksum offset 4 and no payload. The counter goes in
		/// the last two bytes in BitConverter's byte order. Each call gives a new counter, because
		/// a repeated counter is ignored.
		/// </summary>
		static byte[] Reply(VarioResponse response, ushort counter)
		{
			var report = new byte[VarioStandIn.ReportLength];
			report[1] = 0x23;
			report[2] = (byte)response;
			report[3] = 4;
			BitConverter.GetBytes(counter).CopyTo(report, report.Length - 2);
			return report;
		}
	}

	/// <summary>A device that takes commands and never answers.</summary>
	public class SilentStandIn : VarioStandIn
	{
		/// <summary>
		/// Nothing is answered or queued, so every command written stays pending.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count) { }
	}

	/// <summary>A device whose first report written fails, as when the USB link drops.</summary>
	public class FirstWriteFailsStandIn : VarioStandIn
	{
		bool failed;

		/// <summary>
		/// Only the first write throws. Every later one goes through to VarioStandIn's Write and
		/// gets answered.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (!failed)
			{
				failed = true;
				throw new IOException("The write failed.");
			}
			base.Write(buffer, offset, count);
		}
	}
}
